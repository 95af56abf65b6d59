using Common = QUARATOR.Common;
using QUARATOR.Core.OperationEngine;
using Core = QUARATOR.Core;
using Activity = QUARATOR.Activity;
using QUARATOR.DataExport.DALDAVEL.Applications.ViewModels;
using QUARATOR.Controls.RMessageBox;
using QUARATOR.DataExport.DALDAVEL.Applications.Views;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;

namespace QUARATOR.DataExport.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Активность "Просмотр импортированных налоговых сообщений."
    /// </summary>
    public class RViewImportedTaxMessagesActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public RViewImportedTaxMessagesActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        #region Общие свойства

        /// <summary>
        /// Системная директория импорта
        /// </summary>
        public Core.StringWrapper SystemNameImporFolder { get; set; }

        /// <summary>
        /// Имя директории по привязке в REPLICA_ROUTE_INFO
        /// </summary>
        public Core.StringWrapper InDirectoryName { get; set; }

        /// <summary>
        /// Идентификатор банка из сообщения
        /// </summary>
        public Core.NumberWrapper MBID { get; set; }

        /// <summary>
        /// Режим работы: создание; редакирование
        /// </summary>
        public Core.NumberWrapper WorkMode { get; set; }

        /// <summary>
        /// Системная директория импорта
        /// </summary>
        public Core.StringWrapper SystemNameConvWorkFolder { get; set; }

        /// <summary>
        /// Имя директории по привязке в REPLICA_ROUTE_INFO
        /// </summary>
        public Core.StringWrapper SourceForConvDirectoryName { get; set; }

        /// <summary>
        /// Имя директории по привязке в REPLICA_ROUTE_INFO
        /// </summary>
        public Core.StringWrapper ResultForConvDirectoryName { get; set; }

        #endregion

        #region Методы

        /// <summary>
        /// Метод должен возвращать представление типа IView, 
        /// которое будет отображать данные из моделью представления, полученной в методе OnGetViewModel
        /// </summary>
        protected override IView OnGetView()
        {
            // The view binds to the view model returned by OnGetViewModel.
            return new RViewImportedTaxMessagesView();
        }

        /// <summary>
        /// Метод должен возвращать экземпляр класса, унаследованного от базового ViewModel
        /// </summary>
        protected override IViewModel OnGetViewModel()
        {
            // Passes this activity so the view model can read the folder names, MBID and WorkMode.
            return new RViewImportedTaxMessagesViewModel(this);
        }
        #endregion
    }
}
