/*
 * Represents one tax accounting detail template attached to an RFinancialAccountingSxema and
 * stored through the insert, update and delete services. The template type drives most behaviour:
 * which stored columns VirtLoad reads into which properties, which values VirtSave sends, and
 * which fields VirtCheckValue requires. The sum fields hold either a name string or an
 * RFinSummOld, which is looked up in the owning scheme's SummCollection on first read. The
 * collection class supplies the next template number from non-deleted entries.
 */
namespace QUARATOR.Business.Financial.TypicalOperationDocument.Centura2CSharp
{
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Linq;
    using QUARATOR.Collection;
    using QUARATOR.Common;
    using QUARATOR.Core;
    using QUARATOR.Core.Metadata.Reflection;
    using QUARATOR.Financial.TaxAccounting;
    using QUARATOR.Business.Financial.Internal.Service;

    internal class RTaxAccountingDetailTemplate : RFinancialAccountingSxemaChildObject
    {
        /// <summary>
        /// m_ID backs TemplateNumber, the template's number within its document.
        /// </summary>
        private int m_ID;
        private string m_IncomeCode;
        /// <summary>
        /// These two fields hold either a sum name string, as set by loading or by the name
        /// setters, or an RFinSummOld object; the properties convert between the two forms.
        /// </summary>
        private object m_BaseIncomeSumma;
        private object m_PaidTaxSumma;
        private RIncomeDateSearchMethod m_IncomeDateSearchMethod;
        private string m_Comment;
        private TemplateTypes _templateType;

        private RClientSearchMethod m_ClientSearchMethod;
        private string _referenceCode;
        private string _clientIdTemplate;

        #region from financial bo
        public RTaxAccountingDetailTemplate(RFinancialAccountingSxema baseDocument)
            : base(baseDocument)
        {
            base._IsLoad = true;
        }

        public RTaxAccountingDetailTemplate(RFinancialAccountingSxema baseDocument, long templatetype)
            : base(baseDocument)
        {
            base._IsLoad = true;
            _templateType = (TemplateTypes)(int)templatetype;
        }
        #endregion

        #region properties

        [RSavedProperty("T68UNUM")]
        public int TemplateNumber
        {
            get
            {
                return m_ID;
            }
            set
            {
                m_ID = value;
                RaisePropertyChanged(() => this.TemplateNumber);
            }
        }

        [RValidateProperty]
        [RSavedProperty("T68P003")]
        public string IncomeCode
        {
            get
            {
                return m_IncomeCode;
            }
            set
            {
                m_IncomeCode = value;
                RaisePropertyChanged(() => this.IncomeCode);
            }
        }

        public RTaxProfitCode ProfitCode
        {
            get
            {
                // Looks the stored code up by Name in the profit code list. An empty code returns
                // null without searching, and a code that is not in the list also gives null
                // through FirstOrDefault.
                return string.IsNullOrEmpty(IncomeCode)
                    ? null 
                    : TaxReference.TaxProfitCodes.FirstOrDefault(code => code.Name == IncomeCode);
            }
            set
            {
                // ProfitCode and DeductionCode share IncomeCode, so setting either one replaces
                // the value the other reads. Setting null clears the code to an empty string.
                IncomeCode = value == null ? string.Empty : value.Name;
                RaisePropertyChanged(() => this.ProfitCode);
            }
        }

        public RTaxDeductionCode DeductionCode
        {
            get
            {
                return string.IsNullOrEmpty(IncomeCode)
                    ? null
                    : TaxReference.TaxDeductionCodes.FirstOrDefault(code => code.Name == IncomeCode);
            }
            set
            {
                IncomeCode = value == null ? string.Empty : value.Name;
                RaisePropertyChanged(() => this.DeductionCode);
            }
        }

        [RSavedProperty("T68OBTP")]
        public TemplateTypes TemplateType
        {
            get { return _templateType; }
            set
            {
                _templateType = value;
                RaisePropertyChanged(() => this.TemplateType);
            }
        }

        [RSavedProperty("T68CRIT")]
        public RClientSearchMethod ClientSearchMethod
        {
            get
            {
                return m_ClientSearchMethod;
            }
            set
            {
                m_ClientSearchMethod = value;
                RaisePropertyChanged(() => this.ClientSearchMethod);
            }
        }

