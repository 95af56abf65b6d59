/*
 * Business object for a provider service, loaded, saved and deleted through database procedures
 * declared in the class attributes, which map ID, name and state; further columns are mapped on
 * each property. Every data getter calls CheckLoad before returning its field, and setters store
 * the value and raise a property-change notification. Two static lookups each take a pooled
 * connection, run a service that returns a service ID and obtain the object through the business
 * object factory. Saving is refused unless name, service ID and provider system name are filled.
 */
namespace QUARATOR.External_System
{
    using System;
    using QUARATOR.Authorisation;
    using QUARATOR.Authorisation.Service;
    using QUARATOR.Business.Core;
    using QUARATOR.Business.ExternalSystem;
    using QUARATOR.Business.SignedBy;
    using QUARATOR.Collection;
    using QUARATOR.Common;
    using QUARATOR.External_System.Service;

    /// <summary>
    /// Услуга
    /// </summary>
    [RSavedProcedure("PROVIDER_SERVICES.AnyService_Save")]
    [RSavedClassProperty("J09NAME", "Name", "Name")]
    [RLoadProcedure("PROVIDER_SERVICES.AnyService_Get")]
    [RSavedClassProperty("AnyServiceID", "AnyServiceID", "ID", DeleteName = "AnyServiceID",
         SavedOraType = DbParameterType.Number, SavedDirection = System.Data.ParameterDirection.InputOutput,
         LoadOraType = DbParameterType.Number, LoadDirection = System.Data.ParameterDirection.InputOutput)]
    [RDeleteProcedure("PROVIDER_SERVICES.AnyService_Delete")]
    [RSavedClassProperty("J09STAT", "State", "ApplicationStateID")]
    public class RAnyService : RBusinessObject
    {
        #region Fields

        #region Поле "Flag"
        /// <summary>
        /// Starts as an empty string; Direction reads its first character.
        /// </summary>
        private string flag = string.Empty;
        #endregion

        #region Поле "Имя системы внешняя система"
        /// <summary>
        /// Поле "Имя системы внешняя система"
        /// </summary>
        private string providerSysName;
        #endregion

        #region Поле "Поставщик услуги"
        /// <summary>
        /// Поле "Поставщик услуги"
        /// </summary>
        RExternalSystem provider;
        #endregion
        #region Поле "Id услуги"
        /// <summary>
        /// Поле "Id услуги"
        /// </summary>
        string serviceId;
        #endregion
        #region Поле "Типическая услуга (j09Clas)"
        /// <summary>
        /// Поле "Типическая услуга (j09Clas)"
        /// </summary>
        decimal typicalService;
        #endregion
        #region Поле "Tree"
        /// <summary>
        /// Поле "Tree"
        /// </summary>
        decimal tree;
        #endregion
        #region Поле "Постоянная часть назначения платежа (J09SBTP)"
        /// <summary>
        /// Поле "Постоянная часть назначения платежа (J09SBTP)"
        /// </summary>
        int? sbtp;
        #endregion
        #region Поле "Плавающая часть назначения платежа (J09OBTP)" (int? -> long?)
        /// <summary>
        /// Поле "Плавающая часть назначения платежа (J09OBTP)"
        /// </summary>
        Int64? obtp;
        #endregion
        #region Поле "Страница ext_page.aspx (J09STRE)"
        /// <summary>
        /// Поле "Страница ext_page.aspx (J09STRE)"
        /// </summary>
        decimal stre;
        #endregion
        #region Поле "Связанная услуга" (Для группы)
        /// <summary>
        /// Поле "Связанная услуга" (Для группы)
        /// </summary>
        RAnyService linkedService;
        #endregion
        #region Поле "Признак принятия анкетной информации"
        /// <summary>
        /// Поле "Признак принятия анкетной информации"
        /// </summary>
        decimal isPaymentTaking;
        #endregion

        #endregion

        #region Load methodes

        /// <summary>
        ///  Загрузить значения.    
        /// </summary>
        public static RAnyService GetProviderServiceByMeta(Int64 p_nTypeID)
        {
            // Stays null when the lookup finds no service ID.
            RAnyService anyService = null;

            // The pooled connection is disposed when the block ends, so the result is read inside
            // it.
            using (IRSaveProvider psProvider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                RGetProviderServiceAgentByMetaService service = new RGetProviderServiceAgentByMetaService(p_nTypeID);
                service.Execute(psProvider);

                anyService = service.ProviderService;
            }

            return anyService;
        }

