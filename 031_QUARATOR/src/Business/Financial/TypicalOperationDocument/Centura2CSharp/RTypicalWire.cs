/*
 * Holds one row of a typical operation's posting scheme: debit and credit accounts and sums, the
 * sign condition, the date, assignment and economic-content rules, flags, the selection condition
 * and the correspondence symbols. VirtLoad fills it from a data record whose columns are named in
 * the RSavedProperty attributes. Several settings arrive packed in colon-separated or digit
 * strings; private string properties unpack them, and VirtSave packs them back before handing them
 * to an insert or update service. Account and sum references stay as bare names after loading and
 * are resolved against the owning scheme's collections only when read. Templates and the
 * transaction document are resolved lazily under SyncObject.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Threading;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeScript;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Financial.OperationDocuments;
using QUARATOR.TypeManager;
using QUARATOR.TypeManager.Common;

namespace QUARATOR.Business.Financial.TypicalOperationDocument.Centura2CSharp
{
    /// <summary>
    /// Объект типа "типовая проводка".
    /// </summary>
    internal class RTypicalWire : RFinancialAccountingSxemaChildObject, ITypicalWire
    {
        #region Поля

        /// <summary>
        /// Идентификатор объекта.
        /// </summary>
        private long m_ID;

        /// <summary>
        /// Числовой код проводки (колонка 1).
        /// </summary>
        private int m_DocumentNumber;

        /// <summary>
        /// Проведенный документ.
        /// </summary>
        private long m_AccountngDocumentID;

        /// <summary>
        /// Проведенный документ.
        /// </summary>
        private RTypicalAccountingTransactionDocument m_AccountingTransactionDocument;

        /// <summary>
        /// Дебетуемый рабочий счет.
        /// </summary>
        private object m_DebitAccount;

        /// <summary>
        /// Искомая переменная бухсумм для дебитового оборота.
        /// </summary>
        private object m_DebitSumm;

        /// <summary>
        /// Кредитуемый рабочий счет.
        /// </summary>
        private object m_CreditAccount;

        /// <summary>
        /// Искомая переменная бухсумм для кредитового оборота.
        /// </summary>
        private object m_CreditSumm;

        /// <summary>
        /// Признак подходящего знака суммовых показателей.
        /// </summary>
        private AppropriateSummSignCondition m_AppropriateSummSignCondition;

        /// <summary>
        /// Источник вычисления даты проведения.
        /// </summary>
        private OperDateEvaluationMethod m_OperDateEvaluationMethod;

        /// <summary>
        /// Величина сдвига даты для вычисления даты проведения.
        /// </summary>
        private int m_OperDateDelta;

        /// <summary>
        /// Доп. реквизит для вычисления даты проведения.
        /// </summary>
        private string m_OperDateOperationDocumentField;

        /// <summary>
        /// Источник вычисления назначения платежа.
        /// </summary>
        private AssignmentEvaluationMethod m_AssignmentEvaluationMethod;

        /// <summary>
        /// Ссылка на шаблон платежа.
        /// </summary>
        private long m_AssignmentID;

        /// <summary>
        /// Шаблон платежа.
        /// </summary>
        private IAssignmentTemplate m_AssignmentTemplate;

        /// <summary>
        /// Выражение формирования назначения.
        /// </summary>
        private string m_AssignmentExpression;

        /// <summary>
        /// Источник вычисления назначения платежа в проводке-своднике.
        /// </summary>
        private SvodAssignmentEvaluationMethod m_SvodAssignmentEvaluationMethod;

        /// <summary>
        /// Ссылка на шаблон платежа в проводке-своднике.
        /// </summary>
        private long m_SvodAssignmentID;

        /// <summary>
        /// Шаблон платежа в проводке-своднике.
        /// </summary>
        private IAssignmentTemplate m_SvodAssignmentTemplate;

        /// <summary>
        /// Выражение формирования назначения в проводке-своднике.
        /// </summary>
        private string m_SvodAssignmentExpression;

        /// <summary>
        /// Источник вычисления экономического содержания.
        /// </summary>
        private EconomicContentEvaluationMethod m_EconomicContentEvaluationMethod;

        /// <summary>
        /// Шаблон экономического содержания.
        /// </summary>
        private long m_EconomicContentTemplateID;

        /// <summary>
        /// Шаблон экономического содержания.
        /// </summary>
        private IAssignmentTemplate m_EconomicContentTemplate;

        /// <summary>
        /// Выражение для вычисления экономического содержания.
        /// </summary>
        private string m_EconomicContentExpression;

        /// <summary>
        /// Рабочий счет по положительным курсовым разницам.
        /// </summary>
        private object m_RatePlusAccount;

        /// <summary>
        /// Рабочий счет по отрицательным курсовым разницам.
        /// </summary>
        private object m_RateMinusAccount;

        /// <summary>
        /// Искомый суммовой показатель референсной суммы.
        /// </summary>
        private object m_DifferenceSumm;

        /// <summary>
        /// Искомый суммовой показатель, в который записывается кросс-курс (сумма в нац.валюте) в момент формирования проводки.
        /// </summary>
        private object m_ConversionRateSumma;

        /// <summary>
        /// Метод определения агента выполнени расчета.
        /// </summary>
        private RSettlementAgentMetod m_SettlementAgentMethod;

        /// <summary>
        /// Отбивать на последнем проходе.
        /// </summary>
        private bool m_FormOnTheLastPass;

        /// <summary>
        /// Признак необходимости печати.
        /// </summary>
        private bool m_NeedPrint;

        /// <summary>
        /// Признак необходимости конвертации.
        /// </summary>
        private bool m_NeedConvolution;

        /// <summary>
        /// Признак необходимости выгрузки.
        /// </summary>
        private bool m_NeedUnloading;

        /// <summary>
        /// Код формы печати.
        /// </summary>
        private string m_ReportShortName;

        /// <summary>
        /// Комментарий.
        /// </summary>
        private string m_Comment;

        /// <summary>
        /// Условие отбора в откомпилированном виде.
        /// </summary>
        private string m_CompiledCondition;

        /// <summary>
        /// Условие отбора.
        /// </summary>
        private string m_Condition;

        /// <summary>
        /// Символ дебетовой корреспонденции в национальной валюте.
        /// </summary>
        private string _debitSymbolNationalCurrency;

        /// <summary>
        /// Символ дебетовой корреспонденции в иностранной валюте.
        /// </summary>
        private string _debitSymbolForeignCurrency;

        /// <summary>
        /// Символ кредитовой корреспонденции в национальной валюте.
        /// </summary>
        private string _creditSymbolNationalCurrency;

        /// <summary>
        /// Символ кредитовой корреспонденции в иностранной валюте.
        /// </summary>
        private string _creditSymbolForeignCurrency;

        /// <summary>
        /// Условие в разобранном виде.
        /// </summary>
        private RFunction _conditionFunction;

        #endregion

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="baseDocument">
        /// Типовая операция.
        /// </param>
        public RTypicalWire(RFinancialAccountingSxema baseDocument)
            : base(baseDocument)
        {
            _IsLoad = true;
        }

        /// <summary>
        /// Идентификатор объекта.
        /// </summary>
        internal long ID
        {
            get { return m_ID; }
            set { m_ID = value; }
        }

        /// <summary>
        /// Числовой код проводки (колонка 1).
        /// </summary>
        [RSavedProperty("T59DNUM")]
        public int DocumentNumber
        {
            get { return m_DocumentNumber; }
            set
            {
                m_DocumentNumber = value;
                NotifyPropertyChanged(() => DocumentNumber);
            }
        }

        /// <summary>
        /// Проведенный документ.
        /// </summary>
        [RSavedProperty("T59FHTP")]
        internal long AccountngDocumentID
        {
            get { return m_AccountngDocumentID; }
            // No change notification is raised here. Writing this does not clear the cached
            // m_AccountingTransactionDocument, so a document that was already resolved keeps being
            // returned. The AccountingTransactionDocument setter is the path that keeps the ID,
            // the cache and the IsSeparator and IsRealWire notifications in step.
            set { m_AccountngDocumentID = value; }
        }

        /// <summary>
        /// Признак строки-разделителя.
        /// </summary>
        public bool IsSeparator
        {
            // The value -1 is reserved as the separator mark. 0 means no document, and a positive
            // value means a real posted document; IsRealWire and AccountingTransactionDocument
            // read the ID the same way.
            get { return AccountngDocumentID == -1L; }
            // True marks the row as a separator; false clears only a separator mark and leaves a
            // real document alone. No property change is raised here.
            set { if (value) { AccountngDocumentID = -1L; } else if (AccountngDocumentID == -1L) { AccountngDocumentID = 0L; } }
        }

        /// <summary>
        /// Признак того, что это реальная проводка.
        /// </summary>
        public bool IsRealWire
        {
            // Only strictly positive IDs count, so both the separator value -1 and the empty value
            // 0 give false. VirtCheckValue skips all of its wire-specific checks for such rows.
            get { return AccountngDocumentID > 0; }
        }

        /// <summary>
        /// Дебитуемый рабочий счет.
        /// </summary>
        [RSavedProperty("T59DAGN")]
        public string DebitAccountName
        {
            get
            {
                // m_DebitAccount holds either the raw name stored by VirtLoad or an
                // RAccountDefinition once DebitAccount has resolved it. This getter reads
                // whichever is present without triggering a lookup and returns null when the field
                // holds neither.
                RAccountDefinition accountDefinition = m_DebitAccount as RAccountDefinition;
                var accountDefinitionName = m_DebitAccount as string;
                if (accountDefinition == null)
                {
                    return accountDefinitionName;
                }
                return accountDefinition.Name;
            }

            // Stores the raw string without notification or lookup. VirtLoad and Assign's
            // reflection copy both use it, and resolution is left to the DebitAccount getter.
            private set { m_DebitAccount = value; }
        }

        /// <summary>
        /// Дебитуемый рабочий счет.
        /// </summary>
        public RAccountDefinition DebitAccount
        {
            get
            {
                // A loaded name is resolved on first access, and the result is cached in the same
                // field. Whatever FindByName returns replaces the name, so if it returns null the
                // name is gone and DebitAccountName then yields null too. An empty or null name is
                // left as is, and null is returned.
                if (!(m_DebitAccount is RAccountDefinition))
                {
                    var accountDefinitionName = m_DebitAccount as string;
                    if (!String.IsNullOrEmpty(accountDefinitionName))
                    {
                        RAccountDefinition accountDefinition = FinancialAccountingSxema.AccountDefinitionCollection.FindByName(accountDefinitionName);
                        m_DebitAccount = accountDefinition;
                    }
                }
                return m_DebitAccount as RAccountDefinition;
            }
            set
            {
                // The setter takes the object directly, which changes both the object view and the
                // name view. Notifying DebitAccountName keeps a bound name column in step.
                m_DebitAccount = value;
                NotifyPropertyChanged(() => DebitAccount);
                NotifyPropertyChanged(() => DebitAccountName);
            }
        }

        /// <summary>
        /// Кредитуемый рабочий счет.
        /// </summary>
        [RSavedProperty("T59CAGN")]
        public string CreditAccountName
        {
            get
            {
                // Works the same way as DebitAccountName: the field holds either the loaded name
                // or the resolved RAccountDefinition, and no lookup happens here.
                RAccountDefinition accountDefinition = m_CreditAccount as RAccountDefinition;
                var accountDefinitionName = m_CreditAccount as string;
                if (accountDefinition == null)
                {
                    return accountDefinitionName;
                }
                return accountDefinition.Name;
            }
            private set { m_CreditAccount = value; }
        }

        /// <summary>
        /// Кредитуемый рабочий счет.
        /// </summary>
        [RValidateProperty()]
        public RAccountDefinition CreditAccount
        {
            get
            {
                // Uses the same lazy name-to-object resolution as DebitAccount. The FindByName
                // result, even null, replaces the name cached in m_CreditAccount.
                if (!(m_CreditAccount is RAccountDefinition))
                {
                    var accountDefinitionName = m_CreditAccount as string;
                    if (!String.IsNullOrEmpty(accountDefinitionName))
                    {
                        RAccountDefinition accountDefinition = FinancialAccountingSxema.AccountDefinitionCollection.FindByName(accountDefinitionName);
                        m_CreditAccount = accountDefinition;
                    }
                }
                return m_CreditAccount as RAccountDefinition;
            }
            set
            {
                m_CreditAccount = value;
                NotifyPropertyChanged(() => CreditAccount);
                NotifyPropertyChanged(() => CreditAccountName);
            }
        }

        /// <summary>
        /// Имя дебитуемой бухсуммы.
        /// </summary>
        [RSavedProperty("T59DSMT")]
        public string DebitSummName
        {
            get
            {
                // m_DebitSumm may hold the loaded name or an RFinSummOld resolved by DebitSumm.
                // This getter returns null when nothing is stored.
                RFinSummOld finSumm = m_DebitSumm as RFinSummOld;
                var finSummName = m_DebitSumm as string;
                if (finSumm == null)
                {
                    return finSummName;
                }
                return finSumm.Name;
            }
            private set { m_DebitSumm = value; }
        }

        /// <summary>
        /// Искомая переменная бухсумм для дебитового оборота.
        /// </summary>
        [RValidateProperty()]
        public RFinSummOld DebitSumm
        {
            get
            {
                // Resolves against the scheme's SummCollection rather than the account collection.
                // The lookup result, even null, replaces the stored name.
                if (!(m_DebitSumm is RFinSummOld))
                {
                    var finSummName = m_DebitSumm as string;
                    if (!String.IsNullOrEmpty(finSummName))
                    {
                        RFinSummOld finSumm = FinancialAccountingSxema.SummCollection.FindByName(finSummName);
                        m_DebitSumm = finSumm;
                    }
                }
                return m_DebitSumm as RFinSummOld;
            }
            set
            {
                m_DebitSumm = value;
                NotifyPropertyChanged(() => DebitSumm);
                NotifyPropertyChanged(() => DebitSummName);
            }
        }

        /// <summary>
        /// Имя кредитуемой бухсуммы.
        /// </summary>
        [RSavedProperty("T59CSMT")]
        public string CreditSummName
        {
            get
            {
                RFinSummOld finSumm = m_CreditSumm as RFinSummOld;
                var finSummName = m_CreditSumm as string;

                // Unlike DebitSummName, this getter never returns null: an unset field yields an
                // empty string, so VirtSave passes "" for an unset credit sum.
                return (finSumm == null ? finSummName : finSumm.Name) ?? String.Empty;
            }
            set
            {
                // The setter is public and raises notifications, yet it stores a raw string into
                // the same field that CreditSumm resolves, so the next CreditSumm read looks the
                // name up again. CreditSumm itself is not notified.
                m_CreditSumm = value;
                NotifyPropertyChanged(() => CreditSummName);
            }
        }

        /// <summary>
        /// Искомая переменная бухсумм для кредитового оборота.
        /// </summary>
        [RValidateProperty()]
        public RFinSummOld CreditSumm
        {
            get
            {
                // Uses the same lazy lookup as DebitSumm and caches the result in m_CreditSumm.
                if (!(m_CreditSumm is RFinSummOld))
                {
                    var finSummName = m_CreditSumm as string;
                    if (!String.IsNullOrEmpty(finSummName))
                    {
                        RFinSummOld finSumm = FinancialAccountingSxema.SummCollection.FindByName(finSummName);
                        m_CreditSumm = finSumm;
                    }
                }
                return m_CreditSumm as RFinSummOld;
            }
            set
            {
                m_CreditSumm = value;
                NotifyPropertyChanged(() => CreditSumm);
                NotifyPropertyChanged(() => CreditSummName);
            }
        }

        /// <summary>
        /// Признак подходящего знака суммовых показателей.
        /// </summary>
        [RSavedProperty("T59SIGN")]
        public AppropriateSummSignCondition AppropriateSummSignCondition
        {
            get { return m_AppropriateSummSignCondition; }
            set
            {
                // AppropriateSummSignConditionText is derived from this value, so it is notified
                // as well.
                m_AppropriateSummSignCondition = value;
                NotifyPropertyChanged(() => AppropriateSummSignCondition);
                NotifyPropertyChanged(() => AppropriateSummSignConditionText);
            }
        }

        /// <summary>
        /// Текст признака подходящего знака суммовых показателей.
        /// </summary>
        public string AppropriateSummSignConditionText
        {
            get
            {
                string result;
                // Any value other than Plus and Minus is shown as "+/-".
                switch (AppropriateSummSignCondition)
                {
                    case AppropriateSummSignCondition.Plus:
                        result = new string('+', 1);
                        break;
                    case AppropriateSummSignCondition.Minus:
                        result = new string('-', 1);
                        break;
                    default:
                        result = new string('+', 1) + new string('/', 1) + new string('-', 1);
                        break;
                }
                return result;
            }
        }

        /// <summary>
        /// Источник вычисления даты проведения.
        /// </summary>
        public OperDateEvaluationMethod OperDateEvaluationMethod
        {
            get { return m_OperDateEvaluationMethod; }
            set
            {
                // OperDateOperationDocumentField is notified as well, because its getter returns
                // empty unless this method is OperationDocumentField.
                m_OperDateEvaluationMethod = value;
                NotifyPropertyChanged(() => OperDateEvaluationMethod);
                NotifyPropertyChanged(() => OperDateOperationDocumentField);
            }
        }

        /// <summary>
        /// Величина сдвига даты для вычисления даты проведения.
        /// </summary>
        public int OperDateDelta
        {
            get { return m_OperDateDelta; }
            set
            {
                m_OperDateDelta = value;
                NotifyPropertyChanged(() => OperDateDelta);
            }
        }

        /// <summary>
        /// Доп. реквизит для вычисления даты проведения.
        /// </summary>
        public string OperDateOperationDocumentField
        {
            get
            {
                // The stored field survives a change of method; it is only hidden, so switching
                // back to OperationDocumentField shows the earlier value again.
                // ValueDateExpression reads through this getter, so the field is serialized only
                // for that method.
                if (OperDateEvaluationMethod != OperDateEvaluationMethod.OperationDocumentField)
                {
                    return string.Empty;
                }
                return m_OperDateOperationDocumentField;
            }
            set
            {
                m_OperDateOperationDocumentField = value;
                NotifyPropertyChanged(() => OperDateOperationDocumentField);
            }
        }

        /// <summary>
        /// Источник вычисления даты проведения.
        /// </summary>
        [RSavedProperty("T59VALD")]
        private string ValueDateExpression
        {
            get
            {
                // Builds the T59VALD text as method:delta, or as method:field:delta when the
                // method is OperationDocumentField. For example, a method whose integer is n with
                // delta -2 gives "n:-2"; with that method and field X it gives "n:X:-2".
                var builder = new StringBuilder();
                builder.Append((int)OperDateEvaluationMethod);
                switch (OperDateEvaluationMethod)
                {
                    case OperDateEvaluationMethod.OperationDocumentField:
                        builder.Append(':');
                        builder.Append(OperDateOperationDocumentField);
                        break;
                }
                builder.Append(':');
                builder.Append(OperDateDelta);
                return builder.ToString();
            }
            set
            {
                // Defaults (OperationOperDate, zero delta, empty field) are restored first, so a
                // null or blank column leaves the wire in that state instead of keeping earlier
                // values.
                OperDateEvaluationMethod = OperDateEvaluationMethod.OperationOperDate;
                OperDateDelta = 0;
                OperDateOperationDocumentField = String.Empty;
                if (!String.IsNullOrWhiteSpace(value))
                {
                    // Part 0 is the method's integer. Where the delta sits depends on the method,
                    // so the method must be set before the field and the delta are read.
                    string[] parts = value.Split(':');
                    OperDateEvaluationMethod = (OperDateEvaluationMethod)int.Parse(parts[0]);

                    // i indexes the delta part: 1 normally, 2 when a document field sits between
                    // the method and the delta. For "n:X:-2" with the field method, parts are [n,
                    // X, -2], so the field is X and the delta is -2.
                    int i = 1;
                    switch (OperDateEvaluationMethod)
                    {
                        case OperDateEvaluationMethod.OperationDocumentField:
                            OperDateOperationDocumentField = parts[1];
                            i = 2;
                            break;
                    }

                    // An empty delta part leaves the delta at zero; for example, "n:" gives parts
                    // [n, ""] and delta 0.
                    OperDateDelta = 0;
                    if (!String.IsNullOrEmpty(parts[i]))
                    {
                        OperDateDelta = int.Parse(parts[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Источник вычисления назначения платежа.
        /// </summary>
        public AssignmentEvaluationMethod AssignmentEvaluationMethod
        {
            get { return m_AssignmentEvaluationMethod; }
            set
            {
                m_AssignmentEvaluationMethod = value;
                NotifyPropertyChanged(() => AssignmentEvaluationMethod);
            }
        }

        /// <summary>
        /// Ссылка на шаблон платежа.
        /// </summary>
        private long AssignmentTemplateID
        {
            get
            {
                // Returns the resolved template's ID once one is cached, otherwise the ID parsed
                // from T59ASST. The setter writes only the stored ID, so after a template has been
                // resolved, a value set here is not visible through this getter.
                if (m_AssignmentTemplate == null)
                {
                    return m_AssignmentID;
                }
                return (long)m_AssignmentTemplate.ID;
            }
            set
            {
                m_AssignmentID = value;
            }
        }

        /// <summary>
        /// Шаблон платежа.
        /// </summary>
        public IAssignmentTemplate AssignmentTemplate
        {
            get
            {
                // Resolution happens only under the Template method and only while nothing is
                // cached. Under any other method the cached field is returned as it is, which may
                // be null.
                IAssignmentTemplate result = m_AssignmentTemplate;
                if (result == null && AssignmentEvaluationMethod == AssignmentEvaluationMethod.Template)
                {
                    // Double-checked locking on SyncObject: the field is read again under the
                    // lock, so two threads resolving at once end up sharing one cached template.
                    // lockTaken makes sure Monitor.Exit runs only when Enter actually took the
                    // lock.
                    bool lockTaken = false;
                    try
                    {
                        Monitor.Enter(SyncObject, ref lockTaken);
                        result = m_AssignmentTemplate;
                        if (result == null)
                        {
                            // The template is looked up in the transaction document's collection.
                            // When there is no document, as for a separator row whose -1 ID makes
                            // AccountingTransactionDocument yield null, nothing is cached and null
                            // is returned, so the next read tries again.
                            ITypicalAccountingTransactionDocument accountingTransactionDocument = AccountingTransactionDocument;
                            if (accountingTransactionDocument != null)
                            {
                                result = accountingTransactionDocument.AssignmentTemplateCollection.Find(AssignmentTemplateID);
                                // When the ID is not found, a placeholder template carrying only
                                // that ID is created and cached, so AssignmentExpr still writes
                                // the same ID back on save.
                                if (result == null)
                                {
                                    result = new RAssignmentTemplate(FinancialAccountingSxema.TypicalOperationDocument);
                                    result.ID = AssignmentTemplateID;
                                }
                                m_AssignmentTemplate = result;
                            }
                        }
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            Monitor.Exit(SyncObject);
                        }
                    }
                }
                return result;
            }
            set
            {
                // Assigning null clears the cache. The next read under the Template method then
                // resolves again from m_AssignmentID, which this setter does not update.
                m_AssignmentTemplate = value;
                NotifyPropertyChanged(() => AssignmentTemplate);
                NotifyPropertyChanged(() => AssignmentTemplateName);
            }
        }

        /// <summary>
        /// Имя шаблона назначения.
        /// </summary>
        public string AssignmentTemplateName
        {
            get
            {
                // Gives the template text under the Template method, "<удален>" for a deleted
                // template, and the expression text under the Expression method. It returns null
                // for any other method or when no template can be resolved.
                string result = null;
                switch (AssignmentEvaluationMethod)
                {
                    case AssignmentEvaluationMethod.Template:
                        IAssignmentTemplate assignmentTemplate = AssignmentTemplate;
                        if (assignmentTemplate != null)
                        {
                            result = assignmentTemplate.Deleted ? "<удален>" : assignmentTemplate.Template;
                        }
                        break;
                    case AssignmentEvaluationMethod.Expression:
                        result = AssignmentExpression;
                        break;
                }
                return result;
            }
        }

        /// <summary>
        /// Имя шаблона назначения для проводки-сводника.
        /// </summary>
        public string SvodAssignmentTemplateName
        {
            get
            {
                // Only the Template method yields text here; Expression and every other method
                // give null, unlike AssignmentTemplateName.
                string result = null;
                switch (SvodAssignmentEvaluationMethod)
                {
                    case SvodAssignmentEvaluationMethod.Template:
                        IAssignmentTemplate assignmentTemplate = SvodAssignmentTemplate;
                        if (assignmentTemplate != null)
                        {
                            result = assignmentTemplate.Deleted ? "<удален>" : assignmentTemplate.Template;
                        }
                        break;
                }
                return result;
            }
        }

        /// <summary>
        /// Источник вычисления назначения платежа.
        /// </summary>
        [RSavedProperty("T59ASST")]
        private string AssignmentExpr
        {
            get
            {
                // Packs the T59ASST column: the method's integer, followed by ':' and the template
                // ID under Template, or by ':' and the expression text under Expression. Any other
                // method is written as the bare integer. For example, Template with method integer
                // n and ID 42 gives "n:42".
                var builder = new StringBuilder();
                builder.Append((int)AssignmentEvaluationMethod);
                switch (AssignmentEvaluationMethod)
                {
                    case AssignmentEvaluationMethod.Template:
                        builder.Append(':');
                        builder.Append(Convert.ToInt64(AssignmentTemplateID));
                        break;
                    case AssignmentEvaluationMethod.Expression:
                        builder.Append(':');
                        builder.Append(AssignmentExpression);
                        break;
                }
                return builder.ToString();
            }
            set
            {
                // Starts from None, so a blank column clears the method. Under Template only the
                // ID is stored, and AssignmentTemplate resolves the object later. Under Expression
                // the text is taken from parts[1], the text between the first and second ':'.
                AssignmentEvaluationMethod = AssignmentEvaluationMethod.None;
                if (!String.IsNullOrWhiteSpace(value))
                {
                    string[] parts = value.Split(':');
                    AssignmentEvaluationMethod = (AssignmentEvaluationMethod)int.Parse(parts[0]);
                    if (AssignmentEvaluationMethod == AssignmentEvaluationMethod.Template)
                    {
                        // The early return skips the Expression branch, so the stored expression
                        // text keeps whatever value it had.
                        AssignmentTemplateID = long.Parse(parts[1]);
                        return;
                    }
                    if (AssignmentEvaluationMethod == AssignmentEvaluationMethod.Expression)
                    {
                        AssignmentExpression = parts[1];
                    }
                }
            }
        }

        /// <summary>
        /// Выражение формирования назначения платежа.
        /// </summary>
        public string AssignmentExpression
        {
            get { return m_AssignmentExpression; }
            set
            {
                m_AssignmentExpression = value;
                NotifyPropertyChanged(() => AssignmentExpression);
            }
        }

        /// <summary>
        /// Источник вычисления назначения платежа для проводки-своднтка.
        /// </summary>
        public SvodAssignmentEvaluationMethod SvodAssignmentEvaluationMethod
        {
            get { return m_SvodAssignmentEvaluationMethod; }
            set
            {
                m_SvodAssignmentEvaluationMethod = value;
                NotifyPropertyChanged(() => SvodAssignmentEvaluationMethod);
            }
        }

        /// <summary>
        /// Ссылка на шаблон платежа.
        /// </summary>
        private long SvodAssignmentTemplateID
        {
            get
            {
                // Same rule as AssignmentTemplateID: the resolved template's ID wins over the
                // stored one, and the setter changes only the stored one.
                if (m_SvodAssignmentTemplate == null)
                {
                    return m_SvodAssignmentID;
                }
                return (long)m_SvodAssignmentTemplate.ID;
            }
            set { m_SvodAssignmentID = value; }
        }

        /// <summary>
        /// Шаблон платежа для проводки-своднтка.
        /// </summary>
        public IAssignmentTemplate SvodAssignmentTemplate
        {
            get
            {
                // Same double-checked lazy resolution as AssignmentTemplate, gated on the Svod
                // Template method. It searches the same AssignmentTemplateCollection, with the ID
                // passed to Find as decimal.
                IAssignmentTemplate result = m_SvodAssignmentTemplate;
                if (result == null && SvodAssignmentEvaluationMethod == SvodAssignmentEvaluationMethod.Template)
                {
                    bool lockTaken = false;
                    try
                    {
                        Monitor.Enter(SyncObject, ref lockTaken);
                        result = m_SvodAssignmentTemplate;
                        if (result == null)
                        {
                            ITypicalAccountingTransactionDocument accountingTransactionDocument = AccountingTransactionDocument;
                            if (accountingTransactionDocument != null)
                            {
                                result = accountingTransactionDocument.AssignmentTemplateCollection.Find((decimal)SvodAssignmentTemplateID);
                                // A missing ID yields a placeholder template holding that ID, so
                                // the ID is written back unchanged.
                                if (result == null)
                                {
                                    result = new RAssignmentTemplate(FinancialAccountingSxema.TypicalOperationDocument);
                                    result.ID = SvodAssignmentTemplateID;
                                }
                                m_SvodAssignmentTemplate = result;
                            }
                        }
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            Monitor.Exit(SyncObject);
                        }
                    }
                }
                return result;
            }
            set
            {
                // The name is notified as well, since SvodAssignmentTemplateName reads through
                // this property.
                m_SvodAssignmentTemplate = value;
                NotifyPropertyChanged(() => SvodAssignmentTemplate);
                NotifyPropertyChanged(() => SvodAssignmentTemplateName);
            }
        }

        /// <summary>
        /// Выражение формирования назначения платежа для проводки-своднтка.
        /// </summary>
        public string SvodAssignmentExpression
        {
            get { return m_SvodAssignmentExpression; }
            set
            {
                m_SvodAssignmentExpression = value;
                NotifyPropertyChanged(() => SvodAssignmentExpression);
            }
        }

        /// <summary>
        /// Источник вычисления назначения платежа.
        /// </summary>
        [RSavedProperty("T59SASS")]
        private string SvodAssignmentExpr
        {
            get
            {
                // Packs T59SASS with the same layout as AssignmentExpr: the integer, then ":ID"
                // under Template or ":text" under Expression.
                var builder = new StringBuilder();
                builder.Append((int)SvodAssignmentEvaluationMethod);
                switch (SvodAssignmentEvaluationMethod)
                {
                    case SvodAssignmentEvaluationMethod.Template:
                        builder.Append(':');
                        builder.Append(SvodAssignmentTemplateID);
                        break;
                    case SvodAssignmentEvaluationMethod.Expression:
                        builder.Append(':');
                        builder.Append(SvodAssignmentExpression);
                        break;
                }
                return builder.ToString();
            }
            set
            {
                // The default for a blank column is CommonTemplate, not None as for the other two
                // packed assignment settings. The stored ID and expression are left untouched in
                // that case.
                SvodAssignmentEvaluationMethod = SvodAssignmentEvaluationMethod.CommonTemplate;
                if (!String.IsNullOrWhiteSpace(value))
                {
                    string[] parts = value.Split(':');
                    SvodAssignmentEvaluationMethod = (SvodAssignmentEvaluationMethod)int.Parse(parts[0]);
                    switch (SvodAssignmentEvaluationMethod)
                    {
                        case SvodAssignmentEvaluationMethod.Template:
                            SvodAssignmentTemplateID = long.Parse(parts[1]);
                            break;
                        case SvodAssignmentEvaluationMethod.Expression:
                            SvodAssignmentExpression = parts[1];
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Источник вычисления экономического содержания.
        /// </summary>
        public EconomicContentEvaluationMethod EconomicContentEvaluationMethod
        {
            get { return m_EconomicContentEvaluationMethod; }
            set
            {
                m_EconomicContentEvaluationMethod = value;
                NotifyPropertyChanged(() => EconomicContentEvaluationMethod);
            }
        }

        /// <summary>
        /// Ссылка на шаблон экономического содержания.
        /// </summary>
        private long EconomicContentTemplateID
        {
            get
            {
                // Returns the stored ID from T59ECCT until a template is cached, then the cached
                // template's ID.
                if (m_EconomicContentTemplate == null)
                {
                    return m_EconomicContentTemplateID;
                }
                return (long)m_EconomicContentTemplate.ID;
            }
            set
            {
                m_EconomicContentTemplateID = value;
            }
        }


        /// <summary>
        /// Шаблон экономического содержания.
        /// </summary>
        public IAssignmentTemplate EconomicContentTemplate
        {
            get
            {
                // Resolves from EconomicContentTemplateCollection rather than
                // AssignmentTemplateCollection. The locking, no-document and placeholder rules are
                // the same as in AssignmentTemplate.
                IAssignmentTemplate result = m_EconomicContentTemplate;
                if (result == null && EconomicContentEvaluationMethod == EconomicContentEvaluationMethod.Template)
                {
                    bool lockTaken = false;
                    try
                    {
                        Monitor.Enter(SyncObject, ref lockTaken);
                        result = m_EconomicContentTemplate;
                        if (result == null)
                        {
                            ITypicalAccountingTransactionDocument accountingTransactionDocument = AccountingTransactionDocument;
                            if (accountingTransactionDocument != null)
                            {
                                result = accountingTransactionDocument.EconomicContentTemplateCollection.Find(EconomicContentTemplateID);
                                if (result == null)
                                {
                                    result = new RAssignmentTemplate(FinancialAccountingSxema.TypicalOperationDocument);
                                    result.ID = EconomicContentTemplateID;
                                }
                                m_EconomicContentTemplate = result;
                            }
                        }
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            Monitor.Exit(SyncObject);
                        }
                    }
                }
                return result;
            }
            set
            {
                // The name is notified as well, because EconomicContentTemplateName reads through
                // this property.
                m_EconomicContentTemplate = value;
                NotifyPropertyChanged(() => EconomicContentTemplate);
                NotifyPropertyChanged(() => EconomicContentTemplateName);
            }
        }

        /// <summary>
        /// Выражение для вычисления экономического содержания.
        /// </summary>
        public string EconomicContentExpression
        {
            get { return m_EconomicContentExpression; }
            set
            {
                m_EconomicContentExpression = value;
                RaisePropertyChanged(() => EconomicContentExpression);
            }
        }

        /// <summary>
        /// Имя шаблона экономического содержания.
        /// </summary>
        public string EconomicContentTemplateName
        {
            get
            {
                // Only the Template method produces text. Under Expression the text stays in
                // EconomicContentExpression, and this returns null.
                string result = null;
                switch (EconomicContentEvaluationMethod)
                {
                    case EconomicContentEvaluationMethod.Template:
                        IAssignmentTemplate economicContentTemplate = EconomicContentTemplate;
                        if (economicContentTemplate != null)
                        {
                            result = economicContentTemplate.Deleted ? "<удален>" : economicContentTemplate.Template;
                        }
                        break;
                }
                return result;
            }
        }

        /// <summary>
        /// Источник вычисления экономического содержания.
        /// </summary>
        [RSavedProperty("T59ECCT")]
        private string EconomicContentExpr
        {
            get
            {
                // Packs T59ECCT like AssignmentExpr: the method's integer, then ":ID" or
                // ":expression".
                var builder = new StringBuilder();
                builder.Append((int)EconomicContentEvaluationMethod);
                switch (EconomicContentEvaluationMethod)
                {
                    case EconomicContentEvaluationMethod.Template:
                        builder.Append(':');
                        builder.Append(EconomicContentTemplateID);
                        break;
                    case EconomicContentEvaluationMethod.Expression:
                        builder.Append(':');
                        builder.Append(EconomicContentExpression);
                        break;
                }
                return builder.ToString();
            }
            set
            {
                // A blank column resets the method to None and leaves the ID and the expression
                // untouched. Otherwise the method's branch reads parts[1] either as an ID or as
                // expression text.
                EconomicContentEvaluationMethod = EconomicContentEvaluationMethod.None;
                if (!String.IsNullOrWhiteSpace(value))
                {
                    string[] parts = value.Split(':');
                    EconomicContentEvaluationMethod = (EconomicContentEvaluationMethod)int.Parse(parts[0]);
                    switch (EconomicContentEvaluationMethod)
                    {
                        case EconomicContentEvaluationMethod.Template:
                            EconomicContentTemplateID = long.Parse(parts[1]);
                            break;
                        case EconomicContentEvaluationMethod.Expression:
                            EconomicContentExpression = parts[1];
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Рабочий счет по положительным курсовым разницам.
        /// </summary>
        public RAccountDefinition RatePlusAccount
        {
            get
            {
                // The rate-difference accounts are exposed only while DifferenceSumm resolves to
                // an object. Without a difference sum this returns null even if a name was loaded,
                // and the stored name is kept. Reading DifferenceSumm here may itself trigger that
                // sum's lookup.
                RAccountDefinition ratePlusAccountDefinition = null;
                if (DifferenceSumm != null)
                {
                    if (!(m_RatePlusAccount is RAccountDefinition))
                    {
                        var accountDefinitionName = m_RatePlusAccount as string;
                        if (!String.IsNullOrEmpty(accountDefinitionName))
                        {
                            RAccountDefinition accountDefinition = FinancialAccountingSxema.AccountDefinitionCollection.FindByName(accountDefinitionName);
                            m_RatePlusAccount = accountDefinition;
                        }
                    }
                    ratePlusAccountDefinition = m_RatePlusAccount as RAccountDefinition;
                }
                return ratePlusAccountDefinition;
            }
            set
            {
                // The name is notified as well, because RatePlusAccountName reads the same field.
                m_RatePlusAccount = value;
                NotifyPropertyChanged(() => RatePlusAccount);
                NotifyPropertyChanged(() => RatePlusAccountName);
            }
        }

        /// <summary>
        /// Рабочий счет по положительным курсовым разницам.
        /// </summary>
        [RSavedProperty("T59RAGN")]
        public string RatePlusAccountName
        {
            get
            {
                // Returns an empty string when there is no difference sum, so VirtSave then writes
                // an empty T59RAGN. With a difference sum it returns the resolved account's name,
                // otherwise the raw stored name, which is null when the field holds nothing.
                var accountDefinitionName = String.Empty;
                if (DifferenceSumm != null)
                {
                    RAccountDefinition accountDefinition = m_RatePlusAccount as RAccountDefinition;
                    accountDefinitionName = m_RatePlusAccount as string;
                    if (accountDefinition != null)
                    {
                        accountDefinitionName = accountDefinition.Name;
                    }
                }
                return accountDefinitionName;
            }
            // Stores the loaded name without notification. Whether it is shown depends on
            // DifferenceSumm, which VirtLoad sets after this.
            private set { m_RatePlusAccount = value; }
        }

        /// <summary>
        /// Рабочий счет по отрицательным курсовым разницам.
        /// </summary>
        public RAccountDefinition RateMinusAccount
        {
            get
            {
                // Mirrors RatePlusAccount: it is gated on DifferenceSumm, looks the account up by
                // name and caches the result in m_RateMinusAccount.
                RAccountDefinition rateMinusAccountDefinition = null;
                if (DifferenceSumm != null)
                {
                    if (!(m_RateMinusAccount is RAccountDefinition))
                    {
                        var accountDefinitionName = m_RateMinusAccount as string;
                        if (!String.IsNullOrEmpty(accountDefinitionName))
                        {
                            RAccountDefinition accountDefinition = FinancialAccountingSxema.AccountDefinitionCollection.FindByName(accountDefinitionName);
                            m_RateMinusAccount = accountDefinition;
                        }
                    }
                    rateMinusAccountDefinition = m_RateMinusAccount as RAccountDefinition;
                }
                return rateMinusAccountDefinition;
            }
            set
            {
                m_RateMinusAccount = value;
                NotifyPropertyChanged(() => RateMinusAccount);
                NotifyPropertyChanged(() => RateMinusAccountName);
            }
        }

        /// <summary>
        /// Рабочий счет по отрицательным курсовым разницам.
        /// </summary>
        [RSavedProperty("T59RAGM")]
        public string RateMinusAccountName
        {
            get
            {
                // Mirrors RatePlusAccountName: it is empty without a difference sum, and that
                // empty value is what VirtSave writes to T59RAGM.
                var accountDefinitionName = String.Empty;
                if (DifferenceSumm != null)
                {
                    RAccountDefinition accountDefinition = m_RateMinusAccount as RAccountDefinition;
                    accountDefinitionName = m_RateMinusAccount as string;
                    if (accountDefinition != null)
                    {
                        accountDefinitionName = accountDefinition.Name;
                    }
                }
                return accountDefinitionName;
            }
            private set { m_RateMinusAccount = value; }
        }

        /// <summary>
        /// Искомый суммовой показатель референсной суммы.
        /// </summary>
        public RFinSummOld DifferenceSumm
        {
            get
            {
                // Uses the same lazy SummCollection lookup as the other sums. Because both rate
                // accounts read this getter, a name that does not resolve hides both of them.
                if (!(m_DifferenceSumm is RFinSummOld))
                {
                    var finSummName = m_DifferenceSumm as string;
                    if (!String.IsNullOrEmpty(finSummName))
                    {
                        RFinSummOld finSumm = FinancialAccountingSxema.SummCollection.FindByName(finSummName);
                        m_DifferenceSumm = finSumm;
                    }
                }
                return m_DifferenceSumm as RFinSummOld;
            }
            set
            {
                // Both rate accounts and their names depend on this value, so all four are
                // notified along with the sum itself.
                m_DifferenceSumm = value;
                NotifyPropertyChanged(() => DifferenceSumm);
                NotifyPropertyChanged(() => DifferenceSummName);
                NotifyPropertyChanged(() => RatePlusAccount);
                NotifyPropertyChanged(() => RatePlusAccountName);
                NotifyPropertyChanged(() => RateMinusAccount);
                NotifyPropertyChanged(() => RateMinusAccountName);
            }
        }

        /// <summary>
        /// Искомый суммовой показатель референсной суммы.
        /// </summary>
        [RSavedProperty("T65DIFF")]
        public string DifferenceSummName
        {
            get
            {
                // Returns the resolved sum's name, else the stored string, else an empty string.
                // It reads the field directly and does not trigger a lookup.
                var finSumm = m_DifferenceSumm as RFinSummOld;
                var finSummName = m_DifferenceSumm as string;
                return finSumm == null ? finSummName ?? String.Empty : finSumm.Name;
            }
            set
            {
                // Stores a raw name. The rate-account properties are notified because their
                // visibility depends on whether this name later resolves; DifferenceSumm itself is
                // not notified.
                m_DifferenceSumm = value;
                NotifyPropertyChanged(() => RatePlusAccount);
                NotifyPropertyChanged(() => RatePlusAccountName);
                NotifyPropertyChanged(() => RateMinusAccount);
                NotifyPropertyChanged(() => RateMinusAccountName);
                NotifyPropertyChanged(() => DifferenceSummName);
            }
        }

        /// <summary>
        /// Искомый суммовой показатель, в который записывается кросс-курс (сумма в нац.валюте) в момент формирования проводки.
        /// </summary>
        public RFinSummOld ConversionRateSumma
        {
            get
            {
                // Uses the same lazy name lookup in SummCollection as the other sums and caches
                // the result in m_ConversionRateSumma.
                if (!(m_ConversionRateSumma is RFinSummOld))
                {
                    var finSummName = m_ConversionRateSumma as string;
                    if (!String.IsNullOrEmpty(finSummName))
                    {
                        RFinSummOld finSumm = FinancialAccountingSxema.SummCollection.FindByName(finSummName);
                        m_ConversionRateSumma = finSumm;
                    }
                }
                return m_ConversionRateSumma as RFinSummOld;
            }
            set
            {
                m_ConversionRateSumma = value;
                NotifyPropertyChanged(() => ConversionRateSumma);
                NotifyPropertyChanged(() => ConversionRateSummaName);
            }
        }

        /// <summary>
        /// Искомый суммовой показатель, в который записывается кросс-курс (сумма в нац.валюте) в момент формирования проводки.
        /// </summary>
        [RSavedProperty("T59CNRT")]
        public string ConversionRateSummaName
        {
            get
            {
                // Unlike DifferenceSummName, this can return null when nothing is stored.
                var finSumm = m_ConversionRateSumma as RFinSummOld;
                var finSummName = m_ConversionRateSumma as string;
                return finSumm == null ? finSummName : finSumm.Name;
            }
            // The public setter raises no notification. It stores the name, and
            // ConversionRateSumma resolves it on the next read.
            set { m_ConversionRateSumma = value; }
        }

        /// <summary>
        /// Метод определения агента выполнени расчета.
        /// </summary>
        public RSettlementAgentMetod SettlementAgentMethod
        {
            get { return m_SettlementAgentMethod; }
            set
            {
                // SingleSettlmentAgent is derived from this method, hence the second notification.
                m_SettlementAgentMethod = value;
                NotifyPropertyChanged(() => SettlementAgentMethod);
                NotifyPropertyChanged(() => SingleSettlmentAgent);
            }
        }

        /// <summary>
        /// Отбивать на последнем проходе.
        /// </summary>
        public bool IsFormOnTheLastPass
        {
            get { return m_FormOnTheLastPass; }
            set
            {
                m_FormOnTheLastPass = value;
                NotifyPropertyChanged(() => IsFormOnTheLastPass);
            }
        }

        /// <summary>
        /// Признак необходимости печати.
        /// </summary>
        public bool IsNeedPrinting
        {
            get { return m_NeedPrint; }
            set
            {
                // PrintReportName is notified because its getter returns empty while printing is
                // off.
                m_NeedPrint = value;
                NotifyPropertyChanged(() => IsNeedPrinting);
                NotifyPropertyChanged(() => PrintReportName);
            }
        }

        /// <summary>
        /// Признак необходимости конвертации.
        /// </summary>
        public bool IsNeedConvolution
        {
            get { return m_NeedConvolution; }
            set
            {
                m_NeedConvolution = value;
                NotifyPropertyChanged(() => IsNeedConvolution);
            }
        }

        /// <summary>
        /// Признак необходимости выгрузки.
        /// </summary>
        public bool IsNeedUnloading
        {
            get { return m_NeedUnloading; }
            set
            {
                m_NeedUnloading = value;
                NotifyPropertyChanged(() => IsNeedUnloading);
            }
        }

        /// <summary>
        /// Набор флажков проводки.
        /// </summary>
        [RSavedProperty("T59DFLG")]
        private string DocumentFlags
        {
            get
            {
                // Packs five positions into T59DFLG: unloading, convolution, printing, the
                // settlement agent method's integer, and last pass. For example, unloading on,
                // convolution off, printing on, method integer 2 and last pass off give "10120".
                // The setter reads position 3 as a single digit, so the text round-trips only
                // while that integer is 0 to 9.
                return String.Format("{0}{1}{2}{3}{4}",
                                     IsNeedUnloading ? 1 : 0,
                                     IsNeedConvolution ? 1 : 0,
                                     IsNeedPrinting ? 1 : 0,
                                     (int)SettlementAgentMethod,
                                     IsFormOnTheLastPass ? 1 : 0);
            }
            set
            {
                var documentFlags = value;
                // Shorter strings set only the positions they cover. With fewer than three
                // characters, the first three flags keep their current values.
                if (documentFlags.Length > 2)
                {
                    IsNeedUnloading = documentFlags[0] == '1';
                    IsNeedConvolution = documentFlags[1] == '1';
                    IsNeedPrinting = documentFlags[2] == '1';
                }

                // The method is reset to No before parsing, so any string of up to three
                // characters leaves it at No. For example, "101" turns unloading and printing on,
                // turns convolution off and sets the method to No.
                SettlementAgentMethod = RSettlementAgentMetod.No;
                if (documentFlags.Length > 3)
                {
                    // int.Parse throws a FormatException when the character at position 3 is not a
                    // digit.
                    SettlementAgentMethod = (RSettlementAgentMetod)(int.Parse(Convert.ToString(documentFlags[3])));
                }

                if (documentFlags.Length > 4)
                {
                    // Strings of exactly four characters leave IsFormOnTheLastPass unchanged,
                    // since only the fifth position carries it.
                    IsFormOnTheLastPass = documentFlags[4] == '1';
                }
            }
        }

        /// <summary>
        /// Код формы печати.
        /// </summary>
        [RSavedProperty("T59DCFC")]
        public string PrintReportName
        {
            get
            {
                // While printing is off, the stored code is hidden and an empty string is saved to
                // T59DCFC. The stored code survives and reappears when printing is turned back on.
                if (!IsNeedPrinting)
                {
                    return String.Empty;
                }
                return m_ReportShortName ?? String.Empty;
            }
            set
            {
                m_ReportShortName = value;
                NotifyPropertyChanged(() => PrintReportName);
            }
        }

        /// <summary>
        /// Комментарии.
        /// </summary>
        [RSavedProperty("T59COMM")]
        [RValidateProperty]
        public string Comment
        {
            get { return m_Comment; }
            set
            {
                m_Comment = value;
                NotifyPropertyChanged(() => Comment);
            }
        }

        public override Object Clone()
        {
            var typicalWire = (RTypicalWire)base.Clone();
            // Any parsed condition that base.Clone copied is dropped. The copy then builds its own
            // ConditionFunction from its own Criteria on first access, so edits to that function
            // refresh the copy's Criteria rather than the original's.
            typicalWire._conditionFunction = null;
            return typicalWire;
        }

        /// <summary>
        /// Условие отбора в откомпилированном виде.
        /// </summary>
        [RSavedProperty("T59CRSW")]
        public string CompiledCriteria
        {
            // Never returns null; an unset value reads as empty, which is what VirtLoad's fallback
            // and VirtSave receive.
            get { return m_CompiledCondition ?? String.Empty; }
            internal set
            {
                m_CompiledCondition = value;
                NotifyPropertyChanged(() => CompiledCriteria);
            }
        }

        /// <summary>
        /// Условие отбора.
        /// </summary>
        [RValidateProperty]
        [RSavedProperty("T59COND")]
        public string Criteria
        {
            // Never returns null: an unset condition reads as empty, which is also what
            // RefreshCriteria produces when the function renders as "Empty".
            get { return m_Condition ?? String.Empty; }
            internal set
            {
                m_Condition = value;
                NotifyPropertyChanged(() => Criteria);
            }
        }
        /// <summary>
        /// Метод определения агента выполнени расчета.
        /// </summary>
        [RSavedProperty("T59OWNF")]
        private int SingleSettlmentAgent
        {
            // Yields 1 when the settlement agent method is anything other than its zero value,
            // else 0. It is read-only and saved as T59OWNF.
            get { return (int)SettlementAgentMethod != 0 ? 1 : 0; }
        }

        /// <summary>
        /// Символ дебетовой корреспонденции в национальной валюте.
        /// </summary>
        [RSavedProperty("T59DSYM")]
        public string DebitSymbolNationalCurrency
        {
            // Null reads back as empty, so VirtSave never passes null for this symbol; the three
            // other symbol properties follow the same rule.
            get { return _debitSymbolNationalCurrency ?? String.Empty; }
            set
            {
                _debitSymbolNationalCurrency = value;
                NotifyPropertyChanged(() => DebitSymbolNationalCurrency);
            }
        }

        /// <summary>
        /// Символ дебетовой корреспонденции в иностранной валюте.
        /// </summary>
        [RSavedProperty("T59DSYF")]
        public string DebitSymbolForeignCurrency
        {
            get { return _debitSymbolForeignCurrency ?? String.Empty; }
            set
            {
                _debitSymbolForeignCurrency = value;
                NotifyPropertyChanged(() => DebitSymbolForeignCurrency);
            }
        }

        /// <summary>
        /// Символ кредитовой корреспонденции в национальной валюте.
        /// </summary>
        [RSavedProperty("T59CSYM")]
        public string CreditSymbolNationalCurrency
        {
            get { return _creditSymbolNationalCurrency ?? String.Empty; }
            set
            {
                _creditSymbolNationalCurrency = value;
                NotifyPropertyChanged(() => CreditSymbolNationalCurrency);
            }
        }

        /// <summary>
        /// Символ кредитовой корреспонденции в иностранной валюте.
        /// </summary>
        [RSavedProperty("T59CSYF")]
        public string CreditSymbolForeignCurrency
        {
            get { return _creditSymbolForeignCurrency ?? String.Empty; }
            set
            {
                _creditSymbolForeignCurrency = value;
                NotifyPropertyChanged(() => CreditSymbolForeignCurrency);
            }
        }

        #region Копирование свойств проводки

        /// <summary>
        /// Копирует свойства из проводки.
        /// </summary>
        /// <param name="typicalWire">
        /// Типовая проводка, из которой выполняется копирование.
        /// </param>
        internal void Assign(RTypicalWire typicalWire)
        {
            // The source must be non-null; the ArgumentNullException names the parameter.
            if (typicalWire == null)
            {
                throw new ArgumentNullException("typicalWire");
            }

            // SetCondition runs first, so the source's Criteria and CompiledCriteria reflect any
            // edits made through its parsed ConditionFunction before they are copied. Those
            // strings are written on the source wire.
            SetCondition(typicalWire);
            Type typicalWireType = GetType();
            Type otherTypicalWireType = typicalWire.GetType();
            // Every instance property of this type, public or not, is matched by name on the
            // source with a case-insensitive lookup, read there when readable, and written here
            // when this property has a setter, private ones included. Setters run with their side
            // effects: packed properties such as ValueDateExpression and DocumentFlags reset and
            // re-parse state. Reading the source's getters may trigger lazy lookups.
            PropertyInfo[] properties = typicalWireType.GetProperties(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            for (int i = 0; i < properties.Length; i++)
            {
                PropertyInfo otherProperty = otherTypicalWireType.GetProperty(
                    properties[i].Name,
                    BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (otherProperty != null && otherProperty.CanRead)
                {
                    object value = otherProperty.GetValue(typicalWire, null);
                    if (properties[i].CanWrite)
                    {
                        properties[i].SetValue(this, value, null);
                    }
                }
            }
            // The parsed function is discarded after the copy, so the next ConditionFunction read
            // parses the copied Criteria afresh.
            _conditionFunction = null;

            // Both condition strings are set again after the reflection loop, so the source's
            // values are the final ones. ConditionFunction is then announced as changed so that
            // bound editors pick up the rebuilt function.
            Criteria = typicalWire.Criteria;
            CompiledCriteria = typicalWire.CompiledCriteria;
            RaisePropertyChanged(() => ConditionFunction);
        }

        private static void SetCondition(RTypicalWire typicalWire)
        {
            // Nothing is recomputed when the wire has never built its parsed function; its
            // Criteria and CompiledCriteria strings are then kept as they are.
            if (typicalWire._conditionFunction == null)
            {
                return;
            }

            string typicalWireCompiledCriteria;
            // The condition lives in argument 0 of the root And function. With no argument the
            // compiled form is empty; otherwise argument 0 is rendered as C# 3.0 text.
            if (typicalWire.ConditionFunction.Arguments.Count == 0)
            {
                typicalWireCompiledCriteria = String.Empty;
            }
            else
            {
                typicalWireCompiledCriteria = typicalWire.ConditionFunction.Arguments[0].GetExpression(null, LanguagesOfScript.Csharp30, false);
            }

            // A condition that renders as "True" selects everything and is stored as empty.
            if (typicalWireCompiledCriteria == "True")
            {
                typicalWireCompiledCriteria = String.Empty;
            }
            // The compiled form is stored after passing through BaseParser.TrimBasket with '(' and
            // ')'.
            typicalWire.CompiledCriteria = BaseParser.TrimBasket(typicalWireCompiledCriteria, '(', ')');

            // When a compiled form remains, Criteria receives argument 0 rendered again in the
            // LanguagesOfScript.All form. Otherwise Criteria receives the C# string from above,
            // which is empty in the no-argument and "True" cases.
            if (!String.IsNullOrWhiteSpace(typicalWire.CompiledCriteria))
            {
                typicalWireCompiledCriteria = typicalWire.ConditionFunction.Arguments[0].GetExpression(null, LanguagesOfScript.All, false);
            }
            typicalWire.Criteria = typicalWireCompiledCriteria;
        }

        #endregion

        /// <summary>
        /// Выполняет загрузку проводки из базы данных.
        /// Для каждого типового документа реализуется индивидуально.
        /// </summary>
        /// <param name="row">
        /// Запись с данными.
        /// </param>
        protected override void VirtLoad(IDataRecord row)
        {
            // Установка свойства T59UNUM: ID проводки
            ID = Convert.ToInt64(row["T59UNUM"]);

            // Установка свойства T59DNUM: Числовой код проводки (колонка 1)
            DocumentNumber = Convert.ToInt32(row["T59DNUM"]);

            // Установка свойства T59FHTP: Проведенный документ
            object accountingDocumentID = row["T59FHTP"];
            // DBNull leaves the document ID at its current value, 0 for a freshly constructed
            // wire, which AccountingTransactionDocument treats as no document. The account and sum
            // columns that follow are stored as raw names through private setters, and their
            // objects are looked up only when read.
            if (accountingDocumentID != DBNull.Value)
            {
                AccountngDocumentID = Convert.ToInt64(accountingDocumentID);
            }

            //T59SCHC: Бухгалтерская проводка в схеме
            // Данная колонка перестала быть референсной

            // Установка свойства m_DebitAccount: Дебетуемый рабочий счет
            DebitAccountName = Convert.ToString(row["T59DAGN"]);

            // Установка свойства m_DebitSumm: Искомая переменная бухсумм для дебитового оборота
            DebitSummName = Convert.ToString(row["T59DSMT"]);

            // Установка свойства m_CreditAccount: Кредитуемый рабочий счет
            CreditAccountName = Convert.ToString(row["T59CAGN"]);

            // Установка свойства m_CreditSumm: Искомая переменная бухсумм для кредитового оборота
            CreditSummName = Convert.ToString(row["T59CSMT"]);

            // Установка свойства m_AppropriateSummSignCondition: Признак подходящего знака суммовых показателей
            AppropriateSummSignCondition = (AppropriateSummSignCondition)Convert.ToInt32(row["T59SIGN"]);

            // T59VALD: Источник вычисления даты проведения, доп. реквизит и сдвиг даты
            ValueDateExpression = Convert.ToString(row["T59VALD"]);

            // T59ASST: Метод вычисления назначения платежа
            // Установка свойств m_AssignmentEvaluationMethod и m_AssignmentExpression
            AssignmentExpr = Convert.ToString(row["T59ASST"]);

            // T59SASS: Метод вычисления назначения платежа для проводки-своднтка
            // Установка свойств m_SvodAssignmentEvaluationMethod и m_SvodAssignmentExpression
            SvodAssignmentExpr = Convert.ToString(row["T59SASS"]);

            // T59ECCT: Метод вычисления экономического содержания
            // Установка свойств m_EconomicContentEvaluationMethod и m_EconomicContentExpression
            EconomicContentExpr = Convert.ToString(row["T59ECCT"]);

            // T59RAGN: Рабочий счет по положительным курсовым разницам
            // Установка свойства m_RatePlusAccount
            RatePlusAccountName = Convert.ToString(row["T59RAGN"]);

            // T59RAGM: Рабочий счет по отрицательным курсовым разницам
            // Установка свойства m_RateMinusAccount
            RateMinusAccountName = Convert.ToString(row["T59RAGM"]);

            // Установка свойства m_DifferenceSumm: Искомый суммовой показатель референсной суммы
            DifferenceSummName = Convert.ToString(row["T59DIFF"]);

            // Установка свойства m_ConversionRateSumma: Искомый суммовой показатель, в который записывается кросс-курс (сумма в нац.валюте) в момент формирования проводки
            ConversionRateSummaName = Convert.ToString(row["T59CNRT"]);

            //T59DFLG: Набор флажков проводки
            //Установка свойств в соответствии с флажками:
            // m_NeedUnloading: Признак необходимости выгрузки
            // m_NeedConvolution: Признак необходимости конвертации
            // m_NeedPrint: Признак необходимости печати
            // m_SettlementAgentMethod: Метод определения агента выполнени расчета
            DocumentFlags = Convert.ToString(row["T59DFLG"]);

            // T59DCFC: Код формы печати
            // Установка свойства m_ReportShortName
            PrintReportName = Convert.ToString(row["T59DCFC"]);

            // T59COMM: Комментарий
            // Установка свойства m_Comment
            Comment = Convert.ToString(row["T59COMM"]);

            // T59CRSW: Условие отбора в откомпилированном виде
            // Установка свойства m_CompiledCondition
            CompiledCriteria = Convert.ToString(row["T59CRSW"]);

            // Установка свойства m_Condition
            Criteria = Convert.ToString(row["T59COND"]);
            // A blank T59COND falls back to the compiled text, so rows that carry only T59CRSW
            // still show and parse a condition.
            if (String.IsNullOrWhiteSpace(Criteria))
            {
                Criteria = CompiledCriteria;
            }

            //T59POST: Корреспонденция схем (проводки классификаторного счета)
            //Данный механизм не поддерживается подсистемой Банк. учет формируемых операций. Колонка не используется.

            //T59SCF: Код контекста правила ТI2 (в КУЛЕ)
            //Данный механизм не поддерживается подсистемой Банк. учет формируемых операций. Колонка не используется.

            // T59DSYM: Символ дебетовой корреспонденции в национальной валюте
            // Установка свойства _debitSymbolNationalCurrency
            DebitSymbolNationalCurrency = Convert.ToString(row["T59DSYM"]);

            // T59DSYF: Символ дебетовой корреспонденции в иностранной валюте
            // Установка свойства _debitSymbolForeignCurrency
            DebitSymbolForeignCurrency = Convert.ToString(row["T59DSYF"]);

            // T59CSYM: Символ кредитовой корреспонденции в национальной валюте
            // Установка свойства _creditSymbolNationalCurrency
            CreditSymbolNationalCurrency = Convert.ToString(row["T59CSYM"]);

            // T59CSYF: Символ кредитовой корреспонденции в иностранной валюте
            // Установка свойства _creditSymbolForeignCurrency
            CreditSymbolForeignCurrency = Convert.ToString(row["T59CSYF"]);

            // Runs last, after every column has been applied, so SetDinProp receives the fully
            // loaded wire. It is skipped outside edit mode.
            if (IsEditMode)
            {
                SavedPropColl.SetDinProp(this);
            }
        }

        /// <summary>
        /// Выполняет удаление проводки.
        /// Для каждого типового документа реализуется индивидуально.
        /// </summary>
        /// <param name="provider">
        /// Провайдер сохранения.
        /// </param>
        protected override void VirtDelete(IRSaveProvider provider)
        {
            // The delete is keyed by the owning scheme's BalanceBaseID and this wire's ID; an
            // unsaved wire with ID 0 is passed as it is.
            var deleteService = new QUARATOR.Business.Financial.Internal.Service.RTypicalWireDeleteService
            {
                TypicalDocumentID = FinancialAccountingSxema.BalanceBaseID,
                TemplateID = ID
            };
            deleteService.Execute(provider);
        }

        /// <summary>
        /// Выполняет сохранение проводки в БД.
        /// Для каждого типового документа реализуется индивидуально.
        /// </summary>
        /// <param name="provider">
        /// Провайдер сохранения.
        /// </param>
        protected override void VirtSave(IRSaveProvider provider)
        {
            // Unchanged wires are not written. Wires loaded from XML always go through the insert
            // service, even when they are not new.
            if (New || Changed || IsLoadedFromXml)
            {
                QUARATOR.Business.Financial.Internal.Service.RTypicalWireInsertService saveService = null;
                if (New || IsLoadedFromXml)
                {
                    saveService = new QUARATOR.Business.Financial.Internal.Service.RTypicalWireInsertService();
                    // A new wire without an ID gets the next template ID from the scheme's wire
                    // collection before anything is written. An ID that is already set, for
                    // example one copied by Assign, is kept.
                    if (ID == 0)
                    {
                        ID = FinancialAccountingSxema.TypicalWireCollection.GetNextTemplateID();
                    }
                }
                else
                {
                    // The update service is held in an insert-service variable, so both services
                    // receive the same set of values below.
                    saveService = new QUARATOR.Business.Financial.Internal.Service.RTypicalWireUpdateService();
                }

                // Refreshes Criteria and CompiledCriteria from the parsed ConditionFunction, if
                // one was built, before both strings are handed to the service below.
                SetCondition(this);

                saveService.TypicalDocumentID = FinancialAccountingSxema.BalanceBaseID;

                // The row is identified by the scheme's BalanceBaseID together with this ID.
                saveService.TemplateID = ID;
                // Установка свойства T59DNUM: Числовой код проводки (колонка 1)
                saveService.DocumentNumber = DocumentNumber;
                // Установка свойства T59FHTP: Проведенный документ
                saveService.AccountngDocumentID = AccountngDocumentID;


                //T59SCHC: Бухгалтерская проводка в схеме
                // Данная колонка перестала быть референсной

                // Установка свойства m_AppropriateSummSignCondition: Признак подходящего знака суммовых показателей
                saveService.AppropriatSummSignCondition = (int)AppropriateSummSignCondition;

                // Установка свойства m_DebitAccount: Дебетуемый рабочий счет
                saveService.DebitAccountName = DebitAccountName;

                // Установка свойства m_DebitSumm: Искомая переменная бухсумм для дебитового оборота
                saveService.DebitSummName = DebitSummName;

                // Установка свойства m_CreditAccount: Кредитуемый рабочий счет
                saveService.CreditAccountName = CreditAccountName;

                // Установка свойства m_CreditSumm: Искомая переменная бухсумм для кредитового оборота
                saveService.CreditSummName = CreditSummName;

                // Установка свойства m_Condition
                saveService.CompiledCriteria = CompiledCriteria;
                // Both the compiled and the readable condition are written; the readable one is
                // what VirtLoad prefers when reading the row back.
                saveService.Criteria = Criteria;

                // T59VALD: Источник вычисления даты проведения, доп. реквизит и сдвиг даты
                saveService.ValueDateExpression = ValueDateExpression;

                // T59ASST: Метод вычисления назначения платежа
                // Установка свойств m_AssignmentEvaluationMethod и m_AssignmentExpression
                saveService.AssignmentExprression = AssignmentExpr;

                // T59SASS: Метод вычисления назначения платежа для проводки-своднтка
                // Установка свойств m_SvodAssignmentEvaluationMethod и m_SvodAssignmentExpression
                saveService.SvodAssignmentExprression = SvodAssignmentExpr;

                // T59ECCT: Метод вычисления экономического содержания
                // Установка свойств m_EconomicContentEvaluationMethod и m_EconomicContentExpression
                saveService.EconomicContentExpression = EconomicContentExpr;

                // T59RAGN: Рабочий счет по положительным курсовым разницам
                // Установка свойства m_RatePlusAccount
                saveService.RatePlusAccountName = RatePlusAccountName;

                // T59RAGM: Рабочий счет по отрицательным курсовым разницам
                // Установка свойства m_RateMinusAccount
                saveService.RateMinusAccountName = RateMinusAccountName;

                // Установка свойства m_DifferenceSumm: Искомый суммовой показатель референсной суммы
                saveService.DifferenceSummName = DifferenceSummName;

                // Установка свойства m_ConversionRateSumma: Искомый суммовой показатель, в который записывается кросс-курс (сумма в нац.валюте) в момент формирования проводки
                saveService.ConversionRateSummaName = ConversionRateSummaName;

                //T59DFLG: Набор флажков проводки
                //Установка свойств в соответствии с флажками:
                // m_NeedUnloading: Признак необходимости выгрузки
                // m_NeedConvolution: Признак необходимости конвертации
                // m_NeedPrint: Признак необходимости печати
                // m_SettlementAgentMethod: Метод определения агента выполнени расчета
                saveService.DocumentFlags = DocumentFlags;

                // T59DCFC: Код формы печати
                // Установка свойства m_ReportShortName
                saveService.PrintReportName = PrintReportName;

                // T59COMM: Комментарий
                // Установка свойства m_Comment
                saveService.Comment = Comment;
                
                // T59DSYM: Символ дебетовой корреспонденции в национальной валюте
                // Установка свойства _debitSymbolNationalCurrency
                saveService.DebitSymbolNationalCurrency = DebitSymbolNationalCurrency;

                // T59DSYF: Символ дебетовой корреспонденции в иностранной валюте
                // Установка свойства _debitSymbolForeignCurrency
                saveService.DebitSymbolForeignCurrency = DebitSymbolForeignCurrency;

                // T59CSYM: Символ кредитовой корреспонденции в национальной валюте
                // Установка свойства _creditSymbolNationalCurrency
                saveService.CreditSymbolNationalCurrency = CreditSymbolNationalCurrency;

                // T59CSYF: Символ кредитовой корреспонденции в иностранной валюте
                // Установка свойства _creditSymbolForeignCurrency
                saveService.CreditSymbolForeignCurrency = CreditSymbolForeignCurrency;

                // The values above come through the packing and gated getters, so hidden settings
                // are written as empty or left out: rate accounts without a difference sum, a
                // print code while printing is off, or a document field under another date method.
                saveService.Execute(provider);
            }
        }

        /// <summary>
        /// Проверяет изменилась ли строка проводки
        /// </summary>
        /// <returns>
        /// Признак того, что строка проводки изменилась.
        /// </returns>
        protected override bool IsChanged()
        {
            // Besides the base change tracking, a wire whose cached assignment template is marked
            // deleted counts as changed, so it is saved again. Only an already resolved
            // m_AssignmentTemplate is checked, not the svod or economic-content templates.
            var changed = base.IsChanged();
            if (!changed && m_AssignmentTemplate != null)
            {
                changed = m_AssignmentTemplate.Deleted;
            }
            return changed;
        }

        /// <summary>
        /// Выполняет проверку на корректность значение свойства объекта.
        /// </summary>
        /// <param name="propName">
        /// Свойство для проверки на ошибки.
        /// </param>
        /// <param name="propValue">
        /// Новое значение.
        /// </param>
        /// <returns>
        /// Коллекция сообщений об ошибках.
        /// </returns>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            var result = base.VirtCheckValue(propName, propValue);
            // The checks below apply only to rows that are not deleted and carry a positive
            // document ID. Separator rows and rows without a document get only the base result.
            if (!Deleted && IsRealWire)
            {
                // Messages are prefixed with the wire number; for example, DocumentNumber 7 gives
                // "Проводка 7: ...".
                string senderName = String.Format("Проводка {0}", Convert.ToInt32(DocumentNumber));

                #region Назначение

                // Property names are compared case-insensitively, and this check runs for either
                // the template or its name. Under the Template method a missing or deleted
                // template is an error; other methods are not checked.
                if (String.Compare(propName, GetPropertyName(() => AssignmentTemplate), true) == 0 ||
                    String.Compare(propName, GetPropertyName(() => AssignmentTemplateName), true) == 0)
                {
                    switch (AssignmentEvaluationMethod)
                    {
                        case AssignmentEvaluationMethod.Template:

                            IAssignmentTemplate assignmentTemplate = AssignmentTemplate;
                            if (assignmentTemplate == null || (assignmentTemplate != null && assignmentTemplate.Deleted))
                            {
                                result.Add(new RError("TEXT", String.Format("{0}: {1}", senderName, "Не задан шаблон назначения")));
                            }
                            break;
                    }
                }

                #endregion

                #region Пояснение

                if (String.Compare(propName, GetPropertyName(() => Comment), true) == 0)
                {
                    // A blank comment is only a warning, and it is judged by the incoming value,
                    // not by the stored Comment.
                    string propValueStr = Convert.ToString(propValue);
                    if (String.IsNullOrWhiteSpace(propValueStr))
                    {
                        result.Add(new RWarning("TEXT", String.Format("{0}: {1}", senderName, "Не задан комментарий")));
                    }
                }

                #endregion

                #region Проверка дебитового счета

                if (String.Compare(propName, GetPropertyName(() => DebitAccount), true) == 0)
                {
                    // The debit account is judged by its current name view, so a loaded name that
                    // has not been resolved yet still passes. Only an empty or whitespace name is
                    // an error.
                    string debitAccountName = Convert.ToString(DebitAccountName);
                    if (String.IsNullOrWhiteSpace(debitAccountName))
                    {
                        result.Add(new RError("TEXT", String.Format("{0}: {1}", senderName, "Не задан счет по дебету")));
                    }
                }

                #endregion

                #region Проверка дебитовой суммы

                if (String.Compare(propName, GetPropertyName(() => DebitSumm), true) == 0 ||
                    String.Compare(propName, GetPropertyName(() => DebitSummName), true) == 0)
                {
                    // Runs for both DebitSumm and DebitSummName; an empty name is an error.
                    string debitSummName = Convert.ToString(DebitSummName);
                    if (String.IsNullOrWhiteSpace(debitSummName))
                    {
                        result.Add(new RError("TEXT", String.Format("{0}: {1}", senderName, "Не задана сумма по дебету")));
                    }
                }

                #endregion

                #region Проверка кредитного счета

                if (String.Compare(propName, GetPropertyName(() => CreditAccount), true) == 0)
                {
                    // Only CreditAccount triggers this check, not CreditAccountName. There is no
                    // matching check for the credit sum.
                    string creditAccountName = Convert.ToString(CreditAccountName);
                    if (String.IsNullOrWhiteSpace(creditAccountName))
                    {
                        result.Add(new RError("TEXT", String.Format("{0}: {1}", senderName, "Не задан счет по кредиту")));
                    }
                }

                #endregion

                #region Проверка выражения для условия отбора

                // Runs only when the stored Criteria is not blank. The incoming value is parsed
                // against the condition function's variables, and each parse error becomes a
                // warning rather than an error. Reading ConditionFunction may first build the
                // parsed function from Criteria.
                if (String.Compare(propName, GetPropertyName(() => Criteria), true) == 0 && !String.IsNullOrWhiteSpace(Criteria))
                {
                    var errors = new ObservableCollection<TextConditionError>();
                    ParseManager.Parse(propValue.ToString(), ConditionFunction.AvailableVariables, errors, null);
                    foreach (TextConditionError err in errors)
                    {
                        result.Add(new RWarning("TEXT", String.Format("{0}: {1}", senderName, "ошибка разбора " + Criteria + " " + err.ErrorDescription)));
                    }
                }

                #endregion
            }

            return result;
        }

        /// <summary>
        /// Проводка.
        /// </summary>
        public RTypicalAccountingTransactionDocument AccountingTransactionDocument
        {
            get
            {
                // Resolves and caches under SyncObject with the same double-checked pattern as the
                // templates.
                RTypicalAccountingTransactionDocument result = m_AccountingTransactionDocument;
                if (result == null)
                {
                    bool lockTaken = false;
                    try
                    {
                        Monitor.Enter(SyncObject, ref lockTaken);
                        result = m_AccountingTransactionDocument;
                        if (result == null)
                        {
                            // ID 0 maps to the shared Empty document, and a positive ID loads
                            // through RBusinessObjectFactory. A negative ID such as the
                            // separator's -1 gives null, so nothing is cached and each read
                            // repeats the check.
                            if (AccountngDocumentID == 0)
                            {
                                result = RTypicalAccountingTransactionDocument.Empty;
                            }
                            else if (AccountngDocumentID > 0)
                            {
                                result = RBusinessObjectFactory.Current.GetObject<RTypicalAccountingTransactionDocument>(AccountngDocumentID);
                            }
                            m_AccountingTransactionDocument = result;
                        }
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            Monitor.Exit(SyncObject);
                        }
                    }
                }
                return result;
            }
            set
            {
                // Setting a document also sets the ID (0 for null) and replaces the cache.
                // IsSeparator and IsRealWire are notified because both are computed from that ID.
                // Assigning null leaves the cache empty, so the next read yields Empty.
                AccountngDocumentID = value != null ? (long)value.ID : 0;
                m_AccountingTransactionDocument = value;
                NotifyPropertyChanged(() => AccountingTransactionDocument);
                NotifyPropertyChanged(() => IsSeparator);
                NotifyPropertyChanged(() => IsRealWire);
            }
        }

        public RFunction ConditionFunction
        {
            get
            {
                // Built on first access: an And root with the scheme's available functions and
                // variables, with argument 0 replaced by the parsed Criteria. Parse errors are
                // collected but not reported here; VirtCheckValue reports them separately. With a
                // blank Criteria the root keeps its initial arguments.
                if (_conditionFunction == null)
                {
                    ICollection<IVariableDescription> availableVariables = ((IConditionBuilderDataProvider)FinancialAccountingSxema).AvailableVariables;
                    _conditionFunction = RFunction.CreateFunction(RBaseFunction.GetFunction("And", true));
                    _conditionFunction.AvailableFunctions = ((IConditionBuilderDataProvider)FinancialAccountingSxema).AvailableFunctions;
                    _conditionFunction.AvailableVariables = availableVariables;

                    var errors = new ObservableCollection<TextConditionError>();
                    if (!String.IsNullOrWhiteSpace(Criteria))
                    {
                        RVariable condition = ParseManager.Parse(Criteria, availableVariables, errors, _conditionFunction);
                        _conditionFunction.ReplaceArg(condition, 0, true);
                    }
                    (_conditionFunction).PropertyChanged += ConditionOnPropertyChanged;
                }
                return _conditionFunction;
            }
        }

        private void ConditionOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Only changes to the function's UniversalExperssion text are written back to
            // Criteria; other property changes on the function are ignored.
            if (propertyChangedEventArgs.PropertyName == "UniversalExperssion")
            {
                RefreshCriteria();
            }
        }

        internal void RefreshCriteria()
        {
            // Does nothing before ConditionFunction has been built. An "Empty" result means no
            // condition and is stored as null, which Criteria reads back as an empty string.
            if (_conditionFunction != null)
            {
                string result = BaseParser.TrimBasket(_conditionFunction.UniversalExperssion, '(', ')');
                if (result == "Empty")
                {
                    result = null;
                }
                Criteria = result;
            }
        }

        /// <summary>
        /// Определяет равенство двух объектов языка УБП.
        /// </summary>
        /// <param name="obj">
        /// Объект для сравнения с текущим объектом.
        /// </param>
        /// <returns>
        /// <b>True</b> - объекты равны, иначе - <b>False</b>
        /// </returns>
        public override bool SimpleEquals(object obj)
        {
            // Two wires of the same runtime type with equal DocumentNumber are treated as equal
            // regardless of their other settings. With different numbers the result falls back to
            // base.Equals, and a null or a different type gives false.
            var result = false;
            if (obj != null && GetType() == obj.GetType())
            {
                RTypicalWire otherObject = obj as RTypicalWire;
                if (DocumentNumber == otherObject.DocumentNumber)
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
}
