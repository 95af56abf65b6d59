/*
 * Models one account of a posting scheme (a T67 row): its name, comment, tree ID and the formula
 * that holds the ways to find the account. VirtLoad reads the row and splits the formula into one
 * default method plus conditional methods kept in AccountDefinitionMethodCollection, and the
 * Formula property joins them back for saving. VirtSave passes a copy of the account's values to
 * financialshema.Save_SchemeAccounts, which handles new, changed and deleted rows alike and
 * returns the ID. Through IVariableDescription the account appears as a variable with no
 * structure, expressions or possible values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.TypeManager;
using QUARATOR.TypeManager.Common;

namespace QUARATOR.Business.Financial.TypicalOperationDocument.Centura2CSharp
{
    /// <summary>
    /// Счет схемы разложения (строка T67): its name, its comment and the ways to find the account.
    /// The formula (T67ACFR) holds the methods separated by ';': the method without a condition is
    /// the default one, the others go to AccountDefinitionMethodCollection.
    /// </summary>
    internal class RAccountDefinition : RFinancialAccountingSxemaChildObject, IVariableDescription
    {
        /// <summary>
        /// Key of the saved row; zero until it is loaded or returned by the save service.
        /// </summary>
        private decimal m_ID;
        private string m_Comment;
        private decimal m_TreeID;
        private RAccountDefinitionMethod m_DefaultAccountDefinitionMethod;
        private RAccountDefinitionMethodCollection m_AccountDefinitionMethodCollection;

        public RAccountDefinition(RFinancialAccountingSxema baseDocument)
            : base(baseDocument)
        {
        }

        #region Свойства

        /// <summary>
        /// Комментарий
        /// </summary>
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
        /// Every method this account creates gets this mode, so methods of an editable account are
        /// created with Save and the others with View.
        /// </summary>
        private ObjectUsingMode MethodUsingMode
        {
            get { return IsEditMode ? ObjectUsingMode.Save : ObjectUsingMode.View; }
        }

        /// <summary>
        /// Способ определения счета по умолчанию (без условия)
        /// </summary>
        public RAccountDefinitionMethod DefaultAccountDefinitionMethod
        {
            get
            {
                // After a blank formula is parsed the field is null, so a blank default method is
                // created here on first access.
                if (m_DefaultAccountDefinitionMethod == null)
                {
                    m_DefaultAccountDefinitionMethod = new RAccountDefinitionMethod(this, MethodUsingMode);
                }
                return m_DefaultAccountDefinitionMethod;
            }
        }

        /// <summary>
        /// Способы определения счета по условиям
        /// </summary>
        public RAccountDefinitionMethodCollection AccountDefinitionMethodCollection
        {
            get
            {
                if (m_AccountDefinitionMethodCollection == null)
                {
                    m_AccountDefinitionMethodCollection = new RAccountDefinitionMethodCollection();
                }
                return m_AccountDefinitionMethodCollection;
            }
        }

        /// <summary>
        /// Adds a new method by condition to AccountDefinitionMethodCollection and returns it.
        /// </summary>
        public RAccountDefinitionMethod AddMethod()
        {
            // The new method gets the same mode as the parsed ones and is added at once, before
            // the caller fills it.
            RAccountDefinitionMethod method = new RAccountDefinitionMethod(this, MethodUsingMode);
            AccountDefinitionMethodCollection.Add(method);
            return method;
        }

        /// <summary>
        /// The methods serialized in the stored form: the default one first, then the others that
        /// are not deleted.
        /// </summary>
        public string Formula
        {
            get
            {
                var parts = new List<string>();
                // The default method always comes first, even when it was not first in the parsed
                // text, and the getter creates a blank one when none was parsed.
                parts.Add(DefaultAccountDefinitionMethod.Formula);
                // Deleted conditional methods are dropped; blank parts of the loaded text produced
                // no method, so they do not come back here either.
                parts.AddRange(AccountDefinitionMethodCollection.Where(method => !method.Deleted).Select(method => method.Formula));
                return string.Join(";", parts);
            }
        }

        /// <summary>
        /// Called by the methods when a part of their formula changes.
        /// </summary>
        internal void RaiseFormulaChanged()
        {
            // Raised for the computed Formula property, which has no setter of its own to raise
            // it.
            RaisePropertyChanged(() => Formula);
        }

        private void ParseFormula(string formula)
        {
            // Both the default and the conditional methods are reset before parsing, so a reload
            // never keeps methods from the previous formula.
            m_DefaultAccountDefinitionMethod = null;
            AccountDefinitionMethodCollection.Clear();
            if (string.IsNullOrWhiteSpace(formula))
            {
                return;
            }

            string[] parts = formula.Split(';');
            for (int i = 0; i < parts.Length; i++)
            {
                if (string.IsNullOrWhiteSpace(parts[i]))
                {
                    continue;
                }
                // The index i counts blank parts too, so it is the position in the original text,
                // not in the collection.
                var method = new RAccountDefinitionMethod(this, parts[i], i, MethodUsingMode);
                // Only the first part that reports itself as default becomes the default; later
                // default parts go to the collection. Example: for "X;Y" where only Y is default,
                // Y becomes the default, X the only conditional method, and Formula gives "Y;X".
                if (method.IsDefault && m_DefaultAccountDefinitionMethod == null)
                {
                    m_DefaultAccountDefinitionMethod = method;
                }
                else
                {
                    AccountDefinitionMethodCollection.Add(method);
                }
            }
        }

        #endregion

        #region Вызов сервиса

        protected override void VirtLoad(IDataRecord row)
        {
            object value = row["T67ASID"];
            if (value != DBNull.Value)
            {
                m_ID = Convert.ToDecimal(value);
            }
            value = row["T67ACTP"];
            // SetName is used instead of a property setter; a null column gives a null name.
            SetName(value == DBNull.Value ? null : value.ToString());
            value = row["T67ACAS"];
            m_Comment = value == DBNull.Value ? null : value.ToString();
            value = row["T67TRID"];
            // A null tree column is stored as zero, which the save service then sends as TreeId.
            m_TreeID = value == DBNull.Value ? 0 : Convert.ToDecimal(value);
            value = row["T67ACFR"];
            ParseFormula(value == DBNull.Value ? null : value.ToString());
            // SetDinProp runs last, after every field and method has been filled from the row.
            if (this.IsEditMode)
            {
                this.SavedPropColl.SetDinProp(this);
            }
        }

        protected override void VirtSave(IRSaveProvider provider)
        {
            // One service covers insert, update and delete, so deleted accounts also pass through
            // here; an unchanged loaded account makes no call.
            if (this.New || this.Changed || this.Deleted || this.IsLoadedFromXml)
            {
                var service = new RAccountDefinitionSaveService(this);
                service.Execute(provider);
                // The ID parameter is InputOutput, so a new account receives the key the procedure
                // assigned.
                m_ID = service.ID;
            }
        }

        #endregion

        #region IVariableDescription

        private string m_GroupName = "Счета схемы разложения";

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
            get { return RDomainPull.GetDomain(23); }
        }

        public ICollection<IExecutingExpression> Expressions
        {
            get { return null; }
        }

        /// <summary>
        /// An account is not comparable with a variable of the same name, which includes itself,
        /// nor with one in the object domain; otherwise the other variable's domain decides.
        /// </summary>
        public bool IsComparableWith(INamedValueDescription namedValueDescription)
        {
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

        /// <summary>
        /// Сохранение счета схемы разложения: the same procedure that saves the accounts of the
        /// posting schemes (T67).
        /// </summary>
        [RServiceName("financialshema.Save_SchemeAccounts", AutoAddErrorParam = true)]
        private class RAccountDefinitionSaveService : RExecServiceAdapter
        {
            public RAccountDefinitionSaveService(RAccountDefinition accountDefinition)
            {
                // All values are copied when the service is built, so changes made to the account
                // afterwards are not sent.
                ID = accountDefinition.m_ID;
                Name = accountDefinition.Name;
                Comment = accountDefinition.Comment;
                Formula = accountDefinition.Formula;
                // BaseID comes from the scheme's BalanceBaseID, not from the account itself.
                BaseID = accountDefinition.FinancialAccountingSxema.BalanceBaseID;
                TreeId = accountDefinition.m_TreeID;
                New = accountDefinition.New;
                Deleted = accountDefinition.Deleted;
            }

            [RServiceProperty("ID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Int64)]
            public decimal ID { get; private set; }
            [RServiceProperty("Name")]
            public string Name { get; private set; }
            [RServiceProperty("Comment")]
            public string Comment { get; private set; }
            [RServiceProperty("Formula")]
            public string Formula { get; private set; }
            [RServiceProperty("BaseID")]
            public decimal BaseID { get; private set; }
            [RServiceProperty("TreeId")]
            public decimal TreeId { get; private set; }
            [RServiceProperty("New")]
            public bool New { get; private set; }
            [RServiceProperty("Deleted")]
            public bool Deleted { get; private set; }
        }
    }

    /// <summary>
    /// Счета схемы разложения
    /// </summary>
    internal class RAccountDefinitionCollection : RBaseObjectCollection<RAccountDefinition>
    {
        /// <summary>
        /// The first account with the given name, matched without regard to case, or null.
        /// </summary>
        public RAccountDefinition FindByName(string name)
        {
            // The comparison ignores case and follows the current culture; a null name matches an
            // account whose Name is also null.
            return this.FirstOrDefault(item => string.Compare(name, item.Name, true) == 0);
        }
    }
}
