using QUARATOR.Common;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.Money;
using QUARATOR.BusinessFactory;
using System;
using System.Data;
using QUARATOR.Card.Model.Implementation;
using System.Collections.Generic;
using QUARATOR.Collection;


namespace QUARATOR.Business.Card
{
    /// <summary>
    /// Класс, представляющий карточку, созданную по карточному основанию.
    /// </summary>
    [RSavedClassProperty("p_nOBID", "p_nOBID", "ID", LoadOraType = DbParameterType.ncshort, LoadDirection = ParameterDirection.Input, SavedOraType = DbParameterType.ncshort, SavedDirection = ParameterDirection.InputOutput)]
    [RDeleteProcedure("DUMMY")]
    [RSavedProcedure("DUMMY", CallLoad = false)]
    [RLoadProcedure("RCARD_NET.CardSourceDoc_GetCRS", AutoAddErrorParam = false)]
    public class RCardSourceDoc : RObject
    {
        /// <summary>
        /// Родительская карточка
        /// </summary>
        private RBaseCardSourceDoc objOwnerDocument;

        /// <summary>
        /// Флаг дополнительной карточки.
        /// </summary>
        private decimal nSupplementCardFlag;

        /// <summary>
        /// Срок действия с.
        /// </summary>
        private DateTime? dtStartingDate;

        /// <summary>
        /// Дата срока действия.
        /// </summary>
        private DateTime? dtDateOfExpiry;

        /// <summary>
        /// Ограничения на использование карты.
        /// </summary>
        private decimal? nSRVF;

        /// <summary>
        /// Ограничения на использование карты.
        /// </summary>
        private RCardUsabilityRestrictionFlags enumCardUsabilityRestrictionFlag;

        /// <summary>
        /// Параметры онлайновых авторизаций.
        /// </summary>
        private RCardOnlineParameters onlineParameter;

        /// <summary>
        /// Лимит овердрафта карт-счета, определяющая карточный счет.
        /// </summary>
        private decimal? nOVDL;

        /// <summary>
        /// Процент резерва остатка на карточном счете.
        /// </summary>
        private decimal? nRSVB;

        /// <summary>
        /// Код типа списания ОТБ.
        /// </summary>
        private decimal? nCOTB;

        /// <summary>
        /// Ограничения на место обслуживания.
        /// </summary>
        private decimal? nCRCO;

        /// <summary>
        /// Код диапазона БИН, в котором выпущена карта.
        /// </summary>
        private decimal? nIBRC;

        /// <summary>
        /// Диапазон БИН, в котоом выпущена карта.
        /// </summary>
        private RCardRange objCardBinRange;

        /// <summary>
        /// Флаг архива.
        /// </summary>
        private decimal nARHU;

        /// <summary>
        /// Наименование клиента для тиснения.
        /// </summary>
        private string sEmbossingClientName;

        /// <summary>
        /// Перевыпускаемый номер карты.
        /// </summary>
        private string sReissueCardNumber;

        /// <summary>
        /// Перевыпускаемый номер карты.
        /// </summary>
        private string sReissueCardNumberMasked;

        /// <summary>
        /// Код дизайна карты.
        /// </summary>
        private decimal? nDECO;

        /// <summary>
        /// Дизайн карты.
        /// </summary>
        private RCardDising objCardDesign;

        /// <summary>
        /// Код клиента, которому выпускается карта.
        /// </summary>
        private decimal? nCLID;

        /// <summary>
        /// Клиент, которому выпускается карта.
        /// </summary>
        private RClient objClient;

        /// <summary>
        /// Первая фраза голосового подтверждения для идентификации пользователя карты.
        /// </summary>
        private string sVoiceCodePhrase1;

        /// <summary>
        /// Вторая фраза голосового подтверждения для идентификации пользователя карты.
        /// </summary>
        private string sVoiceCodePhrase2;

        /// <summary>
        /// Третья фраза голосового подтверждения для идентификации пользователя карты.
        /// </summary>
        private string sVoiceCodePhrase3;

        /// <summary>
        /// Размер кредитного лимита на операции по снятию наличности через банкомат другого банка.
        /// </summary>
        private decimal? nOverdraft;

        /// <summary>
        /// Наименование компании для тиснения.
        /// </summary>
        private string sCompanyEmbossName;