        /// <summary>
        /// Looks up a typical service by its service name and the provider item's StringID on its
        /// own pooled connection; returns null when nothing matches.
        /// </summary>
        public static RAnyService GetTypicalProviderServiceByServiceNameAndProvider(string p_sServiceName, RStandardCollectionItem p_objProviderName)
        {
            RAnyService anyService = null;

            using (IRSaveProvider psProvider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                RGetTypicalProviderServiceByServiceNameAndProviderService service = new RGetTypicalProviderServiceByServiceNameAndProviderService(p_sServiceName, p_objProviderName);
                service.Execute(psProvider);

                anyService = service.TypicalProviderService;
            }

            return anyService;
        }
        #endregion

        #region Properties
        #region Свойство "Имя системы внешняя система"
        /// <summary>
        /// Свойство "Имя системы внешняя система"
        /// </summary>
        [RSavedProperty("J09SYSN", "ProviderSysName")]
        public string ProviderSysName
        {
            get
            {
                this.CheckLoad();
                return this.providerSysName;
            }
            set
            {
                this.providerSysName = value;
                NotifyPropertyChanged("ProviderSysName");
            }
        }
        #endregion

        #region Свойство "Flag"
        /// <summary>
        /// Stored in column J09FLAG; Direction derives debit or credit from its first letter.
        /// </summary>
        [RSavedProperty("J09FLAG", "FLAGS")]
        public string FLAG
        {
            get
            {
                this.CheckLoad();
                return this.flag;
            }
            set
            {
                this.flag = value;
                NotifyPropertyChanged("FLAG");
            }
        }
        #endregion

        #region Свойство "Поставщик услуги"
        /// <summary>
        /// Свойство "Поставщик услуги"
        /// </summary>
        public RExternalSystem Provider
        {
            get
            {
                this.CheckLoad();
                // Resolved lazily from the shared external system list by ProviderSysName and
                // cached in the field.
                if (this.provider == null)
                {
                    try
                    {
                        // Any exception from the lookup is swallowed, leaving the field null, so
                        // the next read tries the lookup again.
                        this.provider = RExternalSystemCollectionPull.ExternalSystems.Find(this.ProviderSysName);
                    }
                    catch { }
                }

                return this.provider;
            }
        }
        #endregion

        #region Свойство "Id услуги"
        /// <summary>
        /// Свойство "Id услуги"
        /// </summary>
        [RSavedProperty("J09SERV", "SERV")]
        public string ServiceId
        {
            get
            {
                this.CheckLoad();
                return this.serviceId;
            }
            set
            {
                this.serviceId = value;
                NotifyPropertyChanged(() => this.ServiceId);
            }
        }
        #endregion

        #region Свойство "Типическая услуга (j09Clas)"
        /// <summary>
        /// Свойство "Типическая услуга (j09Clas)"
        /// Используется в PROVIDER_SERVICES.ServiceList_GetServices (p__CLAS)
        /// </summary>
        [RSavedProperty("J09CLAS", "CLAS")]
        public decimal TypicalService
        {
            get
            {
                this.CheckLoad();
                return this.typicalService;
            }
            set
            {
                this.typicalService = value;
                NotifyPropertyChanged("TypicalService");
            }
        }
        #endregion

        #region Свойство "Tree"
        /// <summary>
        /// Свойство "Tree"
        /// Используется в PROVIDER_SERVICES.ServiceList_GetServices (p__TREE)
        /// и в загрузке услуги p_TREE INT
        /// </summary>
        [RSavedProperty("J09TREE", "TREE")]
        public decimal TREE
        {
            get
            {
                this.CheckLoad();
                return this.tree;
            }
            set
            {
                this.tree = value;
                NotifyPropertyChanged("TREE");
            }
        }
        #endregion

        #region Свойство "Постоянная часть назначения платежа (J09SBTP)"
        /// <summary>
        /// Свойство "Постоянная часть назначения платежа (J09SBTP)"
        /// </summary>
        [RSavedProperty("J09SBTP", "SBTP")]
        public int? SBTP
        {
            get
            {
                this.CheckLoad();
                return this.sbtp;
            }
            set
            {
                this.sbtp = value;
                NotifyPropertyChanged("SBTP");
            }
        }
        #endregion