        [RSavedProperty("T68REFC")]
        [RValidateProperty]
        public string ReferenceCode
        {
            get { return _referenceCode; }
            set
            {
                _referenceCode = value;
                RaisePropertyChanged(() => this.ReferenceCode);
            }
        }

        [RValidateProperty]
        public RFinSummOld BaseIncomeSumma
        {
            get
            {
                // Resolves a stored name on first read: a non-empty string in the field is
                // replaced by the result of the SummCollection lookup, so later reads skip the
                // search. An empty or null string is left as it is, and the getter returns null.
                if (!(this.m_BaseIncomeSumma is RFinSummOld))
                {
                    var strValue = this.m_BaseIncomeSumma as string;
                    if (!string.IsNullOrEmpty(strValue))
                    {
                        var newValue = FinancialAccountingSxema.SummCollection.FindByName(strValue);
                        this.m_BaseIncomeSumma = newValue;
                    }
                }

                return this.m_BaseIncomeSumma as RFinSummOld;
            }
            set
            {
                // Stores the object itself, so BaseIncomeSummaName is notified too, because its
                // text now comes from the object's Name.
                this.m_BaseIncomeSumma = value;
                this.NotifyPropertyChanged(() => this.BaseIncomeSumma);
                this.NotifyPropertyChanged(() => this.BaseIncomeSummaName);
            }
        }

        [RValidateProperty]
        [RSavedProperty("T68SATR")]
        public string BaseIncomeSummaName
        {
            get
            {
                var osumm = this.m_BaseIncomeSumma as RFinSummOld;
                var nm = this.m_BaseIncomeSumma as string;
                // Returns the resolved object's Name when there is one, otherwise the raw stored
                // string, and null when the field holds neither.
                return osumm == null ? nm : osumm.Name;
            }
            set
            {
                // Stores the plain string and drops any resolved object; BaseIncomeSumma resolves
                // it again on its next read.
                this.m_BaseIncomeSumma = value;
                this.NotifyPropertyChanged(() => this.BaseIncomeSummaName);
            }
        }

        [RSavedProperty("T68CIDT")]
        public string ClientIdTemplate
        {
            get { return _clientIdTemplate; }
            set { _clientIdTemplate = value; NotifyPropertyChanged(() => this.ClientIdTemplate); }
        }

        [RValidateProperty]
        public RFinSummOld PaidTaxSumma
        {
            get
            {
                // Uses the same lazy name resolution as BaseIncomeSumma, for the paid tax sum.
                if (!(this.m_PaidTaxSumma is RFinSummOld))
                {
                    var strValue = this.m_PaidTaxSumma as string;
                    if (!string.IsNullOrEmpty(strValue))
                    {
                        var newValue = FinancialAccountingSxema.SummCollection.FindByName(strValue);
                        this.m_PaidTaxSumma = newValue;
                    }
                }

                return this.m_PaidTaxSumma as RFinSummOld;
            }
            set
            {
                this.m_PaidTaxSumma = value;
                this.NotifyPropertyChanged(() => this.PaidTaxSumma);
                this.NotifyPropertyChanged(() => this.PaidTaxSummaName);
            }
        }

        [RValidateProperty]
        [RSavedProperty("T68SCM2")]
        public string PaidTaxSummaName
        {
            get
            {
                var osumm = this.m_PaidTaxSumma as RFinSummOld;
                var nm = this.m_PaidTaxSumma as string;
                return osumm == null ? nm : osumm.Name;
            }
            set
            {
                this.m_PaidTaxSumma = value;
                this.NotifyPropertyChanged(() => this.PaidTaxSummaName);
            }
        }

        [RSavedProperty("T68SCM3")]
        public RIncomeDateSearchMethod IncomeDateSearchMethod
        {
            get
            {
                return this.m_IncomeDateSearchMethod;
            }
            set
            {
                this.m_IncomeDateSearchMethod = value;
                this.NotifyPropertyChanged(() => this.IncomeDateSearchMethod);
            }
        }

        [RSavedProperty("T68CONT")]
        public string Comment
        {
            get
            {
                return this.m_Comment;
            }
            set
            {
                this.m_Comment = value;
                this.NotifyPropertyChanged(() => this.Comment);
            }
        }