        /// <summary>
        /// Код типа документа, удостоверяющего личность.
        /// </summary>
        private decimal? nIdentDocTypeID;

        /// <summary>
        /// Тип документа, удостоверяющего личность.
        /// </summary>
        private RClientIdentDocType objIdentDocType;

        /// <summary>
        /// Код группы карты.
        /// </summary>
        private decimal? nCardGroupeTypeCode;

        /// <summary>
        /// Группа карты.
        /// </summary>
        private RCardGroup objCardGroup;

        /// <summary>
        /// Код подразделения получаетеля при доставке карты.
        /// </summary>
        private decimal? nDistributionDepartmentID;

        /// <summary>
        /// Подразделение получаетеля при доставке карты.
        /// </summary>
        private IDepartment objDistributionDepartment;

        /// <summary>
        /// Ограничения по региональности.
        /// </summary>
        private decimal? nCRRE;

        /// <summary>
        /// Код валюты карты.
        /// </summary>
        private decimal? nCCRC;

        /// <summary>
        /// Валюта карты.
        /// </summary>
        private ICurrency objCurrency;

        /// <summary>
        /// Перевыпускаемая карта.
        /// </summary>
        private RCardBase objReissueCard;


        /// <summary>
        /// Список ограничений активов карты, определяющих карточный счет карты.
        /// </summary>
        private RSourceDocLimitActivityCollection objLimitActivityCollection;