        #region Свойство "Плавающая часть назначения платежа (J09OBTP)" (int? -> long?)
        /// <summary>
        /// Свойство "Плавающая часть назначения платежа (J09OBTP)"
        /// Используется в PROVIDER_SERVICES.ServiceList_GetServices (p_OBTP)
        /// </summary>
        [RSavedProperty("J09OBTP", "OBTP")]
        public Int64? OBTP
        {
            get
            {
                this.CheckLoad();
                return this.obtp;
            }
            set
            {
                this.obtp = value;
                NotifyPropertyChanged("OBTP");
            }
        }
        #endregion

        #region Свойство "Страница ext_page.aspx (J09STRE)"
        /// <summary>
        /// Свойство "Страница ext_page.aspx (J09STRE)"
        /// </summary>
        [RSavedProperty("J09STRE", "STRE")]
        public decimal STRE
        {
            get
            {
                this.CheckLoad();
                return this.stre;
            }
            set
            {
                this.stre = value;
                NotifyPropertyChanged("STRE");
            }
        }
        #endregion

        #region Свойство "Связанная услуга" (Для группы)
        /// <summary>
        /// Свойство "Связанная услуга" (Для группы)
        /// </summary>
        [RSavedProperty("j09link", "", "ID")]
        public RAnyService LinkedService
        {
            get
            {
                this.CheckLoad();
                return this.linkedService;
            }
            set
            {
                this.linkedService = value;
                NotifyPropertyChanged("LinkedService");
            }
        }
        #endregion 

        #region Свойство "Признак принятия анкетной информации"
        /// <summary>
        /// Свойство "Признак принятия анкетной информации"
        /// </summary>
        [RSavedProperty("IsPaymentTaking", "")]
        private decimal IsPaymentTaking_
        {
            get
            {
                // Stored as a number and kept private; the public IsPaymentTaking flag converts it
                // to bool.
                this.CheckLoad();
                return this.isPaymentTaking;
            }
            // No change notification is raised here, unlike the public setters.
            set
            {
                this.isPaymentTaking = value;
            }
        }

        /// <summary>
        /// Свойство "Признак принятия анкетной информации"
        /// </summary>
        public bool IsPaymentTaking
        {
            get
            {
                // Only exactly 1 reads as true; 0, 2 or any other value gives false.
                return this.IsPaymentTaking_ == 1;
            }
        }
        #endregion

        /// <summary>
        /// Направление сервиса
        /// </summary>
        public EnumDirection Direction
        {
            get
            {
                EnumDirection direction = EnumDirection.None;
                // Takes only the first character of FLAG: "D..." gives Debit, "C..." gives Credit,
                // and an empty flag or any other letter, lowercase "d" included, leaves None.
                string value = string.IsNullOrEmpty(FLAG) ? string.Empty : FLAG.Substring(0, 1);
                switch (value)
                {
                    case "D": direction = EnumDirection.Debit; break;
                    case "C": direction = EnumDirection.Credit; break;
                }
                return direction;
            }
        }
        #endregion


        public RAnyService()
        {
            // Hooks this object's own PropertyChanged event to its handler.
            this.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.RProviderService_PropertyChanged);
        }

        protected override void Initialize()
        {
            // TypeID is assigned before base.Initialize so the base code runs with it already set.
            this.TypeID = 34;
            base.Initialize();
        }

        /// <summary>
        /// Chains to the parameterless constructor before setting ID.
        /// </summary>
        public RAnyService(decimal Id)
            : this()
        {
            this.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.RProviderService_PropertyChanged);
            this.ID = Id;
        }

        private void RProviderService_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Name")
            { }

            if (e.PropertyName == "State")
            { }

        }

        #region Validate
        public bool Validate()
        {
            bool Result = false;
            // && binds tighter than ||: valid when name, service ID and provider system name are
            // all non-empty, or when the object is both new and marked deleted, so an unsaved,
            // incomplete object marked for deletion still passes.
            Result = !string.IsNullOrEmpty(Name) &&
                !string.IsNullOrEmpty(ServiceId) &&
                !string.IsNullOrEmpty(ProviderSysName)
                || (this.Deleted && this.New);
            return Result;
        }
        #endregion

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // The base save runs only after Validate passes; otherwise an exception saying
            // required parameters are not filled is thrown and nothing is written.
            if (Validate())
            {
                base.VirtSave(pConnection);
                return;
            }

            throw new Exception("Не заполненны обязательные параметры!");
        }
    }
}
