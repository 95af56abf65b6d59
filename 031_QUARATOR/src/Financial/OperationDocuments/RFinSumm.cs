/*
 * Represents a sum of a typical operation document's posting scheme whose value is computed by a
 * formula condition tree and whose currency by a currency tree. VirtLoad fills the fields directly
 * from the T60 columns, including the tree IDs and the formula text, and FormulTree and
 * CurrencyTree are built lazily from those IDs and the document's available variables. On save,
 * any trees that were created are written first and their IDs copied into the sum; then
 * SaveSchemeSummsAdapter sends the row and returns the ID. The same adapter, guided by the Deleted
 * mark, also handles removal.
 */
using System;
using System.Collections.Generic;
using System.Data;
using QUARATOR.Business.Core;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Financial.Internal.Service;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.TypeManager;
using QUARATOR.TypeManager.Common;
using QUARATOR.TypeManager.ConditionTree;

namespace QUARATOR.Financial.OperationDocuments
{
    /// <summary>
    /// Сумма схемы разложения ТОД: переменная, значение которой вычисляется деревом формулы,
    /// а валюта - деревом валюты. Строки читаются процедурой FINANCIALSHEMA.GetTypicalSummas. A sum
    /// is saved and deleted through SaveSchemeSummsAdapter, its trees saved before its row.
    /// </summary>
    [RLoadProcedure("Dummy")]
    [RSavedProcedure("Dummy")]
    public class RFinSumm : RBaseViewObject, IVariableDescription
    {
        /// <summary>
        /// Internal so that SaveSchemeSummsAdapter can take the document ID from it; when it is
        /// null the trees get no variables.
        /// </summary>
        internal RTypicalOperationDocument _baseDocument;

        public RFinSumm(RTypicalOperationDocument baseDocument)
        {
            _baseDocument = baseDocument;
            if (_baseDocument != null)
            {
                // With no base document ForEdit is left as it is.
                ForEdit = _baseDocument.ForEdit;
            }
        }

        [RSavedProperty("", "Name")]
        public new string Name
        {
            get
            {
                // CheckLoad runs before the name is read; VirtLoad writes base.Name directly, so
                // loading raises no notifications.
                CheckLoad();
                return base.Name;
            }
            set
            {
                // Like the other setters, it raises both the property's own change and Changed.
                base.Name = value;
                NotifyPropertyChanged("Name");
                NotifyPropertyChanged("Changed");
            }
        }

        private string _comment;
        [RSavedProperty("", "Comment")]
        public string Comment
        {
            get { return _comment; }
            set { _comment = value; NotifyPropertyChanged("Comment"); NotifyPropertyChanged("Changed"); }
        }

        private decimal _formulTreeID;
        [RSavedProperty("", "FormulTreeID")]
        public decimal FormulTreeID
        {
            get { return _formulTreeID; }
            set { _formulTreeID = value; NotifyPropertyChanged("FormulTreeID"); NotifyPropertyChanged("Changed"); }
        }

        private decimal _currencyTreeID;
        [RSavedProperty("", "CurrencyTreeID")]
        public decimal CurrencyTreeID
        {
            get { return _currencyTreeID; }
            set { _currencyTreeID = value; NotifyPropertyChanged("CurrencyTreeID"); NotifyPropertyChanged("Changed"); }
        }

        private RTreeProvider _formulTree;
        /// <summary>
        /// Дерево вычисления суммы
        /// </summary>
        public RTreeProvider FormulTree
        {
            get
            {
                if (_formulTree == null)
                {
                    // The title uses the name at first access; since the tree is built only once,
                    // a later rename does not change it.
                    _formulTree = new RTreeProvider("Формула суммы " + Name, FormulTreeID,
                        _baseDocument == null ? null : _baseDocument.AvailableVariables, null,
                        RBaseFunction.AllFunctionList, RDomainPull.SummaDomain, false);
                }
                return _formulTree;
            }
        }

        private RTreeProvider _currencyTree;
        /// <summary>
        /// Дерево выбора валюты суммы
        /// </summary>
        public RTreeProvider CurrencyTree
        {
            get
            {
                if (_currencyTree == null)
                {
                    // Built like the formula tree, but with the currency domain and the last flag
                    // set to true; it starts from CurrencyTreeID as loaded.
                    _currencyTree = new RTreeProvider("Валюта суммы " + Name, CurrencyTreeID,
                        _baseDocument == null ? null : _baseDocument.AvailableVariables, null,
                        RBaseFunction.AllFunctionList, RDomainPull.CurrencyDomain, true);
                }
                return _currencyTree;
            }
        }

        private string _summFormul;
        /// <summary>
        /// Формула суммы в виде текста
        /// </summary>
        public string SummFormul
        {
            // Filled only by VirtLoad from T60SMFR; nothing here sets it, and the adapter does not
            // send it.
            get { return _summFormul; }
        }

        private bool _isCoefficient;
        /// <summary>
        /// Сумма-коэффициент: её валюта определяется способом "Коэффициент"
        /// </summary>
        public bool IsСoefficient
        {
            // Set only on load: true when T60CRMT equals the Coefficient value, false when the
            // column is null.
            get { return _isCoefficient; }
        }

