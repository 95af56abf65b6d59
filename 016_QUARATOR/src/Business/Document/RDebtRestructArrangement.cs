using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Xml;
using QUARATOR.Business.Agree;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.TypeManager;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Financial.OperationDay;
using QUARATOR.Interfaces;

namespace QUARATOR.Business.Document
{
    public class DRAStructObject : RStructureBaseObject
    {
        public DRAStructObject(long typeID, ObjectUsingMode usingMode)
            : base(typeID, usingMode)
        {

        }

        /// <summary>
        /// Загрузка экземпляра DRAStructObject из строки, взятой из параметра XML.
        /// </summary>
        public void Load(string pXMLInfo)
        {
            // Empty or null XML leaves the structure unloaded and installs no collection
            // subscriptions.
            if (!string.IsNullOrEmpty(pXMLInfo))
            {
                var xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(pXMLInfo);

                LoadFromXML(xmlDoc);

                // Parent flags are recomputed after loading and before subscribing, so their
                // initial values reflect the stored data.
                SetParentAttrCheck("OnLoad");
                SubscribeAttributeValues();
            }
        }

        public void SetAgreeParams(decimal? pAGID, decimal? pCURC, DateTime? pDTEX)
        {
            if (this != null)
            {
                var dynaDesc = this["AgreeParams"];
                if (dynaDesc != null)
                {
                    IAttributeValue atrVal;
                    // Each agreement parameter is set only if that attribute exists in the
                    // "AgreeParams" group; missing ones are skipped silently.
                    if (dynaDesc.TryGetValue("AgreeId", out atrVal))
                        atrVal.Value = pAGID;
                    if (dynaDesc.TryGetValue("AgreeCurrency", out atrVal))
                        atrVal.Value = pCURC;
                    if (dynaDesc.TryGetValue("AgreeExpiryDate", out atrVal))
                        atrVal.Value = pDTEX;
                }
            }
        }

        public void SetParentAttrCheck(string parAttrName)
        {
            if (this != null)
            {
                var listParentAttr = new List<string>();
                // "OnLoad" is a sentinel that rechecks the fixed set of four parent groups; any
                // other value rechecks just that one group.
                if (parAttrName != "OnLoad")
                    listParentAttr.Add(parAttrName);
                else
                {
                    listParentAttr.Add("PaymentDayChange");
                    listParentAttr.Add("RepaymentScheduleCalcParms");
                    listParentAttr.Add("CreditConversion");
                    listParentAttr.Add("CreditProlongation");
                }

                foreach (var parentAttr in listParentAttr)
                {
                    var attrDesc = this[parentAttr];

                    if (attrDesc != null)
                    {
                        IAttributeValue parentAttrVal;
                        // The TryGetValue result is ignored, so parentAttrVal is null if the group
                        // descriptor exists without a value.
                        this.TryGetValue(parentAttr, out parentAttrVal);

                        if (attrDesc.AttributeValues.Count > 0)
                        {
                            // Despite the name, this stays true while every visible mandatory
                            // attribute is filled; a number counts as filled only when it is > 0.
                            bool requierAttrsEmpty = true;
                            bool multyAttrsEmpty = false;
                            bool hasMandatories = false;

                            foreach (IAttributeValue v in attrDesc.AttributeValues)
                            {
                                //проверяем только видимые и не dropped аттрибуты (если не видим или dropped, значит автор этого не увидел/не создал)
                                if ((v.Attribute.IsVisible) && (v.GetVisibleDynamic()))
                                {
                                    if (v.Attribute.IsCollection)
                                    {
                                        if (!multyAttrsEmpty)
                                            foreach (IAttributeValue subV in ((IDynamicTypeDescriptor)v).AttributeValues)
                                            {
                                                //если существует хоть один не удаленный(а дропнут он быть не может особенность задизайненных аттрибутов) множественный
                                                //параметр, то он не должен быть пустым
                                                multyAttrsEmpty = !subV.Deleted;
                                                // Any one non-deleted collection item is enough to
                                                // count the group as having content.
                                                if (multyAttrsEmpty) break;
                                            }
                                    }
                                    else if (v.Attribute.IsMandatory)
                                    {
                                        // Number values are cast to decimal, so a non-null numeric
                                        // value of another boxed type would throw here.
                                        requierAttrsEmpty = requierAttrsEmpty && !v.IsEmpty && (!v.Attribute.IsNumber || v.Attribute.IsNumber && (decimal)v.Value > 0);
                                        hasMandatories = true;
                                    }
                                    else if (!multyAttrsEmpty)
                                    {
                                        multyAttrsEmpty = !v.IsEmpty && (!v.Attribute.IsNumber || v.Attribute.IsNumber && (decimal)v.Value > 0);
                                    }
                                }

                                //если обнаружили хоть один пустой обязательнй аттрибут делать все остальные проверки бессмысленно
                                if (!requierAttrsEmpty) break;
                            }

                            //если group.ParentAttribute есть и group.Optional = true, то устанавливаем ParentAttribute.Optional в false
                            // панель всегда видима (не dropped мы уже проверили) и требуется (Optional == false) - возобновлено согласно ЗНО №102252 от 21.07.2015
                            parentAttrVal.ValueInternal = requierAttrsEmpty && (hasMandatories? true : multyAttrsEmpty);
                        }
                    }
                }
            }
        }