        #region Constructor

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="RCardSourceDoc"/>.
        /// </summary>
        public RCardSourceDoc()
            :
            base()
        {
            this.Initialization();
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="RCardSourceDoc"/>.
        /// </summary>
        /// <param name="ownerDocument">Владелец документа.</param>
        public RCardSourceDoc(RBaseCardSourceDoc ownerDocument)
            : this()
        {
            // The card document shares its ID with the owner's operation document, and this ID is
            // the key the load procedure uses.
            this.SetID(ownerDocument.OperationDocumentID);
            this.OwnerDocument = ownerDocument;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Выполняет инициализацию экземпляра.
        /// </summary>
        private void Initialization()
        {

        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the document owner.
        /// </summary>
        internal RBaseCardSourceDoc OwnerDocument
        {
            get
            {
                // Reading the owner triggers a load, and a load can overwrite a value set earlier.
                this.CheckLoad();
                return this.objOwnerDocument;
            }
            set
            {
                this.objOwnerDocument = value;
                this.RaisePropertyChanged(() => this.OwnerDocument);
            }
        }

        /// <summary>
        /// Gets or sets the supplement card flag.
        /// </summary>
        [RSavedProperty("n23spcf", "p_nSPCF")]
        private decimal SupplementCardFlag
        {
            get
            {
                this.CheckLoad();
                return this.nSupplementCardFlag;
            }
            set
            {
                this.nSupplementCardFlag = value;
                this.NotifyPropertyChanged("SupplementCardFlag");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether additional.
        /// </summary>
        public bool IsSupplementCard
        {
            get
            {
                // Only the value 1 means a supplementary card. Any other stored value reads as
                // false.
                return (this.SupplementCardFlag == 1);
            }
            set
            {
                // Also raises the change for SupplementCardFlag through that property's setter, so
                // both names are reported.
                this.SupplementCardFlag = (value ? 1 : 0);
                this.NotifyPropertyChanged("IsSupplementCard");
            }
        }

        /// <summary>
        /// Gets or sets the starting date.
        /// </summary>
        [RSavedProperty("n23stcd", "p_dtSTCD")]
        public DateTime? StartingDate
        {
            get
            {
                this.CheckLoad();
                return this.dtStartingDate;
            }
            set
            {
                this.dtStartingDate = value;
                this.NotifyPropertyChanged("StartingDate");
            }
        }

        /// <summary>
        /// Gets or sets the date of expiry.
        /// </summary>
        [RSavedProperty("n23exdt", "p_dtEXDT")]
        public DateTime? DateOfExpiry
        {
            get
            {
                this.CheckLoad();
                return this.dtDateOfExpiry;
            }
            set
            {
                this.dtDateOfExpiry = value;
                this.NotifyPropertyChanged("DateOfExpiry");
            }
        }

        /// <summary>
        /// Gets or sets the usability restriction flag.
        /// </summary>
        [RSavedProperty("n23srvf", "p_nSRVF")]
        internal decimal? UsabilityRestrictionFlag
        {
            get
            {
                this.CheckLoad();
                return this.nSRVF;
            }
            set
            {
                this.nSRVF = value;
                // Keeps the flags enum in step with the raw value. Null maps to no flags, and the
                // value goes through uint, so a fractional value is truncated, for example 5.7
                // gives 5.
                this.enumCardUsabilityRestrictionFlag = (RCardUsabilityRestrictionFlags)(uint)(this.nSRVF ?? 0);
                this.NotifyPropertyChanged("UsabilityRestrictionFlag");
            }
        }

        /// <summary>
        /// Gets the list of usability restriction for on-line authorizations.
        /// </summary>
        public RCardOnlineParameters OnlineParameters
        {
            get
            {
                this.CheckLoad();
                if (this.onlineParameter == null)
                {
                    // Built once from the current field values. Later changes to those fields do
                    // not reach this object until SetNullOnlineParameters clears it. The currency
                    // comes from the reissued card when there is one, otherwise from the owner
                    // document's card. That path needs OwnerDocument and its Card to be set when
                    // there is no reissue card.
                    this.onlineParameter = new RCardOnlineParameters(this.UsabilityRestrictionFlag, this.CodeOTB,
                        this.ReissueCard != null ? this.ReissueCard.CardCurrency : this.OwnerDocument.Card.CardCurrency,
                        this.OverdraftLimit, this.ReserveBallancePercent, this.PointOfServiceRestrictionsFlag, this.RegionalityRestrictionsFlag, this.limitActivitiesList);
                }

                return this.onlineParameter;
            }
        }

        /// <summary>
        /// Сбрасывает ссылку на онлайновые параметры.
        /// <para>Для правильного обновления <see cref="OnlineParameters"/>.</para>
        /// </summary>
        public void SetNullOnlineParameters()
        {
            // After this, the next read of OnlineParameters rebuilds the object from the current
            // fields. Any edits held only in the old object and not yet flushed by NeedToSave are
            // lost.
            this.onlineParameter = null;
        }

        /// <summary>
        /// Gets or sets the overdraft limit.
        /// </summary>
        [RSavedProperty("n23ovdl", "p_nOVDL")]
        public decimal? OverdraftLimit
        {
            get
            {
                this.CheckLoad();
                // Null is replaced by zero and kept in the field, so after a read the saved value
                // is zero rather than null.
                if (this.nOVDL == null)
                {
                    this.nOVDL = 0;
                }

                return this.nOVDL;
            }
            set
            {
                this.nOVDL = value;
                this.NotifyPropertyChanged("OverdraftLimit");
            }
        }

        /// <summary>
        /// Gets or sets the reserve ballance percent.
        /// </summary>
        [RSavedProperty("n23rsvb", "p_nRSVB")]
        internal decimal? ReserveBallancePercent
        {
            get
            {
                this.CheckLoad();
                return this.nRSVB;
            }
            set
            {
                this.nRSVB = value;
                this.NotifyPropertyChanged("ReserveBallancePercent");
            }
        }

        /// <summary>
        /// Gets or sets CodeOTB.
        /// </summary>
        [RSavedProperty("n23cotb", "p_nCOTB")]
        internal decimal? CodeOTB
        {
            get
            {
                this.CheckLoad();
                return this.nCOTB;
            }
            set
            {
                this.nCOTB = value;
                this.NotifyPropertyChanged("CodeOTB");
            }
        }

        /// <summary>
        /// Gets or sets PointOfServiceRestrictionsFlag.
        /// </summary>
        [RSavedProperty("n23crco", "p_nCRCO")]
        internal decimal? PointOfServiceRestrictionsFlag
        {
            get
            {
                this.CheckLoad();
                return this.nCRCO;
            }
            set
            {
                this.nCRCO = value;
                this.NotifyPropertyChanged("PointOfServiceRestrictionsFlag");
            }
        }


        /// <summary>
        /// Gets or sets the designation of the table BIN numbers card.
        /// </summary>
        [RSavedProperty("n23ibrc", "p_nIBRC")]
        private decimal? IssueBINRangCodeID
        {
            get
            {
                this.CheckLoad();
                return this.nIBRC;
            }
            set
            {
                this.nIBRC = value;
                // Drops the cached range so the next read of CardBinRange looks it up again for
                // the new code.
                this.objCardBinRange = null;
                this.NotifyPropertyChanged("IssueBINRangCodeID");
                this.NotifyPropertyChanged("CardBinRange");
            }
        }

        /// <summary>
        /// Gets or sets the table with the BIN rabge in which the card was issued.
        /// </summary>
        public RCardRange CardBinRange
        {
            get
            {
                if (this.objCardBinRange == null)
                {
                    // Only a positive code is looked up. A null or zero code leaves the range
                    // null, and the getter tries the lookup again on every read.
                    if (this.IssueBINRangCodeID > 0 && this.IssueBINRangCodeID.HasValue)
                    {
                        this.objCardBinRange = RCardDataRangeCollectionPull.GetCardRange(
                            this.IssueBINRangCodeID.Value) as RCardRange;
                    }
                }

                return this.objCardBinRange;
            }
            set
            {
                if (this.objCardBinRange != value)
                {
                    this.objCardBinRange = value;

                    if (this.objCardBinRange != null)
                    {
                        // Writes the field directly rather than through IssueBINRangCodeID,
                        // because that setter would clear the range just assigned.
                        this.nIBRC = this.objCardBinRange.ID;
                    }
                    else
                    {
                        this.nIBRC = null;
                    }

                    this.NotifyPropertyChanged("IssueBINRangCodeID");
                    this.NotifyPropertyChanged("CardBinRange");
                }
            }
        }
     
        /// <summary>
        /// Gets or sets the archive flag.
        /// </summary>
        [RSavedProperty("n23_arh", "p_nARHU", SavedOraType = DbParameterType.ncshort, SavedDirection = ParameterDirection.InputOutput)]
        private decimal ArchiveFlag
        {
            get
            {
                this.CheckLoad();
                return this.nARHU;
            }
            set
            {
                this.nARHU = value;
                this.NotifyPropertyChanged("ArchiveFlag");
            }
        }

        /// <summary>
        /// Gets or sets the embossing client name.
        /// </summary>
        [RSavedProperty("n23chen", "p_sCHEN")]
        public string EmbossingClientName
        {
            get
            {
                this.CheckLoad();
                // Null is stored back as an empty string on read, so the saved value becomes empty
                // rather than null.
                if (this.sEmbossingClientName == null)
                {
                    this.sEmbossingClientName = string.Empty;
                }

                return this.sEmbossingClientName;
            }
            set
            {
                this.sEmbossingClientName = value;
                this.NotifyPropertyChanged("EmbossingClientName");
            }
        }

        /// <summary>
        /// Gets or sets the reissue card number.
        /// </summary>
        [RSavedProperty("n23repn", "p_sREPN")]
        public string ReissueCardNumber
        {
            get
            {
                this.CheckLoad();
                if (this.sReissueCardNumber == null)
                {
                    this.sReissueCardNumber = string.Empty;
                }

                return this.sReissueCardNumber;
            }
            set
            {
                this.sReissueCardNumber = value;
                // Clearing the masked number and the cached card ties both to the new number. They
                // are rebuilt lazily on the next read.
                this.sReissueCardNumberMasked = null;
                this.objReissueCard = null;
                this.NotifyPropertyChanged("ReissueCardNumber");
                this.NotifyPropertyChanged("ReissueCardNumberMasked");
            }
        }

        /// <summary>
        /// Gets or sets the reissue card number.
        /// </summary>
        public string ReissueCardNumberMasked
        {
            get
            {
                // The mask is built only from a non-empty number and is cached until
                // ReissueCardNumber changes. With an empty number this returns null, not an empty
                // string.
                if (this.ReissueCardNumber.Length > 0 && string.IsNullOrEmpty(this.sReissueCardNumberMasked))
                {
                    this.sReissueCardNumberMasked = RCardBase.MakeMask(this.ReissueCardNumber);
                }
                return this.sReissueCardNumberMasked;
            }
        }

        /// <summary>
        /// Gets or sets the designation of the table card design.
        /// </summary>
        [RSavedProperty("n23deco", "p_nDECO")]
        private decimal? DesignID
        {
            get
            {
                this.CheckLoad();
                return this.nDECO;
            }
            set
            {
                this.nDECO = value;
                this.objCardDesign = null;
                this.NotifyPropertyChanged("DesignID");
                this.NotifyPropertyChanged("CardDesign");
            }
        }

        /// <summary>
        /// Gets or sets the table with the card design.
        /// </summary>
        public RCardDising CardDesign
        {
            get
            {
                if (this.objCardDesign == null)
                {
                    if (this.DesignID > 0 && this.DesignID.HasValue)
                    {
                        this.objCardDesign = RCardDesignCollectionPull.GetCardDesign(this.DesignID.Value) as RCardDising;
                    }
                }

                return this.objCardDesign;
            }
            set
            {
                if (this.objCardDesign != value)
                {
                    this.objCardDesign = value;

                    if (this.objCardDesign != null)
                    {
                        // Writes the field directly, because the DesignID setter would clear the
                        // design that was just assigned.
                        this.nDECO = this.objCardDesign.ID;
                    }
                    else
                    {
                        this.nDECO = null;
                    }

                    this.NotifyPropertyChanged("CardDesign");
                    this.NotifyPropertyChanged("DesignID");
                }
            }
        }

        /// <summary>
        /// Gets or sets the created card client's designation.
        /// </summary>
        [RSavedProperty("n23clid", "p_nCLID")]
        private decimal? ClientID
        {
            get
            {
                this.CheckLoad();
                return this.nCLID;
            }
            set
            {
                this.nCLID = value;
                this.objClient = null;
                this.NotifyPropertyChanged("ClientID");
                this.NotifyPropertyChanged("Client");
            }
        }

        /// <summary>
        /// Gets or sets the client to whom the card will be issued.
        /// </summary>
        public RClient Client
        {
            get
            {
                if (this.objClient == null)
                {
                    if (this.ClientID > 0 && this.ClientID.HasValue)
                    {
                        // The client is looked up only for a positive code, so a null or zero code
                        // gives no client.
                        this.objClient = RBusinessObjectFactory.Current.GetObject(this.ClientID.Value, 8L) as RClient;
                    }
                }

                return this.objClient;
            }
            set
            {
                if (this.objClient != value)
                {
                    this.objClient = value;

                    if (this.objClient != null)
                    {
                        // Writes the field directly, because the ClientID setter would clear the
                        // client that was just assigned.
                        this.nCLID = this.objClient.ID;
                    }
                    else
                    {
                        this.nCLID = null;
                    }

                    this.NotifyPropertyChanged("Client");
                    this.NotifyPropertyChanged("ClientID");
                }
            }
        }



        /// <summary>
        /// Gets or sets the first phrase voice load confirmation to identify the cards.
        /// </summary>
        [RSavedProperty("n23idt1", "p_sIDT1")]
        private string VoiceCodePhrase1
        {
            get
            {
                this.CheckLoad();
                if (this.sVoiceCodePhrase1 == null)
                {
                    this.sVoiceCodePhrase1 = string.Empty;
                }
                return this.sVoiceCodePhrase1;
            }
            set
            {
                this.sVoiceCodePhrase1 = value;
                this.NotifyPropertyChanged("VoiceCodePhrase1");
            }
        }

        /// <summary>
        /// Gets or sets the second phrase voice load confirmation to identify the cards.
        /// </summary>
        [RSavedProperty("n23idt2", "p_sIDT2")]
        private string VoiceCodePhrase2
        {
            get
            {
                this.CheckLoad();
                if (this.sVoiceCodePhrase2 == null)
                {
                    this.sVoiceCodePhrase2 = string.Empty;
                }
                return this.sVoiceCodePhrase2;
            }
            set
            {
                this.sVoiceCodePhrase2 = value;
                this.NotifyPropertyChanged("VoiceCodePhrase2");
            }
        }

        /// <summary>
        /// Gets or sets the third phrase voice load confirmation to identify the cards.
        /// </summary>
        [RSavedProperty("n23idt3", "p_sIDT3")]
        private string VoiceCodePhrase3
        {
            get
            {
                this.CheckLoad();
                if (this.sVoiceCodePhrase3 == null)
                {
                    this.sVoiceCodePhrase3 = string.Empty;
                }
                return this.sVoiceCodePhrase3;
            }
            set
            {
                this.sVoiceCodePhrase3 = value;
                this.NotifyPropertyChanged("VoiceCodePhrase3");
            }
        }

        /// <summary>
        /// Gets or sets the amount of loan for the operations of withdrawal of cash through another bank's ATM.
        /// </summary>
        [RSavedProperty("n23ovdr", "p_nOVDR")]
        public decimal? Overdraft
        {
            get
            {
                this.CheckLoad();
                return this.nOverdraft;
            }
            set
            {
                this.nOverdraft = value;
                this.NotifyPropertyChanged("Overdraft");
            }
        }

        /// <summary>
        /// Gets or sets the embossing company name.
        /// </summary>
        [RSavedProperty("n23cmen", "p_sCMEN")]
        public string EmbossingCompanyName
        {
            get
            {
                this.CheckLoad();
                if (this.sCompanyEmbossName == null)
                {
                    this.sCompanyEmbossName = string.Empty;
                }
                return this.sCompanyEmbossName;
            }
            set
            {
                this.sCompanyEmbossName = value;
                this.NotifyPropertyChanged("EmbossingCompanyName");
            }
        }

        /// <summary>
        /// Gets or sets the identity documents type code.
        /// </summary>
        [RSavedProperty("n23dctp", "p_nDCTP")]
        private decimal? IdentDocTypeID
        {
            get
            {
                this.CheckLoad();
                return this.nIdentDocTypeID;
            }
            set
            {
                this.nIdentDocTypeID = value;
                this.NotifyPropertyChanged("IdentDocTypeID");
            }
        }

        /// <summary>
        /// Gets or sets the identity documents type .
        /// </summary>
        public RClientIdentDocType IdentDocType
        {
            get
            {
                this.CheckLoad();
                if (this.objIdentDocType == null)
                {
                    if (this.IdentDocTypeID > 0 && this.IdentDocTypeID.HasValue)
                    {
                        this.objIdentDocType = RClientIdentDocTypeCollection.ClientIdentDocTypeCollection.Find(this.IdentDocTypeID.Value);
                    }
                }

                return this.objIdentDocType;
            }
            set
            {
                this.objIdentDocType = value;
                // The code is written directly and no change is raised for IdentDocTypeID.
                this.nIdentDocTypeID = this.objIdentDocType == null ? null : (decimal?)this.objIdentDocType.ID;
                this.NotifyPropertyChanged("IdentDocType");
            }
        }

        /// <summary>
        /// Gets or sets the card group code.
        /// </summary>
        [RSavedProperty("n23cgcd", "p_nCGCD")]
        private decimal? CardGroupeTypeCode
        {
            get
            {
                this.CheckLoad();
                return this.nCardGroupeTypeCode;
            }
            set
            {
                this.nCardGroupeTypeCode = value;
                this.NotifyPropertyChanged("CardGroupeTypeCode");
            }
        }

        /// <summary>
        /// Gets or sets the card group.
        /// </summary>
        public RCardGroup CardGroup
        {
            get
            {
                this.CheckLoad();
                if (this.objCardGroup == null)
                {
                    if (this.CardGroupeTypeCode > 0 && this.CardGroupeTypeCode.HasValue)
                    {
                        this.objCardGroup = RCardGroupCollectionPull.GetCardGroup(this.CardGroupeTypeCode.Value) as RCardGroup;
                    }
                }

                return this.objCardGroup;
            }
            set
            {
                this.objCardGroup = value;
                // Goes through the code property, so its change is raised as well. That setter
                // does not clear the cached group.
                this.CardGroupeTypeCode = this.objCardGroup == null ? null : (decimal?)this.objCardGroup.ID;
                this.RaisePropertyChanged(() => this.CardGroup);
            }
        }

        /// <summary>
        /// Gets or sets the designation of the table departments. 
        /// </summary>
        [RSavedProperty("n23dide", "p_nDIDE")]
        private decimal? DistributionDepartmentID
        {
            get
            {
                this.CheckLoad();
                return this.nDistributionDepartmentID;
            }
            set
            {
                this.nDistributionDepartmentID = value;
                this.objDistributionDepartment = null;
                this.NotifyPropertyChanged("DistributionDepartmentID");
                this.NotifyPropertyChanged("DistributionDepartment");
            }
        }

        /// <summary>
        /// Gets or sets the department product receiver.
        /// </summary>
        public IDepartment DistributionDepartment
        {
            get
            {
                this.CheckLoad();
                if (this.objDistributionDepartment == null)
                {
                    if (this.DistributionDepartmentID > 0 && this.DistributionDepartmentID.HasValue)
                    {
                        this.objDistributionDepartment = RBusinessObjectFactory.Current.GetObject(this.DistributionDepartmentID.Value, typeof(IDepartment)) as IDepartment;
                    }
                }

                return this.objDistributionDepartment;
            }
            set
            {
                this.objDistributionDepartment = value;

                if (this.objDistributionDepartment != null)
                {
                    // Written directly so the department is not cleared by the
                    // DistributionDepartmentID setter.
                    this.nDistributionDepartmentID = this.objDistributionDepartment.ID;
                }
                else
                {
                    this.nDistributionDepartmentID = null;
                }

                this.NotifyPropertyChanged("DistributionDepartment");
                this.NotifyPropertyChanged("DistributionDepartmentID");
            }
        }
        /// <summary>
        /// Gets or sets the regionality restrictions.
        /// </summary>
        [RSavedProperty("n23crre", "p_nCRRE")]
        internal decimal? RegionalityRestrictionsFlag
        {
            get
            {
                this.CheckLoad();
                return this.nCRRE;
            }
            set
            {
                this.nCRRE = value;
                this.NotifyPropertyChanged("RegionalityRestrictionsFlag");
            }
        }


        /// <summary>
        /// Gets or sets the designation of the table currencies.
        /// </summary>
        [RSavedProperty("n23ccrc", "p_nCCRC")]
        private decimal? CardCurrencyID
        {
            get
            {
                this.CheckLoad();
                return this.nCCRC;
            }
            set
            {
                this.nCCRC = value;
                // Does not clear objCurrency, so a CardCurrency that was read before keeps its old
                // value after the code changes.
                this.NotifyPropertyChanged(() => this.CardCurrency);
            }
        }

        /// <summary>
        /// Gets or sets the table currencies.
        /// </summary>
        public ICurrency CardCurrency
        {
            get
            {
                this.CheckLoad();
                if (this.objCurrency == null)
                {
                    // Unlike the other lookups, any non-null code is resolved here, including
                    // zero.
                    if (this.CardCurrencyID != null)
                    {
                        this.objCurrency = RBusinessObjectFactory.Current.GetObject<ICurrency>(this.CardCurrencyID.Value);
                    }
                }

                return this.objCurrency;
            }
            set
            {
                this.objCurrency = value;
                this.nCCRC = this.objCurrency == null ? null : (decimal?)this.objCurrency.ID;
                this.NotifyPropertyChanged(() => this.CardCurrency);
            }
        }



        /// <summary>
        /// Gets the reissue card.
        /// </summary>
        public RCardBase ReissueCard
        {
            get
            {
                if (this.objReissueCard == null
                    && !string.IsNullOrEmpty(this.ReissueCardNumber))
                {
                    // Looked up by number only when no card is cached. If the lookup returns
                    // nothing, it is repeated on every read.
                    this.objReissueCard = RCardBase.GetCardByNumber(this.ReissueCardNumber) as RCardBase;
                }

                return this.objReissueCard;
            }
            set
            {
                if (this.objReissueCard != value)
                {
                    this.objReissueCard = value;
                    if (value != null)
                    {
                        // Goes through the ReissueCardNumber setter, which clears objReissueCard.
                        // So a later read of ReissueCard looks the card up again by PAN instead of
                        // returning the object that was passed in.
                        this.ReissueCardNumber = value.PAN;
                    }
                    else
                    {
                        this.ReissueCardNumber = string.Empty;
                    }
                    this.NotifyPropertyChanged("ReissueCard");
                }
            }
        }

        #endregion

        #region OnlineParameters

        /// <summary>
        /// Gets the collection of <see cref="RSourceDocLimitActivity"/>.
        /// </summary>
        public RSourceDocLimitActivityCollection LimitActivityCollection
        {
            get
            {
                if (this.objLimitActivityCollection == null)
                {
                    // Created on first read and loaded at once from the database. A null value is
                    // never stored later, because the setter rejects it.
                    this.objLimitActivityCollection = new RSourceDocLimitActivityCollection(this);
                    this.objLimitActivityCollection.Load();
                }

                return this.objLimitActivityCollection;
            }
            set
            {
                if (value != null)
                {
                    this.objLimitActivityCollection = value;
                    this.NotifyPropertyChanged(() => this.LimitActivityCollection);
                }
                else
                {
                    // A null value is rejected, so the lazy getter never has to rebuild a
                    // collection that was set and then cleared.
                    throw new ArgumentNullException();
                }
            }
        }

        /// <summary>
        /// Возвращает  список <see cref="ICardLimitActivityBase"/>.
        /// </summary>
        private IList<ICardLimitActivityBase> limitActivitiesList
        {
            get
            {
                // Returns a new copy on each read. Changes to the list do not reach
                // LimitActivityCollection.
                return new List<ICardLimitActivityBase>(this.LimitActivityCollection);
            }
        }
        #endregion

        #region External_methods

        /// <summary>
        /// Устанавливает список ограничений актива.
        /// </summary>
        /// <param name="cols"></param>
        /// <param name="p_objCardSourceDoc"></param>
        internal void External_SetLimitActivityCollection(IList<RSourceDocLimitActivity> cols,RCardSourceDoc p_objCardSourceDoc)
        {
            // The new collection is owned by the document that is passed in, which may not be this
            // instance. With a null list, the collection is left empty.
            this.objLimitActivityCollection = new RSourceDocLimitActivityCollection(p_objCardSourceDoc);

            if (cols != null)
            {
                this.objLimitActivityCollection.AddRange(cols);
            }

            this.RaisePropertyChanged(()=>this.LimitActivityCollection);
        }

        /// <summary>
        /// Устанавливает карту для перевыпуска.
        /// </summary>
        /// <param name="card">Карта для перевыпуска.</param>
        internal void External_SetReissueCard(RCardBase card)
        {
            // Sets the card without touching ReissueCardNumber, so the number and the card can
            // differ after this call. The number setter's clearing of the cached card is also
            // avoided.
            this.objReissueCard = card;
            this.RaisePropertyChanged(() => this.ReissueCard);
        }
        #endregion

        /// <summary>
        /// <see cref="RObject.NeedToSave"/>.
        /// </summary>
        public override bool NeedToSave
        {
            get
            {
                if (this.onlineParameter != null)
                {
                    // Flushes the edited online parameters back into the saved fields before the
                    // save check, so unsaved edits in OnlineParameters still reach the stored
                    // procedure. This runs only if OnlineParameters has been built; otherwise the
                    // loaded field values are saved unchanged.
                    this.OnlineParameters.GetOnlineParameters(out this.nSRVF, out this.nCOTB, out this.nOVDL, out this.nRSVB,out this.nCRCO, out this.nCRRE);
                }

                // Copies the identification texts back into the three saved phrase properties on
                // every read of NeedToSave. Reading CardIdentText here builds it from the current
                // phrases if it does not exist yet, so this step needs no null check.
                this.VoiceCodePhrase1 = this.CardIdentText.IdentText1;
                this.VoiceCodePhrase2 = this.CardIdentText.IdentText2;
                this.VoiceCodePhrase3 = this.CardIdentText.IdentText3;

                // The limit activity list is saved separately, so a change in it alone must still
                // count as a change. Reading LimitActivityCollection here loads it from the
                // database if it has not been loaded yet.
                return base.NeedToSave || this.LimitActivityCollection.Changed;
            }
        }

        private ICardIdentText cardIdentText;
      

        /// <summary>
        /// Возвращает информацию о наборе текстов идентификации.
        /// </summary>
        public ICardIdentText CardIdentText
        {
            get
            {
                if (this.cardIdentText == null)
                {

                     // Built once from the phrases as they stand at first read. Later phrase
                     // changes do not update it; NeedToSave copies its texts back into the phrases
                     // instead.
                     this.cardIdentText = new RCardIdentText(this.VoiceCodePhrase1,this.VoiceCodePhrase2,this.VoiceCodePhrase3);
                }

                return this.cardIdentText;
            }
        }

        
    }
}
