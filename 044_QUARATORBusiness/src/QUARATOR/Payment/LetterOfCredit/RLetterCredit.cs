using System;
using System.Data;
using System.Xml;
using QUARATOR.Business.Money;
using QUARATOR.Business.TypeManager;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;

namespace QUARATOR.Payment.LetterOfCredit
{
    /// <summary>
    /// Аккредитив. The named members over the stored fields of RBaseLetterCredit. The required
    /// documents and the partial payment groups are kept in the XML of XINF, read through the
    /// structure that the type's "XmlShemaID" attribute names.
    /// </summary>
    public partial class RLetterCredit : RBaseLetterCredit
    {
        private RStructureBaseObject _structure;
        private LCDocList _docList;
        private RPartialPaymentConditionGroupCollection _partialPaymentGroups;
        private RSum _summ;

        public RLetterCredit()
            : base()
        {
        }

        /// <summary>
        /// Новый аккредитив заданного типа (ETypeLeterCredit).
        /// </summary>
        public RLetterCredit(long typeID)
            : base()
        {
            New = true;
            TypeID = typeID;
        }

        /// <summary>
        /// Тип аккредитива.
        /// </summary>
        public ETypeLeterCredit TypeLC
        {
            get { return (ETypeLeterCredit)TypeID; }
        }

        /// <summary>
        /// Дата регистрации.
        /// </summary>
        public DateTime? DateReg
        {
            get { return DNRG; }
            set { DNRG = value; }
        }

        /// <summary>
        /// Срок действия.
        /// </summary>
        public DateTime? TermDate
        {
            get { return DEND; }
            set { DEND = value; }
        }

        /// <summary>
        /// Категория качества.
        /// </summary>
        public decimal? QualityCategory
        {
            get { return QUCA; }
            set { QUCA = value; }
        }

        /// <summary>
        /// Ставка резервирования.
        /// </summary>
        public decimal? ReservationRate
        {
            get { return RERA; }
            set { RERA = value; }
        }

        /// <summary>
        /// Количество представленных документов.
        /// </summary>
        public decimal? DocCount
        {
            get { return DOCT; }
            set { DOCT = value; }
        }

        /// <summary>
        /// Сумма аккредитива: SUMM in minimal units of the currency CURC, the resident currency for
        /// a letter without one. Both are written back on save.
        /// </summary>
        public RSum Summ
        {
            get
            {
                if (_summ == null)
                {
                    _summ = new RSum(CURC.HasValue ? RBusinessObjectFactory.Current.GetObject<ICurrency>(CURC.Value) : RCurrency.ResidentCurrency);
                    if (SUMM.HasValue)
                        _summ.AmountInMinimalUnit = SUMM;
                }
                return _summ;
            }
        }

        /// <summary>
        /// Структура дополнительных атрибутов (XINF). Null when the type names no structure.
        /// </summary>
        public RStructureBaseObject Structure
        {
            get
            {
                if (_structure == null)
                {
                    IAttribute schema = MetadataObject.Attributes.FindByAnyName("XmlShemaID");
                    decimal? structID = schema == null ? null : (decimal?)schema.GetDefaultValue(this);
                    if (structID.HasValue)
                    {
                        _structure = new RStructureBaseObject((long)structID.Value, ObjectUsingMode.Edited);
                        if (!string.IsNullOrEmpty(XINF))
                        {
                            XmlDocument xml = new XmlDocument();
                            xml.LoadXml(XINF);
                            _structure.LoadFromXML(xml.DocumentElement);
                        }
                        else
                        {
                            _structure.New = true;
                        }
                    }
                }
                return _structure;
            }
        }

        /// <summary>
        /// Требуемые документы.
        /// </summary>
        public LCDocList DocList
        {
            get
            {
                if (_docList == null)
                {
                    _docList = new LCDocList(Structure);
                }
                return _docList;
            }
        }

        /// <summary>
        /// Группы условий частичной оплаты.
        /// </summary>
        public RPartialPaymentConditionGroupCollection PartialPaymentGroups
        {
            get
            {
                if (_partialPaymentGroups == null)
                {
                    _partialPaymentGroups = new RPartialPaymentConditionGroupCollection(Structure);
                }
                return _partialPaymentGroups;
            }
        }

        public override bool NeedToSave
        {
            get { return base.NeedToSave || (_structure != null && _structure.NeedToSave) || (_summ != null && _summ.AmountInMinimalUnit != SUMM); }
        }

        protected override void VirtLoad(IDataRecord rec)
        {
            base.VirtLoad(rec);
            // The documents, groups and sum are read again from the loaded fields.
            _structure = null;
            _docList = null;
            _partialPaymentGroups = null;
            _summ = null;
            _bankRemuneration = null;
            _payerIndividual = _recipIndividual = null;
            _payerLegal = _recipLegal = null;
            _payerAgree = _recipAgree = null;
            _payerAccount = _recipAccount = null;
        }

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            if (_structure != null)
            {
                XINF = _structure.AppendToXML(null).OwnerDocument.InnerXml;
            }
            if (_bankRemuneration != null)
            {
                BNRM = _bankRemuneration.AmountInMinimalUnit;
            }
            if (_summ != null)
            {
                SUMM = _summ.AmountInMinimalUnit;
                CURC = _summ.Currency.ID;
            }
            base.VirtSave(pConnection);
        }
    }
}
