/*
 * Backs a form for adding or editing one gateway to an external system, with the gateway's type
 * and ID supplied by the owning activity. The gateway object is made on first read. In create mode
 * it comes from the business object factory and is marked New; otherwise it is an empty object
 * carrying only the activity's ID and type ID. On OK in edit mode the user confirms unsaved
 * changes, and in debug create mode is also asked whether the gateway is standard-supplied.
 * VirtOnSave then writes the gateway through the save provider.
 */
using System;
using System.Windows;

using QUARATOR.Common;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;
using QUARATOR.Business;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.Collection;
using QUARATOR.BusinessFactory;
using QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Модель представления для добавления/редактирования шлюза с внешней системой
    /// </summary>
    class ExternalSystemsGatewaysViewModel : RBaseEditablePhaseViewModel
    {
        private ExternalSystemsGatewaysActivity objActivity;

        private Boolean bIsEditMode;

        private Boolean bIsCreateMode;

        private RExternalSystemGateway objExternalSystemGateway = null;

        #region Конструктор

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="activity"></param>
        public ExternalSystemsGatewaysViewModel(IActivity activity) : base(activity)
        {
            this.UseStandardUserConfirmFramework = true;
            this.ConfirmQuestionOnOk = false;

            // The activity must be an ExternalSystemsGatewaysActivity, since this cast throws
            // otherwise; the gateway getter reads its ID and type from it.
            this.objActivity = (ExternalSystemsGatewaysActivity) this.Activity;
        }

        #endregion

        public double FormHeight
        {
            get
            {
                // The form is 250 high in debug mode and 180 otherwise.
                return (this.IsDebugMode == true ? 250 : 180);
            }
        }

        /// <summary>
        /// Будет ли панель работать в режиме редактирования данных об операциях
        /// </summary>
        public Boolean IsEditMode
        {
            get
            {
                return this.bIsEditMode;
            }

            set
            {
                this.bIsEditMode = value;
                this.RaisePropertyChanged("IsEditMode");
            }
        }

        public Boolean IsCreateMode
        {
            get
            {
                return this.bIsCreateMode;
            }
            // Raises no change notification, and it must be set before ExternalSystemGateway is
            // first read, because that getter caches whichever object the mode chose.
            set
            {
                this.bIsCreateMode = value;
            }
        }

        /// <summary>
        /// Шлюз с внешней системой
        /// </summary>
        public RExternalSystemGateway ExternalSystemGateway
        {
            get
            {
                if (this.objExternalSystemGateway == null)
                {
                    if (this.IsCreateMode == true)
                    {
                        // The factory result must be an RExternalSystemGateway: the as cast gives
                        // null for any other type, and the next line would then throw.
                        this.objExternalSystemGateway = RBusinessObjectFactory.Current.CreateObject(this.objActivity.ExternalSystemGatewayTypeID) as RExternalSystemGateway;
                        this.objExternalSystemGateway.New = true;
                    }
                    else
                    {
                        // Only ID and TypeID are set here; this getter fills in none of the
                        // gateway's other data.
                        this.objExternalSystemGateway = new RExternalSystemGateway();
                        this.objExternalSystemGateway.ID = (Decimal)this.objActivity.ExternalSystemGatewayID;
                        this.objExternalSystemGateway.TypeID = this.objActivity.ExternalSystemGatewayTypeID;
                    }
                }

                return this.objExternalSystemGateway;
            }
        }


        /// <summary>
        /// Является ли режим работы панели только для чтения данных об операциях
        /// </summary>
        public Boolean IsReadOnly
        {
            get
            {
                return !this.IsEditMode;
            }
        }

        /// <summary>
        /// Доступна ли панель для работы
        /// </summary>
        public Boolean IsEnabled
        {
            get
            {
                return (this.IsReadOnly == false);
            }
        }


        /// <summary>
        /// Можно ли показывать при разаработке параметры
        /// </summary>
        public Boolean IsDebugMode
        {
            get
            {
                return QUARATOR.Common.REnvironment.Current.IsDebug;
            }
        }

        public String CancelButtonText
        {
            get
            {
                if (this.IsReadOnly == true)
                {
                    return "Закрыть";
                }
                else
                {
                    return "Отмена";
                }
            }
        }

        public String ID
        {
            get
            {
                return this.ExternalSystemGateway.ID.ToString("#########");
            }
        }

        public RStandardCollection LogLevelList
        {
            get
            {
                return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.TFS137075_LogLevels, true);
            }
        }


        #region Методы

        protected override void OnOkCommand()
        {
            bool bSave = true;
            // NeedToSave is checked only in edit mode, so a read-only form goes straight on to the
            // base OK handling.
            if (this.IsEditMode == true && this.ExternalSystemGateway.NeedToSave == true)
            {
                MessageBoxResult res = MessageBox.Show("Сохранить изменения параметров шлюза с внешней системой?", "Подтверждение операции", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);

                if (res == MessageBoxResult.No)
                {
                    bSave = false;
                }
            }

            if (bSave == true)
            {
                // In debug create mode a second question, defaulting to Yes, sets StandardRange
                // before base.OnOkCommand runs.
                if (this.IsDebugMode == true && this.IsCreateMode == true)
                {
                    MessageBoxResult res = MessageBox.Show("Сохранить параметры шлюза с внешней системой как стандартно-поставляемые?", "Подтверждение операции", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes);
                    this.ExternalSystemGateway.StandardRange = (res == MessageBoxResult.Yes);
                }

                base.OnOkCommand();
            }
        }

        protected override void VirtOnSave(QUARATOR.Common.IRSaveProvider provider, Object okCommandParam)
        {
            // Only edit mode writes the gateway; the base call runs in either mode.
            if (this.IsEditMode == true)
            {
                this.ExternalSystemGateway.Save(provider);
            }

            base.VirtOnSave(provider, okCommandParam);
        }

        #endregion
    }
}
