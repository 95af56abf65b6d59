/*
 * Keeps numeric type identifiers as public decimal constants, and most of them also have a
 * read-only property that returns the constant. The instance properties return these same
 * constants, so an instance carries no state of its own, and ElementAccountingPlanId is static. In
 * the shown code, RAnalyticalSign and RAnalyticalSignGroup set their TypeID from these constants.
 * RAnalyticalSingGroupsList compares an event's object type against the group constant to decide
 * when its name cache is stale.
 */
using QUARATOR.Core;
namespace QUARATOR.AnalyticalSign.Models
{
    public class ABSDataTypes
    {
        /// <summary>
        /// This property is static, so it can be read without an instance. It returns the
        /// m_ElementAccountingPlanTypeId constant declared below.
        /// </summary>
        public static decimal ElementAccountingPlanId
        {
            get
            {
                return m_ElementAccountingPlanTypeId;
            }
        }

        /// <summary>
        /// Because these are const, their values are copied at compile time into every assembly
        /// that reads the field directly. If a value changes, those callers must be rebuilt.
        /// Callers that go through the properties read the value compiled into this assembly.
        /// </summary>
        public const decimal m_ElementAccountingPlanTypeId = 940;
        public const decimal m_RegisterMetricTypeId = 761;

        public decimal SyntheticAccountConstTypeId
        {
            get
            {
                return m_SyntheticAccountConstTypeId;
            }
        }

        public decimal ElementaryAccountConstTypeId
        {
            get
            {
                return m_ElementaryAccountConstTypeId;
            }
        }

        public decimal AccountRegisterConstTypeId
        {
            get
            {
                return m_AccountRegisterConstTypeId;
            }
        }

        public decimal AccountRegisterAccumulatorConstTypeId
        {
            get
            {
                return m_AccountRegisterAccumulatorConstTypeId;
            }
        }

        public decimal CorrespondenceGroupConstTypeId
        {
            get
            {
                return m_CorrespondenceGroupConstTypeId;
            }
        }

        public decimal CorrespondenceConstTypeId
        {
            get
            {
                return m_CorrespondenceConstTypeId;
            }
        }

        public decimal MetricConstTypeId
        {
            get
            {
                return m_MetricConstTypeId;
            }
        }

        /// <summary>
        /// RAnalyticalSign.Initialize casts m_AbstractAnaliticalSignConstTypeId to long for TypeID,
        /// and RAnalyticalSignGroup does the same with m_AnaliticalSignsGroupConstTypeId. These
        /// values must therefore stay whole numbers within the range of long.
        /// </summary>
        public const decimal m_SyntheticAccountConstTypeId = 10002;
        public const decimal m_ElementaryAccountConstTypeId = 10003;
        public const decimal m_AccountRegisterConstTypeId = 10004;
        public const decimal m_AccountRegisterAccumulatorConstTypeId = 10005;
        public const decimal m_PocketAccountDocumentAccountConstTypeId = 10007;
        public const decimal m_PocketAccountDocumentDocumentConstTypeId = 10008;
        public const decimal m_MetricConstTypeId = 10009;
        public const decimal m_AccountingDocumentConstTypeId = 10010;
        public const decimal m_CorrespondenceGroupConstTypeId = 10011;
        public const decimal m_CorrespondenceConstTypeId = 10012;
        /// <summary>
        /// RAnalyticalSingGroupsList.OnEventHandler compares an event's ObjectType with this value.
        /// It must equal the TypeID that RAnalyticalSignGroup gives its objects, which holds
        /// because both read this same constant.
        /// </summary>
        public const decimal m_AnaliticalSignsGroupConstTypeId = 10013;
        public const decimal m_AbstractAnaliticalSignConstTypeId = 10014;
        public const decimal m_AccountDocumentAnaliticalSignConstTypeId = 10015;
        public const decimal m_AccountAnaliticalSignConstTypeId = 10016;
        public const decimal m_CorrespondenceAnaliticalSignConstTypeId = 10017;
        public const decimal m_NamedListOfChoiceConstTypeId = 10019;
        public const decimal m_AnaliticalSignValueConstTypeId = 10020;

        public decimal AbstractAnalyticalSignTypeId
        {
            get
            {
                return m_AbstractAnaliticalSignConstTypeId;
            }
        }

        public decimal AccountAnalyticalSignTypeId
        {
            get
            {
                return m_AccountAnaliticalSignConstTypeId;
            }
        }

        public decimal AccountDocumentAnalyticalSignTypeId
        {
            get
            {
                return m_AccountDocumentAnaliticalSignConstTypeId;
            }
        }

        public decimal CorrespondenceAnalyticalSignTypeId
        {
            get
            {
                return m_CorrespondenceAnaliticalSignConstTypeId;
            }
        }

        public decimal AnalyticalSignValueTypeId
        {
            get
            {
                return m_AnaliticalSignValueConstTypeId;
            }
        }

        public const decimal m_AccumOnDateId = 10024;
        public const decimal m_AccountingBalanceGroup = 10026;
        public const decimal m_AccountingBalance = 10028;

        public decimal AccumOnDateId
        {
            get
            {
                return m_AccumOnDateId;
            }
        }

        public decimal AccountingBalanceGroup
        {
            get
            {
                return m_AccountingBalanceGroup;
            }
        }

        public decimal AccountingBalance
        {
            get
            {
                return m_AccountingBalance;
            }
        }

        #region "Переменные из Входомого процессинга"

        public decimal ReportDescriptionTypeId
        {
            get
            {
                return m_ReportDescriptionTypeId;
            }
        }

        public const decimal m_ReportDescriptionTypeId = 10057;

        #endregion
    }
}