        /// <summary>
        /// Проверяет формулу суммы процедурой FF.CHECKCRIT, как формулу способа "Формула";
        /// ошибка проверки выбрасывается исключением.
        /// </summary>
        public void TestSummFormula()
        {
            // A blank formula passes without any service call.
            if (string.IsNullOrWhiteSpace(SummFormul))
                return;
            RCheckCriteriaService service = new RCheckCriteriaService();
            service.TypicalDocumentID = _baseDocument.ID;
            // The service receives one more than the value of RSummCalculationMethod.Formula, not
            // the enum value itself.
            service.ExpressionType = (int)RSummCalculationMethod.Formula + 1;
            service.Expression = SummFormul;
            service.Execute();
            // A non-blank Error becomes an RGeneralException carrying Error and ErrorDescription.
            if (!string.IsNullOrWhiteSpace(service.Error))
                throw new RGeneralException(service.Error, service.ErrorDescription);
        }

        protected override void VirtLoad(IDataRecord row)
        {
            // T60ASID and T60SMNM are converted without a null check, unlike the columns below,
            // which keep their defaults when null.
            ID = Convert.ToDecimal(row["T60ASID"]);
            base.Name = Convert.ToString(row["T60SMNM"]);
            object value = row["T60SMAS"];
            if (value != DBNull.Value)
                _comment = value.ToString();
            value = row["T60TRID"];
            if (value != DBNull.Value)
                _formulTreeID = Convert.ToDecimal(value);
            value = row["T60CTID"];
            if (value != DBNull.Value)
                _currencyTreeID = Convert.ToDecimal(value);
            value = row["T60SMFR"];
            if (value != DBNull.Value)
                _summFormul = value.ToString();
            value = row["T60CRMT"];
            _isCoefficient = value != DBNull.Value && Convert.ToInt32(value) == (int)RSummCurrencyCalculationMethod.Coefficient;
            // SetDinProp runs only for editable sums, and only after every field is filled.
            if (ForEdit)
            {
                SavedPropColl.SetDinProp(this);
            }
        }

        /// <summary>
        /// Needs saving when the sum itself or one of its trees has changed.
        /// </summary>
        public override bool NeedToSave
        {
            // Only trees already created are checked; a tree that was never opened has nothing to
            // save.
            get { return base.NeedToSave || (_formulTree != null && _formulTree.NeedToSave) || (_currencyTree != null && _currencyTree.NeedToSave); }
        }

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // The trees are saved first, so that the row gets their IDs.
            if (_formulTree != null)
            {
                _formulTree.Save(pConnection);
                // The ID is read after Save so that a new tree's key is passed on; the setter also
                // raises Changed.
                FormulTreeID = _formulTree.ConditionTree.ID;
            }
            if (_currencyTree != null)
            {
                _currencyTree.Save(pConnection);
                CurrencyTreeID = _currencyTree.ConditionTree.ID;
            }
            // The adapter copies the values when it is built, so it has to come after the tree IDs
            // are set.
            SaveSchemeSummsAdapter adapter = new SaveSchemeSummsAdapter(this);
            adapter.Execute(pConnection);
            // ID is an InputOutput parameter, so a new sum receives its key here.
            ID = adapter.ID;
        }

        /// <summary>
        /// A deleted sum goes through the same adapter, which its Deleted mark tells to remove it.
        /// </summary>
        protected override void VirtDelete(IRSaveProvider pConnection)
        {
            // No trees are saved or removed here; only the row goes through the adapter.
            new SaveSchemeSummsAdapter(this).Execute(pConnection);
        }

        #region IVariableDescription

        public string GroupName { get { return "Суммы схемы разложения"; } }

        public ICollection<IVariableDescription> StructureElements
        {
            get { return null; }
        }

        public string Description
        {
            get { return Comment; }
        }

        /// <summary>
        /// Домен сумм схемы разложения (24)
        /// </summary>
        public IDomain Domain
        {
            get { return RDomainPull.GetDomain(24L); }
        }

        public ICollection<IExecutingExpression> Expressions
        {
            get { return null; }
        }

        public bool IsComparableWith(INamedValueDescription namedValueDescription)
        {
            // False for a variable of the same name, which includes the sum itself, and for the
            // object domain; otherwise the other variable's domain decides.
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

    /// <summary>
    /// Saves one sum of the posting scheme, as SaveSchemeAccountsAdapter saves an account.
    /// </summary>
    [RServiceName("financialshema.Save_SchemeSumms", AutoAddErrorParam = true)]
    class SaveSchemeSummsAdapter : RExecServiceAdapter
    {
        [RServiceProperty("ID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Int64)]
        public decimal ID { get; private set; }
        [RServiceProperty("Name")]
        public string Name { get; private set; }
        [RServiceProperty("Comment")]
        public string Comment { get; private set; }
        [RServiceProperty("BaseID")]
        public decimal BaseID { get; private set; }
        [RServiceProperty("FormulTreeID")]
        public decimal FormulTreeID { get; private set; }
        [RServiceProperty("CurrencyTreeID")]
        public decimal CurrencyTreeID { get; private set; }
        [RServiceProperty("New")]
        public bool New { get; private set; }
        [RServiceProperty("Deleted")]
        public bool Deleted { get; private set; }

        public SaveSchemeSummsAdapter(RFinSumm summ)
        {
            // Everything is copied at construction; BaseID is read from the sum's base document,
            // so a sum is saved only with a document behind it.
            ID = summ.ID;
            Name = summ.Name;
            Comment = summ.Comment;
            BaseID = summ._baseDocument.ID;
            FormulTreeID = summ.FormulTreeID;
            CurrencyTreeID = summ.CurrencyTreeID;
            New = summ.New;
            Deleted = summ.Deleted;
        }
    }
}
