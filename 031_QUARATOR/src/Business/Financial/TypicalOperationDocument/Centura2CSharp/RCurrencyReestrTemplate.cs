/*
 * Represents one currency-register template row of a typical operation and maps it to database
 * columns through RSavedProperty. Each sum and the client account sit in an Object field that
 * starts as a name string set by VirtLoad. On the first read of the typed property, that string is
 * replaced by the matching object from the parent FinancialAccountingSxema, and the name
 * properties can read either form. VirtSave writes through the Insert service, calling VirtDelete
 * first when the object has changed. VirtDelete uses the template number the row was loaded with.
 */
using System;
using System.Data;
using QUARATOR.Business.Financial.Internal.Service;
using QUARATOR.Business.Financial.Internal.BusinessObject.SimpleDefinition;
using QUARATOR.Business.Financial.TypicalOperationDocument;
using QUARATOR.Common;
using QUARATOR.Collection;

namespace QUARATOR.Business.Financial.TypicalOperationDocument.Centura2CSharp
{
    /// <summary>
    /// РБО по которму формируется шаблон 
    /// </summary>
    internal class RCurrencyReestrTemplate : RFinancialAccountingSxemaChildObject
    {
        /// <summary>
        /// конструктор 
        /// </summary>
        /// <param name="baseDocument">типовая операция</param>
        public RCurrencyReestrTemplate(RFinancialAccountingSxema baseDocument)
            : base(baseDocument)
        {
            _IsLoad = true;
        }

        private RCurrencyReestrTemplateType m_CurrencyReestrTemplateType;

        /// <summary>
        /// Код шаблона
        /// </summary>
        [RSavedProperty("T68UNUM")]
        public RCurrencyReestrTemplateType  CurrencyReestrTemplateType
        {
            get
            {
                return m_CurrencyReestrTemplateType;
            }
            set
            {
                m_CurrencyReestrTemplateType = value;
                RaisePropertyChanged(() => CurrencyReestrTemplateType);
            }
        }

        /// <summary>
        /// Код первоначального шаблона
        /// </summary>
        protected RCurrencyReestrTemplateType OldCurrencyReestrTemplateType
        {
            get
            {
                // Starts from the current value, which is also the answer for a new object because
                // nothing was loaded.
                var retVal = CurrencyReestrTemplateType;
                if (!New)
                {
                    // For a loaded object, the value recorded at load time under the property name
                    // takes precedence, so a type changed from 3 to 5 still yields 3 here.
                    var oldValue = SavedPropColl.GetLoadValue(this, "CurrencyReestrTemplateType");

                    // When no load value was recorded, the current value is kept.
                    if (oldValue != null)
                        retVal = (RCurrencyReestrTemplateType)Convert.ToInt32(oldValue);
                }
                return retVal;
            }
        }

        /// <summary>
        /// Holds either the sum name as a string, set by OutcomeSummaName or VirtLoad, or the
        /// resolved RFinSummOld; anything else reads back as null and an empty name.
        /// </summary>
        private Object m_OutcomeSumma;

        /// <summary>
        /// Сумма расхода в валюте сделки
        /// </summary>
        public RFinSummOld OutcomeSumma
        {
            get 
            {
                // The lookup runs only while the field is not yet an RFinSummOld and holds a
                // non-empty string; a null or empty name leaves the field unchanged, and the
                // getter returns null.
                if (!(m_OutcomeSumma is RFinSummOld))
                {
                    if (!String.IsNullOrEmpty(m_OutcomeSumma as string))
                    {
                        // The lookup result overwrites the stored name, so later reads return it
                        // without searching the parent's SummCollection again.
                        var sum = FinancialAccountingSxema.SummCollection.FindByName(m_OutcomeSumma as string);
                        m_OutcomeSumma = sum;
                    }
                }
                return m_OutcomeSumma as RFinSummOld; 
            }
            set 
            {
                m_OutcomeSumma = value;
                // Both notifications are raised because assigning the object also changes the name
                // derived from it.
                NotifyPropertyChanged(() => OutcomeSumma);
                NotifyPropertyChanged(() => OutcomeSummaName);
            }
        }

        /// <summary>
        /// Название расхода в валюте сделки
        /// </summary>
        [RSavedProperty("T68SACD")]
        public string OutcomeSummaName
        {
            // Prefers the resolved sum's Name, then the raw string, then an empty string, so this
            // getter never returns null.
            get { return (m_OutcomeSumma as RFinSummOld)?.Name ?? (m_OutcomeSumma as string) ?? String.Empty; }
            set
            {
                // Stores the plain string; listeners of OutcomeSumma are not notified, and the
                // typed property resolves this name on its next read.
                m_OutcomeSumma = value;
                NotifyPropertyChanged(() => OutcomeSummaName);
            }
        }

        private Object m_IncomeSumma;

