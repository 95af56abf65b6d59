/*
 * Runs the step that loads BIN table files. It reads five step parameters (protocol path, file to
 * load, file format, load mode and the automatic-start flag), shows the RegBINLoadDataWindow, and
 * hands the plain values to BinTableLoadPhaseViewModel. The values are copied only when the
 * window's model is built, so any parameter that is missing or set to null reaches the model as
 * its default.
 */
using System.Windows;
using QUARATOR.Activity.Core;
using QUARATOR.CardFile.DALDAVEL.Presentation;
using QUARATOR.CardFile.DALDAVEL.ViewModels;
using QUARATOR.Core;
using QUARATOR.Core.DataMapping;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.CardFile.DALDAVEL.Activities
{
    /// <summary>
    /// Активность для ШФ загрузки файлов БИН
    /// </summary>
    public class RBinTableLoadPhaseActivity : RBasePhaseActivity
    {
        ///<summary>
        /// Конструктор ФА.
        ///</summary>
        /// <param name="scriptState">Состояние операции</param>
        public RBinTableLoadPhaseActivity(IScriptState scriptState) : base(scriptState)
        { }

        #region Параметры ФА

        /// <summary>
        /// Путь к файлу протокола
        /// </summary>
        [ActivityParameter(AlternativeName = "ПутьКФайлуПротокола")]
        public StringWrapper ProtocolPath { get; set; }

        /// <summary>
        /// Имя файла для загрузки
        /// </summary>
        [ActivityParameter(AlternativeName = "ИмяФайлаДляЗагрузки")]
        public StringWrapper SourceFilePath { get; set; }

        /// <summary>
        /// Формат файла
        /// </summary>
        [ActivityParameter(AlternativeName = "ФорматФайла")]
        public StringWrapper FileFormat { get; set; }

        /// <summary>
        /// Режим загрузки
        /// </summary>
        [ActivityParameter(AlternativeName = "РежимЗагрузки")]
        public StringWrapper Mode { get; set; }

        /// <summary>
        /// Режим автоматического запуска
        /// </summary>
        [ActivityParameter(AlternativeName = "АвтоматическаяЗагрузка")]
        public BoolWrapper AutoStart { get; set; }

        #endregion

        /// <summary>
        /// Получить представление
        /// </summary>
        /// <returns></returns>
        protected override IView OnGetView()
        {
            return new RegBINLoadDataWindow();
        }

        /// <summary>
        /// Получить модель представления
        /// </summary>
        /// <returns></returns>
        protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
        {
            // These defaults are used when the step omits a parameter or gives it a null value:
            // the strings stay null and automatic start stays off.
            string protocolPath = null;
            string sourceFilePath = null;
            string fileFormat = null;
            string mode = null;
            bool autoStart = false;

            // A parameter counts only if its wrapper exists and is not marked null; otherwise the
            // default above is passed on.
            if (ProtocolPath != null && !ProtocolPath.IsNull)
            {
                protocolPath = ProtocolPath.Value;
            }

            if (SourceFilePath != null && !SourceFilePath.IsNull)
            {
                sourceFilePath = SourceFilePath.Value;
            }

            if (FileFormat != null && !FileFormat.IsNull)
            {
                fileFormat = FileFormat.Value;
            }

            if (Mode != null && !Mode.IsNull)
            {
                mode = Mode.Value;
            }

            // This is reached only when IsNull is false, and it reads the bool inside the flag's
            // nullable Value.
            if (AutoStart != null && !AutoStart.IsNull)
            {
                autoStart = AutoStart.Value.Value;
            }

            // The view model gets this activity and then the unwrapped values in this order:
            // protocol, source file, format, mode and auto-start.
            return new BinTableLoadPhaseViewModel(this, protocolPath, sourceFilePath, fileFormat, mode, autoStart);
        }
    }
}