        public void SpecialAttributesOnPropertyChanged(object sender, PropertyChangedEventArgs Args)
        {
            //отловка аттрибутов и по типу PaymentDate.TypePaymentDate
            string[] spltPropName = Args.PropertyName.Split(new char[] { '.' });

            // Only dotted names such as "Group.Attr" from the listed groups trigger a recheck;
            // anything else is ignored.
            if (spltPropName.Count() > 1)
            {
                switch (spltPropName[0])
                {
                    case "PaymentDayChange":
                        break;
                    case "RepaymentScheduleCalcParms":
                        break;
                    case "LoanDebtInterestRateChange":
                        break;
                    case "PaymentAmountChange":
                        break;
                    case "CreditConversion":
                        break;
                    case "FineCondition":
                        break;
                    case "CreditProlongation":
                        break;
                    default:
                        return;
                }

                SetParentAttrCheck(spltPropName[0]);
            }
        }

        public void SubscribeAttributeValues()
        {
            var attrValues = new List<string>();
            attrValues.Add("LoanDebtInterestRateChange.InterestRate"); //Подписка на множественную бизнесс процессную группу "Замена ставки по кредиту"
            attrValues.Add("PaymentAmountChange.ChangedPayment"); //Подписка на множественную бизнесс процессную группу "Изменение суммы платежа"
            attrValues.Add("FineCondition.FineType"); //Подписка на множественную бизнесс процессную группу "Условия неустойки(пени)"
            
            foreach (var atrValName in attrValues)
            {
                var atrValNamesCol = atrValName.Split(new char[] { '.' });
                IAttributeValue val;
                // Subscribes only to collection groups whose values raise change notifications;
                // the remove-then-add on items keeps repeated calls from doubling handlers.
                if (this.TryGetValue(atrValNamesCol, out val))
                    if (((IDynamicTypeDescriptor)val).AttributeValues is INotifyCollectionChanged)
                    {
                        var coll = ((IDynamicTypeDescriptor)val).AttributeValues as INotifyCollectionChanged;
                        coll.CollectionChanged += SpecialAttributesOnCollectionChanged;
                        foreach (IAttributeValue item in ((IDynamicTypeDescriptor)val).AttributeValues)
                        {
                            item.PropertyChanged -= OnCollectionAttributeValuePropChanged;
                            item.PropertyChanged += OnCollectionAttributeValuePropChanged;
                        }
                    }
            }
        }