        /// <summary>
        /// Сумма дохода в валюте сделки
        /// </summary>
        public RFinSummOld IncomeSumma
        {
            get 
            {
                // Same lazy lookup in SummCollection as OutcomeSumma.
                if (!(m_IncomeSumma is RFinSummOld))
                {
                    if (!String.IsNullOrEmpty(m_IncomeSumma as string))
                    {
                        var sum = FinancialAccountingSxema.SummCollection.FindByName(m_IncomeSumma as string);
                        m_IncomeSumma = sum;
                    }
                }
                return m_IncomeSumma as RFinSummOld; 
            }
            set 
            {
                m_IncomeSumma = value;
                NotifyPropertyChanged(() => IncomeSumma);
                NotifyPropertyChanged(() => IncomeSummaName);
            }
        }

        /// <summary>
        /// Название дохода в валюте сделки
        /// </summary>
        [RSavedProperty("T68SATR")]
        public string IncomeSummaName
        {
            get 
            {
                return (m_IncomeSumma as RFinSummOld)?.Name ?? (m_IncomeSumma as string) ?? String.Empty; 
            }
            set
            {
                m_IncomeSumma = value;
                NotifyPropertyChanged(() => IncomeSummaName);
            }
        }

        private Object m_TaxSumma;

        /// <summary>
        /// Сумма налога на вознаграждение по валюте сделки
        /// </summary>
        public RFinSummOld TransactionTaxSumma
        {
            get 
            {
                // Same lazy lookup as OutcomeSumma; the string is cast once into a local.
                if (!(m_TaxSumma is RFinSummOld))
                {
                    string val = m_TaxSumma as string;

                    if (!String.IsNullOrEmpty(val))
                    {
                        var sum = FinancialAccountingSxema.SummCollection.FindByName(val);
                        m_TaxSumma = sum;
                    }
                }
                return m_TaxSumma as RFinSummOld; 
            }
            set 
            {
                m_TaxSumma = value;
                NotifyPropertyChanged(() => TransactionTaxSumma);
                NotifyPropertyChanged(() => TransactionTaxSummaName);
            }
        }

        /// <summary>
        /// Название суммы налога на вознаграждение по валюте сделки
        /// </summary>
        [RSavedProperty("T68SCM1")]
        public string TransactionTaxSummaName
        {
            get 
            {
                var sum = m_TaxSumma as RFinSummOld;
                return sum?.Name ?? (m_TaxSumma as string) ?? String.Empty; 
            }
            set
            {
                m_TaxSumma = value;
                NotifyPropertyChanged(() => TransactionTaxSummaName);
            }
        }

        private Object m_ConvertationTaxSumma;

        /// <summary>
        /// Налоговая сумма по сделке
        /// </summary>
        public RFinSummOld ConvertationTaxSumma
        {
            get 
            {
                // Same lazy lookup in SummCollection as the other sums.
                if (!(m_ConvertationTaxSumma is RFinSummOld))
                {
                    string val = m_ConvertationTaxSumma as string;

                    if (!String.IsNullOrEmpty(val))
                    {
                        var sum = FinancialAccountingSxema.SummCollection.FindByName(val);

                        m_ConvertationTaxSumma = sum;
                    }
                }
                return m_ConvertationTaxSumma as RFinSummOld; 
            }
            set 
            {
                m_ConvertationTaxSumma = value;
                NotifyPropertyChanged(() => ConvertationTaxSumma);
                NotifyPropertyChanged(() => ConvertationTaxSummaName);
            }
        }

        /// <summary>
        /// Название налоговой суммы по сделке
        /// </summary>
        [RSavedProperty("T68SCM2")]
        public string ConvertationTaxSummaName
        {
            get 
            {
                return (m_ConvertationTaxSumma as RFinSummOld)?.Name ?? (m_ConvertationTaxSumma as string) ?? String.Empty; 
            }
            set
            {
                m_ConvertationTaxSumma = value;
                NotifyPropertyChanged(() => ConvertationTaxSummaName);
            }
        }

        /// <summary>
        /// Название счета клиента
        /// </summary>
        [RSavedProperty("T68SCM3")]
        public string ClientAccountName
        {
            // Unlike the sum names, this has no empty-string fallback, so it returns null when
            // nothing is stored, and VirtSave passes that null on.
            get { return (m_ClientAccount as RAccountDefinition)?.Name ?? (m_ClientAccount as string); }
            // Only VirtLoad in this class assigns the raw name; other code sets the account
            // through ClientAccount.
            private set
            {
                m_ClientAccount = value;
            }
        }

        private Object m_ClientAccount;