        #endregion

        protected override void VirtDelete(IRSaveProvider provider)
        {
            var service = new RTaxAccountingDetailTemplateDeleteService();
            // The row is identified by the owning scheme's BalanceBaseID as the document ID,
            // together with the template number and type.
            service.TypicalDocumentID = Convert.ToInt64(this.FinancialAccountingSxema.BalanceBaseID);
            service.TemplateNumber = this.TemplateNumber;
            service.TypeID = (int)this.TemplateType;
            service.Execute(provider);
        }

        protected override void VirtSave(IRSaveProvider provider)
        {
            // Nothing is sent for a template that is already stored and unchanged. New or
            // XML-loaded templates are inserted. Otherwise the update service is used; it is a
            // subclass of the insert service, so the same variable and assignments serve both.
            if (this.New
                || this.Changed
                || this.IsLoadedFromXml)
            {
                RTaxAccountingDetailTemplateInsertService service;
                if (this.New
                    || this.IsLoadedFromXml)
                {
                    service = new RTaxAccountingDetailTemplateInsertService();
                }
                else
                {
                    service = new RTaxAccountingDetailTemplateUpdateService();
                }

                service.TypicalDocumentID = Convert.ToInt64(this.FinancialAccountingSxema.BalanceBaseID);

                service.TemplateNumber = this.TemplateNumber;
                service.TypeID = (int)this.TemplateType;
                // This parameter is shared between types. Deduction templates send ReferenceCode,
                // and other types send the client search method's numeric value as text, so enum
                // value 2 becomes "2". VirtLoad reads it back the same way.
                service.ClientSearchMethod = this.TemplateType == TemplateTypes.Deduction ? this.ReferenceCode : Convert.ToString((int)ClientSearchMethod);
                service.IncomeCode = this.IncomeCode;
                // Payment templates send ClientIdTemplate in the base income sum parameter, and
                // other types send the sum name.
                service.BaseIncomeSummaName = this.TemplateType == TemplateTypes.Payment ? this.ClientIdTemplate : this.BaseIncomeSummaName;
                service.PaidTaxSummaName = this.PaidTaxSummaName;
                service.IncomeDateSearchMethod = Convert.ToString((int)IncomeDateSearchMethod);
                service.Comment = this.Comment;

                service.Execute(provider);
            }
        }

        protected override void VirtLoad(IDataRecord row)
        {
            // TemplateType is read first because the following lines branch on it to decide how
            // T68CRIT and T68SATR are read.
            this.TemplateType = (TemplateTypes)Convert.ToInt32(row["T68OBTP"]);
            this.TemplateNumber = Convert.ToInt32(row["T68UNUM"]);
            // For Deduction the column holds a reference code, so ClientSearchMethod is set to 0
            // instead of being parsed. For example, T68CRIT "ABC" on a Deduction row gives
            // ReferenceCode "ABC" and ClientSearchMethod 0.
            this.ClientSearchMethod = (RClientSearchMethod)(this.TemplateType == TemplateTypes.Deduction ? 0 : Convert.ToInt32(row["T68CRIT"]));
            this.ReferenceCode = this.TemplateType == TemplateTypes.Deduction ? Convert.ToString(row["T68CRIT"]) : string.Empty;
            this.IncomeCode = Convert.ToString(row["T68P003"]);
            // T68SATR goes to ClientIdTemplate for Payment rows and to BaseIncomeSummaName for
            // other rows; the property that is not used is set to empty.
            this.BaseIncomeSummaName = this.TemplateType == TemplateTypes.Payment ? string.Empty : Convert.ToString(row["T68SATR"]);
            this.ClientIdTemplate = this.TemplateType == TemplateTypes.Payment ? Convert.ToString(row["T68SATR"]) : string.Empty;
            this.PaidTaxSummaName = Convert.ToString(row["T68SCM2"]);
            this.IncomeDateSearchMethod = (RIncomeDateSearchMethod)Convert.ToInt32(row["T68SCM3"]);
            this.Comment = Convert.ToString(row["T68CONT"]);
            // Runs after every assignment, so SavedPropColl.SetDinProp receives the object with
            // all loaded values in place.
            if (IsEditMode)
                this.SavedPropColl.SetDinProp(this);
        }

        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            // Starts from the base errors and adds required-field checks that depend on the type;
            // whitespace-only values count as missing. IncomeCode and BaseIncomeSummaName are
            // required unless the type is Payment, ReferenceCode only for Deduction, and
            // PaidTaxSummaName only for Payment. Each message includes TemplateNumber.
            var errors = base.VirtCheckValue(propName, propValue);

