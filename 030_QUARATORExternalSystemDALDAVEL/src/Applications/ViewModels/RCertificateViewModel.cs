/*
 * A view model behind a certificate form that works in one of four modes fixed at construction:
 * New, Edit, Actualize or Delete. The constructor creates or loads the certificate through the
 * business object factory, using IDs from the certificate activity. It also finds the current
 * holder among the certificate's links and subscribes to the certificate's property changes.
 * Enable flags, selector operations and parameter lists are computed from the mode, the chosen
 * owner type and the external system, and are re-announced whenever these change. On OK,
 * OnCanOkCommand gates the button, OnValidate adds errors to ScriptState, and VirtOnSave deletes
 * the certificate or hashes the password and saves.
 */
using System;
using QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities;
using System.IO;
using System.Linq;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Activity.Core;
using QUARATOR.Collection;
using QUARATOR.Security;
using QUARATOR.Localization;
using QUARATOR.Business.Core;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.ViewModel.Core;
using QUARATOR.GUI.Common;
using QUARATOR.BusinessFactory;
using QUARATOR.Common.Metadata;
using QUARATOR.Script;
using QUARATOR.GUI.BusinessObject;
using QUARATOR.GUI.Interaction;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.BankTopology;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels
{
	/// <summary>
    /// Модель отображения редактирования сертификата
	/// </summary>
	public class RCertificateViewModel : RBaseEditablePhaseViewModel
	{
        #region Закрытые переменные

        /// <summary>
        /// Set only in the constructor and never changed after; every enable flag, validation rule
        /// and save branch below reads it.
        /// </summary>
        private CertificateWorkMode m_WorkMode;
        /// <summary>
        /// The certificate being edited; created or loaded in the constructor, so it is never null
        /// after construction returns.
        /// </summary>
        private RCertificate objCertificate;
        /// <summary>
        /// Lazy cache built on the first read of OwnerCollection and kept for the life of the view
        /// model.
        /// </summary>
        private IStandardCollection objOwnerCollection;
        /// <summary>
        /// Cached owner type; OwnerType fills it on demand from the certificate's OwnerTypeID, and
        /// the setter overwrites it.
        /// </summary>
        private IStandardCollectionItem objOwnerType;

        private bool bEnabled;
        /// <summary>
        /// Typical link member ID used by the Holder setter when it builds a new holder link; it is
        /// a different number from the typical link ID 158 used to find existing holder links.
        /// </summary>
        private int nLinkID = 243;

        /// <summary>
        /// Lazy cache for ExternalSystemConstantNames, filled on first read.
        /// </summary>
        private RStandardCollection objExternalSystemConstantNames;
        private string sPassword;
        private string sPasswordConfirmed;
        /// <summary>
        /// Holder user; the constructor reads it from existing links, and the Holder setter
        /// replaces it.
        /// </summary>
        private IUser objHolder;
        private string sPasswordBoxToolTip;
        /// <summary>
        /// Field initializers run before the constructor body, so the password manager is taken
        /// from the environment as soon as the view model is created; it supplies hashing,
        /// validation and the rules tooltip.
        /// </summary>
        private ISystemPasswordManager m_PasswordManager = REnvironment.Current.SystemPreferences.SystemPasswordManager; 
        #endregion

        #region Конструктор

		/// <summary>
		/// Activity must be an RCertificateActivity; the cast further down throws
		/// InvalidCastException for any other activity type.
		/// </summary>
		public RCertificateViewModel(IActivity activity, CertificateWorkMode workMode): base(activity)
        {
            m_WorkMode = workMode;
            // In Delete mode the OK button becomes a delete action, and its confirmation question
            // changes to match.
            if (this.WorkMode == CertificateWorkMode.Delete)
            {
                ((RDelegateCommand)OkCommand).Text = "Удалить";
                QuestionTitleOnOk = "Удалить сертификат?";
            }
            else if (this.WorkMode != default(CertificateWorkMode))
            {
                // Any mode other than Delete and the enum default gets save texts; the default
                // value keeps whatever texts the base class set.
                QuestionTitleOnOk = "Сохранить сертификат?";
                ((RDelegateCommand)OkCommand).Text = "Сохранить";
            }
            // This cast fails at construction for any other activity type; the type ID and
            // certificate ID come from this activity.
            RCertificateActivity objActivity = (RCertificateActivity)Activity;

            // Typical link 158 identifies holder links; if the lookup returns null, no holder is
            // read and Holder starts as null.
            ITypicalLink objHolderTypicalLink = RTypicalLinkCollectionPull.GetTypicalLinkCollection().FindByID(new Decimal(158));

            Enabled = true;
            UseStandardUserConfirmFramework = true;
            ConfirmQuestionOnOk = true;
            // New mode creates a fresh object of the activity's certificate type and flags it New;
            // other modes load the existing one, so CertificateID must have a value outside New
            // mode.
            if (WorkMode == CertificateWorkMode.New)
            {
                this.objCertificate = RBusinessObjectFactory.Current.CreateObject(objActivity.CertificateTypeID) as RCertificate;
                objCertificate.New = true;
            } else
            {
                this.objCertificate = RBusinessObjectFactory.Current.GetObject(objActivity.CertificateID.Value, objActivity.CertificateTypeID) as RCertificate;
                objCertificate.Load();
            }
            // The handler is attached after Load, so property changes made while loading never
            // reach objCertificate_PropertyChanged or ValidateCommands.
            this.objCertificate.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(objCertificate_PropertyChanged);

            if (objHolderTypicalLink != null)
            {
                // Only links of the holder typical link whose state is Current count; links
                // already marked deleted or in other states are ignored.
                var links = from entry in this.Certificate.ObjectLinkCollection where entry.TypicalLinkMember.TypicalLink.ID == objHolderTypicalLink.ID && entry.ApplicationState == RTypicalLinkMemberState.Current select entry;
                RObjectLinkCollection holderLinks = new RObjectLinkCollection(links);
                // With several matching links, each one overwrites objHolder, so the last link
                // wins; with none, the holder stays null.
                foreach (RObjectLink link in holderLinks)
                {
                    this.objHolder = RBusinessObjectFactory.Current.GetObject<IUser>(link.Member.ID);
                }
            }
            
        }
        #endregion


        #region Закрытые методы

        /// <summary>
        /// Reached only from OnCanOkCommand after it has checked for Delete mode, so there it
        /// always returns true.
        /// </summary>
        private bool IsCanDelete()
        {
            return this.WorkMode == CertificateWorkMode.Delete;
        }
        #endregion

        #region Открытые свойства

        public CertificateWorkMode WorkMode
        {
            get { return m_WorkMode; }
        }

        public RCertificate Certificate
        {
            get { return this.objCertificate; }
        }

        /// <summary>
        /// Name, external system and owner type can be changed only in New and Edit; Actualize and
        /// Delete show them read-only.
        /// </summary>
        public bool IsNameEnabled
        {
            get
            {
                return this.WorkMode == CertificateWorkMode.Edit || this.WorkMode == CertificateWorkMode.New;
            }
        }

        public bool IsExternalSystemEnabled
        {
            get 
            {
                return this.WorkMode == CertificateWorkMode.Edit || this.WorkMode == CertificateWorkMode.New;
            }
        }

        public bool IsOwnerTypeEnabled
        {
            get
            {
                return this.WorkMode == CertificateWorkMode.Edit || this.WorkMode == CertificateWorkMode.New;
            }
        }

        public bool IsEditable
        {
            get
            {
                return this.WorkMode == CertificateWorkMode.New || this.WorkMode == CertificateWorkMode.Edit;
            }
        }

        /// <summary>
        /// Unlike most fields, both dates stay editable in Actualize mode, where OnValidate also
        /// requires a start date.
        /// </summary>
        public bool IsDateStartEditable
        {
            get
            {
                return this.WorkMode == CertificateWorkMode.New || this.WorkMode == CertificateWorkMode.Edit || this.WorkMode == CertificateWorkMode.Actualize;
            }
        }

        public bool IsDateFinishEditable
        {
            get
            {
                return this.WorkMode == CertificateWorkMode.New || this.WorkMode == CertificateWorkMode.Edit || this.WorkMode == CertificateWorkMode.Actualize;
            }
        }

        /// <summary>
        /// Built once from the AnyEmployee collection, keeping only entries 33, 100 and 110,
        /// ordered by name; OwnerType and the selector logic test these same three IDs.
        /// </summary>
        public IStandardCollection OwnerCollection
        {
            get
            {
                if (objOwnerCollection == null)
                {
                    var bossStandardCollection 
                        = from entry in RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.AnyEmployee)
                          where entry.ID == 33 || entry.ID == 100 || entry.ID == 110
                          orderby entry.Name ascending
                          select entry;
                    objOwnerCollection = new RStandardCollection(bossStandardCollection);
                }
                return objOwnerCollection;
            }
        }

        public IStandardCollectionItem OwnerType
        {
            get
            {
                // OwnerTypeID 0 means no owner type. If FindByID returns null, nothing is cached
                // and the lookup is repeated on the next read.
                if (objOwnerType == null && this.Certificate.OwnerTypeID != 0)
                {
                    objOwnerType = this.OwnerCollection.FindByID((int)this.Certificate.OwnerTypeID);
                }
                return objOwnerType;
            }
            set
            {
                // Changing the owner type clears Owner and Holder. Clearing Holder marks the
                // existing holder links deleted, so the old owner and holder are dropped before
                // new ones are picked.
                objOwnerType = value;
                Owner = null;
                Holder = null;
                // These notifications make the bindings re-read every property that depends on
                // OwnerType.
                RaisePropertyChanged(() => this.OwnerType);
                RaisePropertyChanged(() => this.TypicalOperationOwnerSelect);
                RaisePropertyChanged(() => this.IsOwnerSelectorEnable);
                RaisePropertyChanged(() => this.IsHolderSelecterEnable);
                RaisePropertyChanged(() => this.TypicalOperationParameterList);
            }
        }

        public ITypicalOperation TypicalOperationOwnerSelect
        {
            get
            {
                // Picks the owner selection operation: ID 33 uses the named employee selection
                // operation, 110 uses operation 1340, and any other ID, including 100, uses 1336.
                if (OwnerType == null)
                    return null;
                if (OwnerType.ID == 33)
                {
                    return RTypicalOperation.GetOperation(TypicalOperationSystemName.arm_user_task_AnyEmployeeSelect);
                }
                else if (OwnerType.ID == 110)
                {
                    return RTypicalOperation.GetOperation(1340L);
                }
                else
                {
                    return RTypicalOperation.GetOperation(1336L);
                }
                
            }
        }
        public ITypicalOperation TypicalOperationHolderSelect
        {
            get
            {
                // Always the same operation, whatever the owner type; it is also the one used for
                // owner type 110.
                return RTypicalOperation.GetOperation(1340L);
            }
        }

        public RNamedNullableValueListBase TypicalOperationHolderParameterList
        {
            get
            {
                // A new list is built on every read, so the list always reflects the certificate's
                // current external system. It holds three entries without an external system and
                // four with one.
                RNamedNullableValueListBase param = new RNamedNullableValueList();
                RNamedNullableValue curValue;

                curValue = new RNamedNullableValue("ВыбиратьОбъект", new BoolWrapper(true));
                param.Add(curValue);

                curValue = new RNamedNullableValue("Состояние", new NumberWrapper(1));
                param.Add(curValue);

                if (this.Certificate.ExternalSystemConstantName != null)
                {
                    curValue = new RNamedNullableValue("КонстантноеИмяВнешнейСистемы", new StringWrapper(this.Certificate.ExternalSystemConstantName.StringID));
                    param.Add(curValue);
                }

                curValue = new RNamedNullableValue("ТипСотрудника", new StringWrapper("0,1,3"));
                param.Add(curValue);

                return param;
            }
        }

        public bool IsOwnerSelectorEnable
        {
            get
            {
                // Enabled in New, Edit or Actualize, and only once both an owner type and an
                // external system are chosen; Delete mode always gets false.
                if (IsEditable || WorkMode == CertificateWorkMode.Actualize)
                {
                    if (this.OwnerType != null && this.Certificate.ExternalSystemConstantName != null)
                    {
                        return true;
                    }
                }
                return false;
            }
        }


        public bool IsHolderSelecterEnable
        {
            get
            {
                if (IsEditable || WorkMode == CertificateWorkMode.Actualize)
                {
                    // Same rule as the owner selector, but owner type 110 also disables the holder
                    // selector.
                    if (this.OwnerType != null && this.OwnerType.ID != 110 && this.Certificate.ExternalSystemConstantName != null)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public RNamedNullableValueListBase TypicalOperationParameterList
        {
            get
            {
                RNamedNullableValueListBase param = new RNamedNullableValueList();
                RNamedNullableValue curValue;

                curValue = new RNamedNullableValue("ВыбиратьОбъект", new BoolWrapper(true));
                param.Add(curValue);

                // Worked example: owner type 33 yields only ВыбиратьОбъект; 100 adds Состояние;
                // 110 in Actualize with an external system and a non-blank CodePhrase yields five
                // entries, ending with ФИО.
                if (OwnerType != null)
                {
                    if (OwnerType.ID == 110 || OwnerType.ID == 100)
                    {
                        curValue = new RNamedNullableValue("Состояние", new NumberWrapper(1));
                        param.Add(curValue);
                    }

                    if (OwnerType.ID == 110)
                    {
                        if (this.Certificate.ExternalSystemConstantName != null)
                        {
                            curValue = new RNamedNullableValue("КонстантноеИмяВнешнейСистемы", new StringWrapper(this.Certificate.ExternalSystemConstantName.StringID));
                            param.Add(curValue);
                        }

                        curValue = new RNamedNullableValue("ТипСотрудника", new StringWrapper("0,1,3"));
                        param.Add(curValue);

                        if (WorkMode == CertificateWorkMode.Actualize)
                        {
                            if (!String.IsNullOrWhiteSpace(this.Certificate.CodePhrase))
                            {
                                curValue = new RNamedNullableValue("ФИО", new StringWrapper(this.Certificate.CodePhrase));
                                param.Add(curValue);
                            }
                        }
                    }
                }
                return param;
            }
        }

        public RObject Owner
        {
            get
            {
                return Certificate.Owner;
            }
            set
            {
                // A picked object is fetched again with OwnerType.ID as its type ID, so OwnerType
                // must be set before a non-null owner is assigned. Null is stored as is, which is
                // how the OwnerType setter clears it.
                if (value != null)
                {
                    Certificate.Owner = (RObject)RBusinessObjectFactory.Current.GetObject(value.ID, (long)this.OwnerType.ID);
                }
                else
                {
                    Certificate.Owner = value;
                }
                RaisePropertyChanged(() => this.Owner);
            }
        }

        public Boolean Enabled
        {
            // Set to true in the constructor; nothing else in this class changes it.
            get { return bEnabled; }
            set
            {
                bEnabled = value;
                RaisePropertyChanged(() => this.Enabled);
            }
        }

        public RStandardCollection ExternalSystemConstantNames
        {
            get
            {
                // Built once from the ExternalSystems collection, ordered by name, and reused
                // after that.
                if (objExternalSystemConstantNames == null)
                {
                    var standardCollection = from entry in RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ExternalSystems)
                                             orderby entry.Name ascending
                                             select entry;
                    objExternalSystemConstantNames = new RStandardCollection(standardCollection);
                }
                return objExternalSystemConstantNames;
            }
        }

        /// <summary>
        /// Новый пароль
        /// </summary>
        public string Password
        {
            get
            {
                // Null is turned into an empty string so that two passwords that were never typed
                // compare equal in OnValidate, and VirtOnSave sees them as "no password".
                if (sPassword == null)
                {
                    sPassword = String.Empty;
                }
                return sPassword;
            }
            set
            {
                sPassword = value;
                RaisePropertyChanged(() => this.Password);
            }
        }

        /// <summary>
        /// Подтвержденный пароль
        /// </summary>
        public string PasswordConfirmed
        {
            get
            {
                // Same normalization as Password, so the mismatch check in OnValidate stays
                // symmetric.
                if (sPasswordConfirmed == null)
                {
                    sPasswordConfirmed = String.Empty;
                }
                return sPasswordConfirmed;
            }
            set
            {
                sPasswordConfirmed = value;
                RaisePropertyChanged(() => this.PasswordConfirmed);
            }
        }

        /// <summary>
        /// Владелец
        /// </summary>
        public IUser Holder
        {
            get
            {
                return objHolder;
            }
            set
            {
                // Any previous holder causes all current holder links (typical link 158) to be
                // marked deleted, not just the one for that user. Setting the same user again
                // still deletes the link and adds a new one.
                if (objHolder != null)//если было что то выбрано раньше то - удаляем с прежней привязки 
                {
                    ITypicalLink objHolderTypicalLink = RTypicalLinkCollectionPull.GetTypicalLinkCollection().FindByID(new Decimal(158));
                    var links = from entry in this.Certificate.ObjectLinkCollection where entry.TypicalLinkMember.TypicalLink.ID == objHolderTypicalLink.ID && entry.ApplicationState == RTypicalLinkMemberState.Current select entry;
                    RObjectLinkCollection holderLinks = new RObjectLinkCollection(links);
                    foreach (RObjectLink link in holderLinks)
                    {
                        link.Deleted = true;
                    }
                }

                objHolder = value;

                // A null value only removes links. A non-null value adds a Current link from
                // member 243 between the holder and the certificate, recorded under the script
                // state's user.
                if (objHolder != null)
                {
                    RObjectLink l = new RObjectLink();
                    RTypicalLinkMember lm = RBusinessObjectFactory.Current.GetObject(nLinkID, typeof(RTypicalLinkMember)) as RTypicalLinkMember;
                    l.Create(lm, objHolder, new RTypicalLinkRole(), this.Certificate, new RTypicalLinkRole(), null, null, this.ScriptState.User, string.Empty, RTypicalLinkMemberState.Current);
                    this.Certificate.ObjectLinkCollection.Add(l);
                }


                RaisePropertyChanged(() => this.Holder);
            }
        }

        /// <summary>
        /// Подсказка для поля ввода пароля
        /// </summary>
        public String PasswordBoxToolTip
        {
            get
            {
                // The rules text is cached once it is non-empty; an empty text is fetched again on
                // every read.
                if (String.IsNullOrEmpty(sPasswordBoxToolTip))
                {
                    sPasswordBoxToolTip = m_PasswordManager.PasswordRulesText;
                }
                return sPasswordBoxToolTip;
            }
        }
        #endregion

        #region Защищенные методы

        /// <summary>
        /// Delete mode is allowed at once; other modes need an editable mode or Actualize, plus
        /// unsaved changes reported by the certificate's NeedToSave.
        /// </summary>
        protected override bool OnCanOkCommand()
		{
            if (WorkMode == CertificateWorkMode.Delete)
            {
                return IsCanDelete();
            }
			return (IsEditable || WorkMode == CertificateWorkMode.Actualize) && Certificate.NeedToSave;
		}
        /// <summary>
        /// Варианты действий сертификата
        /// </summary>
        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            // Delete removes the certificate through the provider and ignores any password fields.
            if (this.WorkMode == CertificateWorkMode.Delete)
            {
                //удаляем сертификат
                this.Certificate.Delete(provider);
            }
            else 
            {
                //задан пароль
                if (!String.IsNullOrEmpty(this.Password))
                {
                    //получим хэшированный пароль
                    this.Certificate.PasswordHash = m_PasswordManager.CalculateMD5Hash(this.Password); 
                    //валидация пароля
                    m_PasswordManager.ValidatePassword(this.Password);
                }
                // Save runs in every mode except Delete. When Password is empty, PasswordHash is
                // not touched, so the stored hash stays as it was.
                this.Certificate.Save(provider);
            }
        }
        #endregion

        #region Закрытые методы

        /// <summary>
        /// A change to ExternalSystemConstantName affects both parameter lists and both selector
        /// flags, so all four are re-announced. Every certificate change re-checks commands so the
        /// OK button follows NeedToSave.
        /// </summary>
        private void objCertificate_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ExternalSystemConstantName")
            {
                RaisePropertyChanged(() => this.TypicalOperationHolderParameterList);
                RaisePropertyChanged(() => this.TypicalOperationParameterList);
                RaisePropertyChanged(() => this.IsOwnerSelectorEnable);
                RaisePropertyChanged(() => this.IsHolderSelecterEnable);
            }
            ValidateCommands();
        }

        /// <summary>
        /// Errors go into ScriptState after the base validation. New and Edit require matching
        /// passwords, and both empty also counts as matching.
        /// </summary>
        protected override void OnValidate()
        {
            base.OnValidate();
            if (WorkMode == CertificateWorkMode.New || WorkMode == CertificateWorkMode.Edit)
            {
                if (this.Password != this.PasswordConfirmed)
                {
                    ScriptState.AddError("TEXT", "Введеный и подтвержденный пароли не совпадают");
                }
            }
            if (WorkMode == CertificateWorkMode.Actualize)
            {
                // In Actualize, a missing start date or one equal to this fixed far-future date
                // counts as not set.
                DateTime unlimited = new DateTime(4000, 12, 31);
                if (this.Certificate.StartDate == null || this.Certificate.StartDate.Value == unlimited)
                {
                    ScriptState.AddError("TEXT", "Не задана дата начала действия");
                }
            }


        }
        #endregion


        /// <summary>
        /// Errors left from earlier validation are cleared before the base close logic runs.
        /// </summary>
        protected override void OnClose()
        {
            this.ScriptState.ErrorCollection.Clear();
            base.OnClose();
        }
    }
}
