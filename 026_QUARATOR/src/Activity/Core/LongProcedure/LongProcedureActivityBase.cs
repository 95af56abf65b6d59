using System.Windows.Controls;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Activity.Core.LongProcedure
{
    /// <summary>
    /// Этап, выполняющий хранимую процедуру как длительный фоновый процесс сервера.
    /// Наследник задает имя процедуры и строку ее параметров; при откате используются процедура
    /// и параметры отката. Ход выполнения и протокол показывает LongProcedureViewModel.
    /// </summary>
    public abstract class LongProcedureActivityBase : RBasePhaseActivity
    {
        private TextBox m_ProtocolTextBox;

        protected LongProcedureActivityBase(IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <summary>
        /// Модель представления длительной процедуры.
        /// </summary>
        protected internal LongProcedureViewModel LongProcedureViewModel
        {
            get { return ViewModel as LongProcedureViewModel; }
        }

        /// <summary>
        /// Поле представления, в которое выводится протокол процедуры.
        /// </summary>
        protected internal TextBox ProtocolTextBox
        {
            get { return m_ProtocolTextBox; }
            set { m_ProtocolTextBox = value; }
        }

        #region Параметры процедуры

        protected abstract string GetProcedureName();

        protected virtual string GetProcedureParams()
        {
            return string.Empty;
        }

        /// <summary>
        /// Имя процедуры в стеке процедур; по умолчанию совпадает с именем процедуры.
        /// </summary>
        protected virtual string GetProcedureUnicName()
        {
            return GetProcedureName();
        }

        /// <summary>
        /// По умолчанию откат выполняет та же процедура с теми же параметрами: направление она
        /// получает признаком отката. Пустое имя означает, что откатывать нечего.
        /// </summary>
        protected virtual string GetRollbackProcedureName()
        {
            return GetProcedureName();
        }

        protected virtual string GetRollbackProcedureParams()
        {
            return GetProcedureParams();
        }

        protected virtual decimal? GetIdXaml()
        {
            return null;
        }

        /// <summary>
        /// Комментарий к индикатору выполнения.
        /// </summary>
        protected virtual string GetIterationDiscription()
        {
            return string.Empty;
        }

        /// <summary>
        /// true - ход выполнения в процентах, false - в количестве обработанных записей.
        /// </summary>
        protected virtual bool GetIsProgressTypePercent()
        {
            return true;
        }

        protected virtual LongProcedureCloseMode GetCloseModeAfterEnd()
        {
            return LongProcedureCloseMode.DoNotCloseIfError;
        }

        internal LongProcedureDirection GetDirection()
        {
            return (ScriptState != null && ScriptState.Rollback)
                ? LongProcedureDirection.Rollback : LongProcedureDirection.Forward;
        }

        /// <summary>
        /// Имя процедуры для текущего направления выполнения.
        /// </summary>
        internal string GetProcedureNameForDirection()
        {
            return GetDirection() == LongProcedureDirection.Rollback ? GetRollbackProcedureName() : GetProcedureName();
        }

        internal string GetProcedureParamsForDirection()
        {
            return GetDirection() == LongProcedureDirection.Rollback ? GetRollbackProcedureParams() : GetProcedureParams();
        }

        // Методы, а не свойства: свойства этапа попадают в его карту параметров, где имена
        // наследников (ProcedureUnicName, IsProgressTypePercent...) не должны повторяться.
        internal string GetUniqueProcedureName()
        {
            return GetProcedureUnicName();
        }

        internal string GetIterationText()
        {
            return GetIterationDiscription();
        }

        internal bool GetProgressInPercent()
        {
            return GetIsProgressTypePercent();
        }

        internal LongProcedureCloseMode GetCloseMode()
        {
            return GetCloseModeAfterEnd();
        }

        #endregion

        protected virtual LongProcedureViewModel CreateLongProcedureViewModel()
        {
            return new LongProcedureViewModel(this);
        }

        protected override IView OnGetView()
        {
            // A view kept in X10 is shown in place of the default one; the protocol goes to its
            // TextBox named "textBox".
            decimal? idXaml = GetIdXaml();
            if (idXaml != null)
            {
                var stored = System.Windows.Markup.XamlReader.Parse(new QUARATOR.Core.Objects.RRepositoryXMLDocument(idXaml.Value).DocumentText) as System.Windows.FrameworkElement;
                ProtocolTextBox = stored.FindName("textBox") as TextBox;
                return stored as IView;
            }
            var view = new LongProcedureDefaultView();
            ProtocolTextBox = view.textBox;
            return view;
        }

        protected override IViewModel OnGetViewModel()
        {
            return CreateLongProcedureViewModel();
        }

        protected override void OnStarted()
        {
            base.OnStarted();
            var viewModel = LongProcedureViewModel;
            if (viewModel != null)
            {
                viewModel.Run();
            }
        }
    }
}
