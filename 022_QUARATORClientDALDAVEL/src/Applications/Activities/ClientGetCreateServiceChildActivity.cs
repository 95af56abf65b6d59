/*
 * The visual child counterpart of ClientGetCreateServiceActivity. The client values, ReadOnly and
 * NeedValidateClient are plain properties set by the host rather than read from the READ_ONLY and
 * NEED_VALIDATE operation parameters. It builds a ClientGetCreateServiceViewModel, keeps it for
 * GetClient, shows ClientView and derives the edit mode from ReadOnly.
 */
using QUARATOR.Core.OperationEngine;
using QUARATOR.Activity.Core;
using QUARATOR.Activity.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.BankOperation.DO;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Business.Client;
using QUARATOR.Business.BankOperation;

namespace QUARATOR.Client.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Интерфейс активности редактирования физического лица
    /// </summary>
    public interface IClientGetCreateServiceChildActivity : IClientGetCreateServiceActivity
    {
    }

    /// <summary>
    /// Действие редактирования физического лица
    /// </summary>
    public class ClientGetCreateServiceChildActivity : RBaseVisualActivity, IClientGetCreateServiceChildActivity
    {
        //Свойства Activity являются источником значений для ViewModel
        //Свойства ViewModel являются источником значений для View
        private ViewModels.ClientViewModel m_ViewModel;

        #region IClientEditActivity Members

        /// <summary>
        /// Set by the host, directly or through SetScriptState.
        /// </summary>
        public IScriptState ScriptState { get; set; }

        #endregion

        #region IClientActivity Members

        public ViewModelEditMode WorkingMode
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

        #region Получение параметров
        /// <summary>
        /// Unlike the phase version, these are not looked up in the operation parameters; both stay
        /// false until the host sets them.
        /// </summary>
        public bool ReadOnly { get; set; }
        public bool NeedValidateClient { get; set; }
        #endregion

        #region IClientActivity Members

        /// <summary>
        /// Returns null before OnGetViewModel has created the view model.
        /// </summary>
        public INatural GetClient()
        {
            if (m_ViewModel != null)
                return m_ViewModel.Client;
            else
                return null;
        }

        #endregion

        #region IClientEditActivity Members

        public void SetScriptState(IScriptState scriptState)
        {
            ScriptState = scriptState;
        }

        #endregion

        #region Переопределенные методы

            protected override IViewModel OnGetViewModel()
            {
                // The new view model is kept in a ClientViewModel field, which compiles only
                // because ClientGetCreateServiceViewModel derives from ClientViewModel.
                m_ViewModel = new ViewModels.ClientGetCreateServiceViewModel(this);
                return m_ViewModel;
            }

            protected override IView OnGetView()
            {
                return new Presentation.ClientView();
            }
            #region IClientGetCreateServiceActivity Members

            /// <summary>
            /// ReadOnly true gives View, otherwise Edit. The property is read on each call, so
            /// setting ReadOnly later changes the next result.
            /// </summary>
            public ViewModelEditMode GetEditMode()
            {
                if (this.ReadOnly)
                    return ViewModelEditMode.View;
                else
                    return ViewModelEditMode.Edit;
            }

            #endregion

        
        #endregion

    }
}
