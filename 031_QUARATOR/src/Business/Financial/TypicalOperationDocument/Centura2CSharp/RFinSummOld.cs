/*
 * Describes one sum of a posting scheme as read by FINANCIALSHEMA.GetTypicalSummas: its name,
 * comment, formula text, base flag and two calculation methods. VirtLoad fills the fields straight
 * from the T60 columns and chooses defaults for null ones. VirtSave sends an insert or an update
 * service keyed by name, and VirtDelete removes the row by its old name under the scheme's
 * BalanceBaseID. Through IVariableDescription the sum appears as a plain variable in its own
 * group.
 */
using System;
using System.Collections.Generic;
using System.Data;
using QUARATOR.Business.Core;
using QUARATOR.Business.Financial.Internal.Service;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Financial.OperationDocuments;
using QUARATOR.TypeManager;
using QUARATOR.TypeManager.Common;

namespace QUARATOR.Business.Financial.TypicalOperationDocument.Centura2CSharp
{
    /// <summary>
    /// Учетная цена (сумма) схемы разложения: строка, которую читает
    /// FINANCIALSHEMA.GetTypicalSummas. Шаблоны схемы ссылаются на сумму по её имени. The sum is
    /// saved and deleted by that name too (FINANCIALSHEMA.TypicalSumma_Insert, _Update, _Delete).
    /// </summary>
    [RSavedClassProperty("T60SMNM", "T60SMNM", "Name")]
    internal class RFinSummOld : RFinancialAccountingSxemaChildObject, IVariableDescription
    {
        private static RFinSummOld m_Empty;

        private decimal m_ID;
        private string m_Comment;
        private string m_Formula;
        private bool m_IsBase;

        public RFinSummOld(RFinancialAccountingSxema baseDocument)
            : base(baseDocument)
        {
        }

        /// <summary>
        /// Пустая сумма для списков выбора
        /// </summary>
        public static RFinSummOld Empty
        {
            // Created once on first use with a null base document, then the same instance is
            // returned to every caller.
            get { return m_Empty ?? (m_Empty = new RFinSummOld(null)); }
        }

        #region Свойства

        [RSavedProperty("T60SMAS")]
        public string Comment
        {
            get { return m_Comment; }
            set
            {
                m_Comment = value;
                RaisePropertyChanged(() => Comment);
            }
        }

        /// <summary>
        /// Выражение, по которому вычисляется сумма
        /// </summary>
        [RSavedProperty("T60SMFR")]
        public string Formula
        {
            get { return m_Formula; }
            set
            {
                m_Formula = value;
                RaisePropertyChanged(() => Formula);
            }
        }

        /// <summary>
        /// Базовая сумма: в списке стоит первой
        /// </summary>
        public bool IsBase
        {
            get { return m_IsBase; }
            set
            {
                m_IsBase = value;
                RaisePropertyChanged(() => IsBase);
            }
        }

        /// <summary>
        /// How the sum is calculated; saved as the sum's flags
        /// </summary>
        [RSavedProperty("T60SMFL")]
        public RSummCalculationMethod CalculationMethod { get; set; }

        /// <summary>
        /// How the currency of the sum is found
        /// </summary>
        [RSavedProperty("T60CRMT")]
        public RSummCurrencyCalculationMethod CurrencyCalculationMethod { get; set; }

        /// <summary>
        /// The sum is a coefficient: its currency method is Coefficient
        /// </summary>
        public bool IsCurrencyCalculationMethodCoefficient
        {
            get { return CurrencyCalculationMethod == RSummCurrencyCalculationMethod.Coefficient; }
        }

        #endregion

        protected override void VirtLoad(IDataRecord row)
        {
            object value = row["T60ASID"];
            if (value != DBNull.Value)
            {
                m_ID = Convert.ToDecimal(value);
            }
            value = row["T60SMNM"];
            // SetName is used instead of a property setter, and a null column gives a null name.
            SetName(value == DBNull.Value ? null : value.ToString());
            value = row["T60SMAS"];
            m_Comment = value == DBNull.Value ? null : value.ToString();
            value = row["T60SMFR"];
            m_Formula = value == DBNull.Value ? null : value.ToString();
            value = row["T60BASE"];
            // Any non-zero value marks the base sum; a null column means not base.
            m_IsBase = value != DBNull.Value && Convert.ToDecimal(value) != 0;
            value = row["T60SMFL"];
            // A null T60SMFL falls back to the Formula method; other values are cast without
            // checking that they name a member.
            CalculationMethod = value == DBNull.Value ? RSummCalculationMethod.Formula : (RSummCalculationMethod)Convert.ToInt32(value);
            value = row["T60CRMT"];
            // A null T60CRMT gives None, so IsCurrencyCalculationMethodCoefficient is false for
            // such a row.
            CurrencyCalculationMethod = value == DBNull.Value ? RSummCurrencyCalculationMethod.None : (RSummCurrencyCalculationMethod)Convert.ToInt32(value);
            if (this.IsEditMode)
            {
                this.SavedPropColl.SetDinProp(this);
            }
        }

        protected override void VirtDelete(IRSaveProvider provider)
        {
            // The row is found by OldName, so a sum that was renamed and then deleted is still
            // matched by the name it was stored under.
            new RTypicalSummaDeleteService { TypicalDocumentID = FinancialAccountingSxema.BalanceBaseID, Name = OldName }.Execute(provider);
        }

        protected override void VirtSave(IRSaveProvider provider)
        {
            // Deleted is not checked here; removal goes through VirtDelete.
            if (New || Changed || IsLoadedFromXml)
            {
                // The update service fits an insert-service variable, so it derives from it. A sum
                // loaded from XML is inserted like a new one, and an update finds the row by
                // OldName, so a rename changes the existing row.
                RTypicalSummaInsertService service = New || IsLoadedFromXml ? new RTypicalSummaInsertService() : new RTypicalSummaUpdateService { OldName = OldName };
                service.TypicalDocumentID = FinancialAccountingSxema.BalanceBaseID;
                service.Name = Name;
                service.Comment = Comment;
                service.SummFormula = Formula;
                // Both methods are sent as the text of their integer enum values; a method whose
                // value is 3 is sent as "3".
                service.SummFlags = ((int)CalculationMethod).ToString();
                service.CurrencyMethodFormula = ((int)CurrencyCalculationMethod).ToString();
                service.Execute(provider);
            }
        }

        #region IVariableDescription

        private string m_GroupName = "Суммы схемы разложения";

        public string GroupName { get { return m_GroupName; } set { m_GroupName = value; } }

        public ICollection<IVariableDescription> StructureElements
        {
            get { return null; }
        }

        public string Description
        {
            get { return Comment; }
        }

        public IDomain Domain
        {
            get { return RDomainPull.GetDomain(24); }
        }

        public ICollection<IExecutingExpression> Expressions
        {
            get { return null; }
        }

        public bool IsComparableWith(INamedValueDescription namedValueDescription)
        {
            // False for a variable with the same name, which includes the sum itself, and for the
            // object domain; otherwise the domains decide.
            if (namedValueDescription.Name == this.Name || namedValueDescription.Domain == RDomainPull.ObjectDomain)
                return false;
            return namedValueDescription.Domain.IsComparableWith(this.Domain);
        }

        public INamedValueCollection GetPossibleValues(ICollection<INamedValue> parameters)
        {
            return null;
        }

        public bool HasPossibleValues
        {
            get { return false; }
        }

        public INamedValueCollection PossibleValues
        {
            get { return null; }
        }

        #endregion
    }
}
