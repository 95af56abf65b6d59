/*
 * Activity that shows how a client's stoplist entries change. It supplies a
 * ClientStoplistChangesView and a ClientStoplistChangesViewModel bound to itself. When it starts,
 * it hands the view model the stoplist info manager to load. SetClientStoplistInfoManager must be
 * called before the activity starts, otherwise starting throws. IsContinueSave is public and is
 * set to true by the view model when OK is pressed in non-standalone mode.
 */
using System.Xml.Schema;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.FinancialMonitoring.DALDAVEL.Presentation;
using QUARATOR.Core;
using QUARATOR.FinancialMonitoring;
using QUARATOR.Collection;
using QUARATOR.Legal;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Деятельность, которая отображает список изменений вхождений клиента в стоп-листы
    /// </summary>
    public class ClientStoplistChangesActivity : RBaseEditableVisualActivity, IClientStoplistChangesActivity
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public ClientStoplistChangesActivity()
        {
            // ApplyAction is assigned only here within this class, so every match row the view
            // model builds from this activity gets true as its apply flag.
            ApplyAction = true;
        }

        /// <summary>
        /// Нужно ли продолжать сохранять изменения стоп-листа
        /// </summary>
        public bool IsContinueSave { get; set; }

        /// <summary>
        /// Режим применения действия
        /// </summary>
        private bool ApplyAction { get; set; }

        /// <summary>
        /// Менеджер изменений стоп-листов
        /// </summary>
        private IClientStoplistInfoManager ClientStoplistInfoManager { get; set; }

        protected override IView OnGetView()
        {
            return new ClientStoplistChangesView();
        }

        protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
        {
            return new ClientStoplistChangesViewModel(this);
        }

        protected override void OnStarting(IActivityParameters parameters)
        {
            base.OnStarting(parameters);

            // Both checks throw before anything is loaded, so a missing view model, or a manager
            // never passed through SetClientStoplistInfoManager, stops the start.
            if (ViewModel == null)
            {
                throw new RGeneralException("Не задана ViewModel для деятельности ClientStoplistChangesActivity");
            }
            // After the checks the view model is switched to non-standalone mode, which makes its
            // OK flag IsContinueSave instead of saving, and then it loads the manager's data with
            // ApplyAction.
            if (ClientStoplistInfoManager == null)
            {
                throw new RGeneralException("Не загружена информация о вхождениях клиента в стоп-листы");
            }
            (ViewModel as ClientStoplistChangesViewModel).IsStandaloneActivityMode = false;
            (ViewModel as ClientStoplistChangesViewModel).LoadClientStoplistInfo(ApplyAction, ClientStoplistInfoManager);
        }

        /// <summary>
        /// Установить информация о вхождениях клиента в стоп-листы
        /// </summary>
        /// <param name="clientStoplistInfoManager">Менеджер изменений стоп-листов</param>
        public void SetClientStoplistInfoManager(IClientStoplistInfoManager clientStoplistInfoManager)
        {
            // Only stores the reference; nothing is loaded until OnStarting.
            ClientStoplistInfoManager = clientStoplistInfoManager;
        }

    }
}