        /// <summary>
        /// Счет клиента для вывода средств
        /// </summary>
        public RAccountDefinition ClientAccount
        {
            get
            {
                if (!(m_ClientAccount is RAccountDefinition))
                {
                    if (!String.IsNullOrEmpty(m_ClientAccount as string))
                    {
                        // Accounts are looked up in the parent's AccountDefinitionCollection, not
                        // in the sum collection.
                        var acc = FinancialAccountingSxema.AccountDefinitionCollection.FindByName(m_ClientAccount as string);
                        m_ClientAccount = acc;
                    }
                }
                return m_ClientAccount as RAccountDefinition; 
            }
            set 
            {
                m_ClientAccount = value;
                NotifyPropertyChanged(() => ClientAccount);
                NotifyPropertyChanged(() => ClientAccountName);
            }
        }

        private String m_OperationCodeEvaluationExpression;

        /// <summary>
        /// Код виды операции, формула получения
        /// </summary>
        [RSavedProperty("T68CRIT")]
        public String OperationCodeEvaluationExpression
        {
            get
            {
                return m_OperationCodeEvaluationExpression;
            }
            set
            {
                m_OperationCodeEvaluationExpression = value;
                RaisePropertyChanged(() => OperationCodeEvaluationExpression);
            }
        }

        /// <summary>
        /// Загрузка объекта
        /// </summary>
        /// <param name="row">Записи</param>
        protected override void VirtLoad(IDataRecord row)
        {
            // Columns are read under the names the RSavedProperty attributes declare, and
            // Convert.ToString turns a database NULL into an empty string. Only names are stored
            // here; resolving them to objects waits until the typed properties are first read.
            CurrencyReestrTemplateType = (RCurrencyReestrTemplateType)Convert.ToInt32(row["T68UNUM"]);
            OutcomeSummaName = Convert.ToString(row["T68SACD"]);
            IncomeSummaName = Convert.ToString(row["T68SATR"]);
            TransactionTaxSummaName = Convert.ToString(row["T68SCM1"]);
            ConvertationTaxSummaName = Convert.ToString(row["T68SCM2"]);
            ClientAccountName = Convert.ToString(row["T68SCM3"]);
            OperationCodeEvaluationExpression = Convert.ToString(row["T68CRIT"]);

            // Runs after every field has been assigned, so SetDinProp receives the object in its
            // fully loaded state.
            if (IsEditMode)
                SavedPropColl.SetDinProp(this);
        }

        /// <summary>
        /// Удаление объекта
        /// </summary>
        protected override void VirtDelete(IRSaveProvider provider)
        {
            // Takes the template number from OldCurrencyReestrTemplateType, so after the type has
            // been changed, the row stored under the loaded number is the one deleted.
            RCurrencyReestrTemplateDeleteService service = new RCurrencyReestrTemplateDeleteService
            {
                TypicalDocumentID = FinancialAccountingSxema.BalanceBaseID,
                TemplateNumber = (int)OldCurrencyReestrTemplateType,
            };

            service.Execute(provider);
        }

        /// <summary>
        /// Сохранение объекта
        /// </summary>
        protected override void VirtSave(IRSaveProvider provider)
        {
            // An unchanged loaded object writes nothing, while an object loaded from XML is
            // inserted even when it is neither new nor changed.
            if (New || Changed || IsLoadedFromXml)
            {
                // A change is saved as delete then insert: if the row was loaded as 3 and changed
                // to 5, the row under 3 is removed and a row under 5 is inserted. The Update
                // service is not used here.
                if (Changed)
                    VirtDelete(provider);

                RCurrencyReestrTemplateInsertService service = null;
                service = new RCurrencyReestrTemplateInsertService();

                // The parent's BalanceBaseID serves as the typical operation ID for both insert
                // and delete.
                service.TypicalDocumentID = FinancialAccountingSxema.BalanceBaseID;
                service.TemplateNumber = (int)CurrencyReestrTemplateType;
                // Values come from the name properties, so unresolved strings and resolved objects
                // are saved the same way.
                service.IncomeSummaName = IncomeSummaName;
                service.OutcomeSummaName = OutcomeSummaName;
                service.TransactionTaxSummaName = TransactionTaxSummaName;
                service.ConvertationTaxSummaName = ConvertationTaxSummaName;
                service.ClientAccountName = ClientAccountName;
                service.OperationCodeEvaluationExpression = OperationCodeEvaluationExpression;

                service.Execute(provider);
            }
        }

        /// <summary>
        /// Критерий равенства
        /// </summary>
        public override bool SimpleEquals(object obj)
        {
            bool retVal = false;

            // Null, or an object of a different runtime type, is never equal; a matching type also
            // guarantees that the cast below is not null.
            if (obj != null && GetType() == obj.GetType())
            {
                var document = obj as RCurrencyReestrTemplate;

                // Matching template types make two objects equal regardless of their sums, account
                // or expression; otherwise base.Equals decides.
                if (CurrencyReestrTemplateType == document.CurrencyReestrTemplateType)
                    retVal = true;
                else
                    retVal = base.Equals(obj);
            }
            return retVal;
        }
    }
}