            if (String.Compare(propName, GetPropertyName(() => this.IncomeCode), StringComparison.OrdinalIgnoreCase) == 0 && TemplateType != TemplateTypes.Payment)
            {
                if (propValue == null || String.IsNullOrWhiteSpace(propValue.ToString()))
                {
                    errors.Add(new RError("TEXT", string.Format("Налоговый учет\nКод шаблона {0}: Не задан код дохода или вычета", TemplateNumber)));
                }
            }

            // IncomeCode's name above is matched with case ignored. This check and the two after
            // it compare with the invariant culture, which takes case into account.
            if (String.Compare(propName, GetPropertyName(() => this.BaseIncomeSummaName), StringComparison.InvariantCulture) == 0 && TemplateType != TemplateTypes.Payment)
            {
                if (propValue == null || String.IsNullOrWhiteSpace(propValue.ToString()))
                {
                    errors.Add(new RError("TEXT", string.Format("Налоговый учет\nКод шаблона {0}: Не задана сумма дохода или вычета", TemplateNumber)));
                }
            }

            if (String.Compare(propName, GetPropertyName(() => this.ReferenceCode), StringComparison.InvariantCulture) == 0 && TemplateType == TemplateTypes.Deduction)
            {
                if (propValue == null || String.IsNullOrWhiteSpace(propValue.ToString()))
                {
                    errors.Add(new RError("TEXT", string.Format("Налоговый учет\nКод шаблона {0}: Не задан код дохода для которого регистрируется вычет", TemplateNumber)));
                }
            }

            if (String.Compare(propName, GetPropertyName(() => this.PaidTaxSummaName), StringComparison.InvariantCulture) == 0 && TemplateType == TemplateTypes.Payment)
            {
                if (propValue == null || String.IsNullOrWhiteSpace(propValue.ToString()))
                {
                    errors.Add(new RError("TEXT", string.Format("Налоговый учет\nКод шаблона {0}: Не задана сумма уплаты", TemplateNumber)));
                }
            }
            
            return errors;
        }

        public override bool SimpleEquals(object obj)
        {
            var result = false;
            // Only an object of exactly the same runtime type is compared; null or any other type
            // gives false. Comments are compared with null treated as empty, so null and "" match.
            // A match gives true, and otherwise the result falls back to base.Equals.
            if (obj != null && GetType() == obj.GetType())
            {
                var masterSummaInfo = obj as RTaxAccountingDetailTemplate;
                if ((Comment ?? String.Empty) == (masterSummaInfo.Comment ?? String.Empty))
                {
                    result = true;
                }
                else
                {
                    result = base.Equals(obj);
                }
            }

            return result;
        }

    }

    internal class RTaxAccountingDetailTemplateCollection : RBaseObjectCollection<RTaxAccountingDetailTemplate>
    {
        #region Ovverides
        protected override System.ComponentModel.ICollectionView VirtCreateView()
        {
            return new RBaseObjectNonDeletedCollectionView(this);
        }
        #endregion

        /// <summary>
        /// Returns one more than the largest TemplateNumber among non-deleted entries, and 1 for an
        /// empty collection or one whose entries are all deleted. For example, live numbers 1 and 3
        /// with a deleted 5 give 4.
        /// </summary>
        internal int GetNextTemplateNumber()
        {
            int maxTemplateNumber = 0;
            for (int i = 0; i < this.Count; i++)
            {
                // Поскольку в коллекции могут быть записи шаблонов с одинаковым номером
                // (на случай если с большим номером будут удалены записи с меньшим номером,
                // чтобы при добавлении нового шаблона не было дубликатов), то используем
                // самый большой в еще не удаленных записях.
                if (!this[i].Deleted)
                    maxTemplateNumber = Math.Max(maxTemplateNumber, this[i].TemplateNumber);
            }
            return maxTemplateNumber + 1;
        }
    }
}
