/*
 * A visual activity, not a phase stage, that carries the client-editing values as plain
 * properties, including the script state, set by whoever hosts it rather than bound from stage
 * parameters. It creates a ClientViewModel with the external document strategy, keeps it, and
 * exposes that model's client through GetClient.
 */
using QUARATOR.Core.OperationEngine;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Client;
using QUARATOR.Business.BankOperation;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Client.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Интерфейс активности редактирования физического лица DALDAVEL
    /// </summary>
    public interface IClientEditChildActivity : IClientActivity
    {
        QUARATOR.Core.OperationEngine.IScriptState ScriptState { get; set; }
    }

    /// <summary>
    /// Действие редактирования физического лица
    /// </summary>
    public class ClientEditChildActivity : RBaseVisualActivity, IClientEditChildActivity
    {
        //Свойства Activity являются источником значений для ViewModel
        //Свойства ViewModel являются источником значений для View
        private ViewModels.ClientViewModel m_ViewModel;

        /// <summary>
        /// Assigned from outside, either directly or through SetScriptState; this class itself
        /// never sets it otherwise.
        /// </summary>
        public IScriptState ScriptState { get; set; }

        #region IClientActivity Members

        /// <summary>
        /// Plain auto-properties: nothing here validates them or fills them from documents, unlike
        /// the phase stages.
        /// </summary>
        public QUARATOR.ViewModel.Core.ViewModelEditMode WorkingMode
        {
            get;
            set;
        }

        public decimal? PhysicalPersonId
        {
            get;
            set;
        }

        public decimal? PhysicalPersonTypeId
        {
            get;
            set;
        }

        public bool ChangesInStopLists
        {
            get;
            set;
        }

        public decimal? NewDocumentType
        {
            get;
            set;
        }

        #endregion

        #region IClientActivity Members

        /// <summary>
        /// Returns null until OnGetViewModel has run, since the view model is created there.
        /// </summary>
        public INatural GetClient()
        {
            if (m_ViewModel != null)
                return m_ViewModel.Client;
            else
                return null;
        }

        #endregion

        #region IClientActivity Members

        public void SetScriptState(IScriptState scriptState)
        {
            ScriptState = scriptState;
        }

        #endregion

        #region Пользовательские методы

            #region Переопределенные методы

            protected override IViewModel OnGetViewModel()
            {
                // Stored so GetClient reads the client from the same view model instance that is
                // returned here.
                m_ViewModel = new ViewModels.ClientViewModel(this, ViewModels.CardChangeDocumentStrategy.External, false, false);
                return m_ViewModel;
            }

            protected override IView OnGetView()
            {
                return new Presentation.ClientView();
            }

            #endregion

        #endregion

    }
}