        public void OnCollectionAttributeValuePropChanged(object sender, PropertyChangedEventArgs Args)
        {
            switch (Args.PropertyName)
            {
                case "Deleted":
                    var attrVal = sender as IAttributeValue;
                    if (attrVal != null && attrVal.Attribute.IsCollection)
                    {
                        // Once an item is marked deleted its handler is detached and its parent
                        // group is re-evaluated.
                        attrVal.PropertyChanged -= OnCollectionAttributeValuePropChanged;
                        SetParentAttrCheck(attrVal.Attribute.ParentAttribute.ShortName);
                    }
                    break;
            }
        }

        public void SpecialAttributesOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs Args)
        {
            switch (Args.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    var col = sender as ICollection<IAttributeValue>;
                    if (col != null)
                    {
                        // On Add every item of the collection is rechecked and resubscribed, not
                        // just the new ones; unsubscribing first avoids duplicate handlers.
                        foreach (var item in col)
                        {
                            SetParentAttrCheck(item.Attribute.ParentAttribute.ShortName);
                            item.PropertyChanged -= OnCollectionAttributeValuePropChanged;
                            item.PropertyChanged += OnCollectionAttributeValuePropChanged;
                        }
                    }
                    break;
                default:
                    break;

            }
        }

        protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
        {
            var resultErrors = base.VirtValidateBeforeSaving(provider);

            //Если параметры соглашения не заданы, добавим ошибку
            var xml = new XmlDocument();
            // Serializes the structure and reparses it; an empty document adds the "no agreement
            // parameters" error.
            xml.LoadXml(this.AppendToXML().OuterXml);
            if (!xml.HasChildNodes)
                resultErrors.Add(new RGeneralException("TEXT", "Отсутствуют параметры соглашения"));

            return resultErrors;
        }
    }

    /// <summary>
    /// Договор рестуктуризации
    /// </summary>
    public class RDebtRestructArrangement : RDocument<DebtRestructArrangeState>, IDebtRestructArrangement
    {
        public RDebtRestructArrangement()
            : base()
        {
        }

        public RDebtRestructArrangement(bool bNew)
            : this()
        {
            base.New = bNew;
        }

        #region Реализация интерфейса IDebtRestructArrangement

        /// <summary>
        /// Номер
        /// </summary>
        [RValidateProperty]
        // ReSharper disable once InconsistentNaming - here we implement interface. So we must keep that name.
        public string Number
        {
            get { return Name; }
            set { Name = value; }
        }

        /// <summary>
        /// Дата регистрации соглашения
        /// </summary>
        [RValidateProperty]
        // ReSharper disable once InconsistentNaming - here we implement interface. So we must keep that name.
        public DateTime? RegDate
        {
            get { return StartDate; }
            set { StartDate = value; } //во время серии обяз. вопросов по ТЗ было решение использовать то что автоматом приходит из базы
            //на форме по идее это поле не должно было редактироаться, как и Дата Создания документа(StartDate в базе)
        }

        /// <summary>
        /// Дата вступления соглашения в силу
        /// </summary>
        [RValidateProperty]
        // ReSharper disable once InconsistentNaming - here we implement interface. So we must keep that name.
        public DateTime? EffDate
        {
            get { return DateNotaryRegistration; }
            set { DateNotaryRegistration = value; }
        }

        /// <summary>
        /// Дата истечения срока освобождения денежных средств
        /// </summary>
        [RValidateProperty]
        // ReSharper disable once InconsistentNaming - here we implement interface. So we must keep that name.
        public DateTime? ExpDate
        {
            get { return FinishDate; }
            set { FinishDate = value; }
        }

        /// <summary>
        /// Дата аннулирования
        /// </summary>
        [RValidateProperty]
        // ReSharper disable once InconsistentNaming - here we implement interface. So we must keep that name.
        public DateTime? CancelDate
        {
            get { return CancelationDate; }
            set { CancelationDate = value; }
        }

        /// <summary>
        /// Соглашение по которому устанавливаются условия погашения кредита
        /// </summary>
        public decimal CreditAgreementId
        {
            get { return AGID; }
            set
            {
                AGID = value;
                // устанавливаем значения в доп.парамтерах
                SpecialAttributes.SetAgreeParams(CreditAgreement.ID, CreditAgreement.CURC, CreditAgreement.AgreeDeActivateDate);
            }
        }

        /// <summary>
        /// Объект соглашения по которому устанавливаются условия погашения кредита
        /// </summary>
        [RValidateProperty]
        // ReSharper disable once InconsistentNaming - here we implement interface. So we must keep that name.
        public IBaseAgree CreditAgreement
        {
            get { return Agreement; }
            set
            {
                Agreement = value;
                // устанавливаем значения в доп.парамтерах
                if (value != null)
                    SpecialAttributes.SetAgreeParams(CreditAgreement.ID, CreditAgreement.CURC, CreditAgreement.AgreeDeActivateDate);
                else
                    SpecialAttributes.SetAgreeParams(null, null, null);
                RaisePropertyChanged(() => CreditAgreement);
            }
        }

        /// <summary>
        /// ID пользователя создавшего документ 
        /// </summary>
        //  ReSharper disable once InconsistentNaming - here we implement interface. So we must keep that name.
        public decimal? RegUserId
        {
            get { return OIDS; }
            set { OIDS = value; }
        }

        /// <summary>
        /// Пользователь создавший документ
        /// </summary>
        // ReSharper disable once ConvertToAutoProperty
        // ReSharper disable once InconsistentNaming - here we implement interface. So we must keep that name.
        public IUser RegUser
        {
            // A null or negative ID yields no user and skips the lookup.
            get { return ((RegUserId != null)) && (RegUserId >= 0) ? RUser.GetUser((decimal)RegUserId) : null; }
        }

        /// <summary>
        /// ID пользователя подтвердившего документ
        /// </summary>
        // ReSharper disable once InconsistentNaming - here we implement interface. So we must keep that name.
        public decimal? ActUserId
        {
            get { return OIDC; }
            set { OIDC = value; }
        }

        /// <summary>
        /// Пользователь подтвердивший документ
        /// </summary>
        // ReSharper disable once ConvertToAutoProperty
        // ReSharper disable once InconsistentNaming - here we implement interface. So we must keep that name.
        public IUser ActUser
        {
            get { return ((ActUserId != null)) && (ActUserId >= 0) ? RUser.GetUser((decimal)ActUserId) : null; }
        }

        /// <summary>
        /// ID пользователя аннулировавшего документ
        /// </summary>
        // ReSharper disable once InconsistentNaming - here we implement interface. So we must keep that name.
        public decimal? CanUserId
        {
            get { return OIDB; }
            set { OIDB = value; }
        }

        /// <summary>
        /// Пользователь аннулировавший документ
        /// </summary>
        // ReSharper disable once ConvertToAutoProperty
        // ReSharper disable once InconsistentNaming - here we implement interface. So we must keep that name.
        public IUser CanUser
        {
            get { return ((CanUserId != null) && (CanUserId >= 0) ? RUser.GetUser((decimal)CanUserId) : null); }
        }

        /// <summary>
        /// Код причины аннулирования
        /// </summary>
        // ReSharper disable once InconsistentNaming - here we implement interface. So we must keep that name.
        public decimal? CancelationReasonCode
        {
            get { return DOBR; }
            set { DOBR = value; }
        }

        #endregion

        RDebtRestructArrangeParamsTypalVariant _ParamsTypicalVariant;

        //Специальные параметры данного типа договоров
        protected long XmlSxemaId
        {
            get 
            {
#warning Так делать не правильно, ID требуется дабы код был привязан к тем или и иным данным в системе. Значение всегда совпадает, но вдруг иногда по какой-то причине меняется.
                // Fixed schema ID that the special attributes structure is built from.
                return 1198; 
            } //FRONT_END//DWH_DOC_TEMPLATE//DebtRestructArrangement
        }

        private DRAStructObject _specialAttributes;
        public DRAStructObject SpecialAttributes
        {
            get
            {
                if (this._specialAttributes == null)
                {
                    this._specialAttributes = new DRAStructObject(this.XmlSxemaId, ObjectUsingMode.Edited);
                    // The handler is attached before Load, so property changes raised during
                    // loading also reach it.
                    this._specialAttributes.PropertyChanged += this._specialAttributes.SpecialAttributesOnPropertyChanged;
                    this._specialAttributes.Load(this.XMLInfo);
                }
                return this._specialAttributes;
            }
            set
            {
                // A null value throws on the subscription lines below; the remove-then-add keeps a
                // reassigned object from getting two handlers.
                this._specialAttributes = value;
                this._specialAttributes.PropertyChanged -= this._specialAttributes.SpecialAttributesOnPropertyChanged;
                this._specialAttributes.PropertyChanged += this._specialAttributes.SpecialAttributesOnPropertyChanged;
                NotifyPropertyChanged(() => SpecialAttributes);
            }
        }

        private string sSpecialAttributesNodePath = "root";

        private List<IStandardCollectionItem> objCBRFTypeCodes;
        private RStandardCollection objCBRFRestructTypeCodes;

        public string CBRFTypeCodesString
        {
            get { return DocCondition; }
            set { DocCondition = value; }
        }

        public List<IStandardCollectionItem> CBRFTypeCodes
        {
            get
            {
                if (objCBRFTypeCodes == null)
                {
                    objCBRFTypeCodes = new List<IStandardCollectionItem>();
                    if (!string.IsNullOrEmpty(CBRFTypeCodesString))
                    {
                        foreach (var str in CBRFTypeCodesString.Split(new[] { ',' }))
                        {
                            int id;
                            if (int.TryParse(str, out id))
                            {
                                // Codes that fail to parse or are not found in the directory are
                                // dropped silently; the parsed list is cached until the object is
                                // recreated or reloaded.
                                var item = CBRFRestructTypeCodes.FirstOrDefault(p => p.ID == id);
                                if (item != null)
                                    objCBRFTypeCodes.Add(item);
                            }
                        }
                    }
                }
                return objCBRFTypeCodes;
            }
        }

        //справочник Коды видов реструктуризации ссуд
        public RStandardCollection CBRFRestructTypeCodes
        {
            get
            {
                if (objCBRFRestructTypeCodes == null)
                    objCBRFRestructTypeCodes = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.CBRF_Restruct_TypeCodes);

                return objCBRFRestructTypeCodes;
            }
        }

        //Отвеченные типовые варианты для формирования текста договора
        public decimal? ParamsTypicalVariantId
        {
            get { return OriginalFileImage; }
            set
            {
                OriginalFileImage = value;
                // A positive variant ID replaces the special attributes with a copy of the
                // variant's, then reapplies the agreement parameters, or clears them when no
                // CreditAgreement is set.
                if (value > 0)
                {
                    DRAStructObject tempSpecialAttributes = new DRAStructObject(this.XmlSxemaId, ObjectUsingMode.Edited);
                    tempSpecialAttributes.Load(ParamsTypicalVariant.SpecialAttributes.AppendToXML().OuterXml);
                    if (CreditAgreement != null)
                        tempSpecialAttributes.SetAgreeParams(CreditAgreement.ID, CreditAgreement.CURC, CreditAgreement.AgreeDeActivateDate);
                    else
                        tempSpecialAttributes.SetAgreeParams(null, null, null);
                    SpecialAttributes = tempSpecialAttributes;
                }
                NotifyPropertyChanged(() => ParamsTypicalVariantId);
                NotifyPropertyChanged(() => ParamsTypicalVariant);
            }
        }

        //Набор отвеченных типовых вариантов для формирования текста договора
        public RDebtRestructArrangeParamsTypalVariant ParamsTypicalVariant
        {
            get
            {
                // Re-resolved from the shared variant list whenever the stored ID changes; an
                // unknown ID yields null.
                if (ParamsTypicalVariantId > 0 && (_ParamsTypicalVariant == null || _ParamsTypicalVariant.ID != ParamsTypicalVariantId))
                    _ParamsTypicalVariant = RDebtRestructArrangeParamsTypalVariantCollectionPull.AllTypalVariants.FirstOrDefault(
                        b => b.ID == ParamsTypicalVariantId);

                return _ParamsTypicalVariant;
            }
            set
            {
                _ParamsTypicalVariant = value;
                NotifyPropertyChanged(() => ParamsTypicalVariantId);
                // The setter routes through ParamsTypicalVariantId, so assigning a variant also
                // replaces the special attributes.
                ParamsTypicalVariantId = _ParamsTypicalVariant != null ? (decimal?)_ParamsTypicalVariant.ID : null;
            }
        }

        /// <summary>
        /// Список состояний документа
        /// </summary>
        public IStateCollection StateList
        {
            get
            {
                IStateCollection states = this.MetadataObject.ApplicationStates;
                return states;
            }
        }

        /// <summary>
        /// Причины аннулирования/возобновления договора реструктуризации задолженности
        /// </summary>
        private static IStandardCollection _debtRestrArrangCancelReasonCodes;
        public static IStandardCollection DebtRestrArrangCancelReasonCodes
        {
            get
            {
                // Lazily created and shared by all instances; its construction is not
                // synchronized.
                return _debtRestrArrangCancelReasonCodes ?? (_debtRestrArrangCancelReasonCodes = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.DebtRestrArrangCancelReasonCodes, true, "<не задан>", false));
            }
        }

        /// <summary>
        /// Вызывается при создании экземпляра объекта
        /// </summary>
        protected override void Initialize()
        {
            // A type of 0 means unset, so the default document type is applied before base
            // initialization.
            if (TypeID == 0)
                TypeID = 1231;
            base.Initialize();
        }

        public string GetCBRFTypeCodesString()
        {
            StringBuilder sb = new StringBuilder();
            bool bFirst = true;
            foreach (var item in CBRFTypeCodes)
            {
                if (!bFirst) sb.Append(",");
                sb.Append(item.ID.ToString());
                bFirst = false;
            }
            return sb.ToString();
        }

        public override bool NeedToSave
        {
            get
            {
                // This getter has a side effect: it writes the code list back into DocCondition so
                // a save picks up the current codes.
                CBRFTypeCodesString = GetCBRFTypeCodesString();
                return base.NeedToSave || (this.SpecialAttributes != null && this.SpecialAttributes.NeedToSave);
            }
        }

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            //Итогова проверка перед сохранением
            var errors = this.SpecialAttributes.Validate(pConnection);
            if (errors.ContainsOnlyWarnings)
            {
                if (this.SpecialAttributes != null)
                {
                    //Нормировать аттрибут XMLINFO
                    XmlNode xmlNode = this.SpecialAttributes.AppendToXML();
                    this.XMLInfo = xmlNode.OuterXml;
                }

                base.VirtSave(pConnection);
                // The document is added to the provider's history objects only after a successful
                // base save.
                pConnection.HistoryObjects.Add(this);
            }
            else
                throw new RGeneralException(errors);
        }

        protected override void VirtLoad(IDataRecord rec)
        {
            base.VirtLoad(rec);
            // Dropping the cached structure forces it to be rebuilt from the freshly loaded
            // XMLInfo on next access; the code list is likewise reparsed from DocCondition.
            _specialAttributes = null;
            objCBRFTypeCodes = null;
        }

        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            IErrorCollection errors = base.VirtCheckValue(propName, propValue);
            IError err;

            switch (propName)
            {
                case "CreditAgreement":
                    if (CreditAgreement == null || CreditAgreement.ID == 0)
                    {
                        err = new RError("TEXT", "Не задан кредитный договор");
                        errors.Add(err);
                    }
                    break;
                case "Number":
                    if (String.IsNullOrEmpty(Name))
                    {
                        // A missing number is only a warning, while a missing agreement is an
                        // error.
                        var warning = new RWarning("TEXT", "Не задан номер соглашения");
                        errors.Add(warning);
                    }
                    break;

            }
            return errors;
        }
    }
}
