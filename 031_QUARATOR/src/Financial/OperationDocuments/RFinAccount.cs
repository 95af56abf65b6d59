/*
 * Describes one account of a decomposition scheme within a typical operation document: its name,
 * its comment, a formula of account definitions and a condition tree that chooses among them.
 * Loading fills the fields from a database row, and the formula is parsed lazily into
 * RDefinitionOfAccountCollection, whose items also feed AvailableObjects for the tree. Saving runs
 * in a fixed order: the definitions are serialized back into the formula, then the tree is saved
 * and its ID taken, then SaveSchemeAccountsAdapter sends the fields to the service and returns the
 * account ID. The account also serves as a variable description that conditions can refer to.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using System.Xml;
using QUARATOR.Business.Core;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Legal;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.TreeMenu;
using QUARATOR.TypeManager;
using QUARATOR.TypeManager.Common;
using QUARATOR.TypeManager.ConditionTree;

namespace QUARATOR.Financial.OperationDocuments
{
    [RLoadProcedure("Dummy")]
    [RSavedProcedure("Dummy")]
    public class RFinAccount : RBaseViewObject, IVariableDescription, IConditionBuilderDataProvider
    {
        internal RTypicalOperationDocument _baseDocument;

        /// <summary>
        /// Holds the last value NeedToSave reported, so its change notification is raised only when
        /// the result changes.
        /// </summary>
        private bool _oldNeedToSave;

        [RSavedProperty("", "Name")]
        public new string Name
        {
            get
            {
                // Each read of Name runs CheckLoad before the value is returned.
                CheckLoad();
                return base.Name;
            }
            set
            {
                base.Name = value;
                // Every assignment validates the name again.
                TestName();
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

        private string _formula;

        [RSavedProperty("", "Formula")]
        public string Formula
        {
            get { return _formula; }
            set { _formula = value;
                // Clearing both caches makes the next read parse the new formula and rebuild the
                // object list.
                _definitionOfAccountCollection = null;
                _availableObjects = null;
                NotifyPropertyChanged("DefinitionOfAccountCollection");
                NotifyPropertyChanged("AvailableObjects");
                NotifyPropertyChanged("Formula");
                NotifyPropertyChanged("Changed");
            }
        }

        private decimal _treeID;

        [RSavedProperty("", "TreeID")]
        public decimal TreeID
        {
            get { return _treeID; }
            set { _treeID = value; NotifyPropertyChanged("ConditionTree");
            NotifyPropertyChanged("TreeID");
                NotifyPropertyChanged("Changed");
            }
        }

        public override bool NeedToSave
        {
            get
            {
                bool ret = base.NeedToSave;
                // Reading the collection here creates it and parses it from Formula if it does not
                // exist yet.
                bool dt = this.DefinitionOfAccountCollection.Changed;
                bool ct = false;
                try
                {
                    // A tree that was never opened is not created just to check it. Errors while
                    // querying the tree are ignored and count as no change.
                    if (_conditionTree != null)
                    {
                        ct = ((RBaseObject)_conditionTree).NeedToSave;
                    }
                }
                catch { }
                ret = base.NeedToSave || dt || ct;
                // Raising the event only when the value changes keeps repeated reads from firing
                // notifications.
                if (_oldNeedToSave != ret)
                {
                    _oldNeedToSave = ret;
                    RaisePropertyChanged(() => NeedToSave);
                }
                return ret;
            }
        }

        private RDefinitionOfAccountCollection _definitionOfAccountCollection;

        public RDefinitionOfAccountCollection DefinitionOfAccountCollection
        {
            get
            {
                if (_definitionOfAccountCollection == null)
                {
                    // The collection is parsed from the current Formula on first read and again
                    // after Formula changes. The handler keeps AvailableObjects in step with later
                    // edits to the collection.
                    _definitionOfAccountCollection = new RDefinitionOfAccountCollection(_baseDocument, this, this.Formula);
                    _definitionOfAccountCollection.CollectionChanged += _definitionOfAccountCollection_CollectionChanged;
                }
                return _definitionOfAccountCollection;
            }
        }

        private void _definitionOfAccountCollection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Going through the property makes sure the list exists before items are added to the
            // field. The same instance is refilled, so the condition tree, which holds this
            // instance, sees the new definitions.
            AvailableObjects.Clear();
            foreach (var item in DefinitionOfAccountCollection)
            {
                _availableObjects.Add(item);
            }
            NotifyPropertyChanged("AvailableObjects");
            NotifyPropertyChanged("Changed");
        }

        RConditionTree _conditionTree;
        public IConditionTree ConditionTree
        {
            get
            {
                if (_conditionTree == null)
                {
                    // When TreeID is 0 the third argument is true. The tree gets the document's
                    // variables here and this account's definitions as its objects below.
                    _conditionTree = new RDopTree(null, TreeID, TreeID == 0, this.AvailableVariables, 1, 1);
                    _conditionTree.ForEdit = true;
                    _conditionTree.AvailableObjects = this.AvailableObjects;
                    _conditionTree.PropertyChanged += _conditionTree_PropertyChanged;
                }
                // The name and comment are copied onto the tree on every read, so a renamed
                // account shows its new name there.
                _conditionTree.Name = Name;
                _conditionTree.Comment = "Выбор счета в схеме разложения";
                return _conditionTree;
            }
        }

        private void _conditionTree_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Copies the tree's error text into this object's errors under TreeID: a non-empty
            // error is added and an empty one clears it.
            if (e.PropertyName == "Error")
            {
                string error = ((RConditionTree)ConditionTree).Error;
                if (!string.IsNullOrEmpty(error))
                {
                    AddError("TreeID", "ConditionTree", true, error);
                }
                else
                {
                    RemoveError("TreeID", "ConditionTree");
                }
                NotifyPropertyChanged(() => Changed);
            }
        }

        ICollection<IBDObjectReference> _availableObjects;
        public ICollection<IBDObjectReference> AvailableObjects
        {
            get
            {
                if (_availableObjects == null)
                {
                    _availableObjects = new System.Collections.ObjectModel.ObservableCollection<IBDObjectReference>();
                    foreach (var item in DefinitionOfAccountCollection)
                    {
                        _availableObjects.Add(item);
                    }
                }
                return _availableObjects;
            }
        }


        public ICollection<IVariableDescription> AvailableVariables
        {
            get
            {
                // A base document is required here; an account built without one cannot supply
                // variables.
                return _baseDocument.AvailableVariables;
            }
        }

        public ICollection<IFunctionDescription> AvailableFunctions
        {
            get { return RBaseFunction.FunctionList; }
        }

        /// <summary>
        /// For the condition tree, MaxObjectCount and MinObjectCount both report 1.
        /// </summary>
        public int? MaxObjectCount
        {
            get { return 1; }
        }

        public int MinObjectCount
        {
            get { return 1; }
        }
        #region Methods

        public RFinAccount(RTypicalOperationDocument baseDocument)
        {
            _baseDocument = baseDocument;
            // A null document is accepted here and leaves ForEdit unchanged.
            if (_baseDocument != null)
            {
                ForEdit = _baseDocument.ForEdit;
            }
        }

        protected override void VirtLoad(IDataRecord row)
        {
            // These column names match the SELECT in RFinAccountCollection.
            object value = row["T67ASID"];
            if (value != DBNull.Value)
            {
                ID = Convert.ToDecimal(value);
            }
            value = row["T67ACTP"];
            if (value != DBNull.Value)
            {
                // The name goes to base.Name, so loading skips the validation and notifications of
                // the Name setter.
                base.Name = value.ToString();
            }
            value = row["T67ACAS"];
            if (value != DBNull.Value)
            {
                Comment = value.ToString();
            }
            value = row["T67ACFR"];
            if (value != DBNull.Value)
            {
                // Assigning through the property also resets the cached definitions, so they are
                // built from the loaded text.
                Formula = value.ToString();
            }
            value = row["T67TRID"];
            if (value != DBNull.Value)
            {
                TreeID = Convert.ToDecimal(value);
            }

            if (ForEdit)
            {
                // Only editable accounts record their loaded saved-property values.
                SavedPropColl.SetDinProp(this);
            }
        }

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // The text is written to the field rather than through the setter, so the cached
            // definitions are kept while they are saved.
            _formula = DefinitionOfAccountCollection.Serialaze();
            DefinitionOfAccountCollection.Save(pConnection);
            NotifyPropertyChanged("Formula");
            try
            {
                // The tree is saved only if it was created, and its ID must reach TreeID before
                // the adapter copies it below. A failure is shown to the user, and the account
                // save continues with the old TreeID.
                if (_conditionTree != null)
                {
                    _conditionTree.Save(pConnection);
                    TreeID = _conditionTree.ID;
                }
            }
            catch (Exception ex)
            {
                REnvironment.Current.ShowExceptionMessage("Oшибка сохранения дерева в счете " + Name, ex);
            }
            // The adapter copies Name, Comment, Formula, TreeID and the state flags when it is
            // constructed, so it must be built after the steps above. The ID it returns becomes
            // the account ID.
            SaveSchemeAccountsAdapter schemeAccountsAdapter = new SaveSchemeAccountsAdapter(this);
            schemeAccountsAdapter.Execute(pConnection);
            this.ID = schemeAccountsAdapter.ID;
        }

        public override void ValidateProp()
        {
            // Reading ConditionTree creates the tree when needed, so validation always covers it.
            TestName();
            (ConditionTree as RConditionTree).ValidateProp();
        }

        protected override void SetNodes(XmlNode Node)
        {
            // Дерево.
            // Each child node of the account comes here; only the account's own ConditionTree
            // node builds the tree, and that node is passed on whole.
            if (Node.Name == "ConditionTree")
            {
                _conditionTree = new RDopTree(Node, true);
            }
        }

        private void TestName()
        {
            // The field check against sibling accounts is skipped while the collection is loading.
            if (!_baseDocument.AccountCollection.IsLoading)
            TestField("Name", _baseDocument.AccountCollection, true, 30);
            if (ForEdit)
                if (!string.IsNullOrEmpty(base.Name))
                {
                    string FieldName = this["Name"];
                    // \w accepts letters, digits and underscore, so "Acc_1" passes and "Acc-1"
                    // fails. "123" passes this test but fails the next one because it parses as a
                    // decimal.
                    if (!Regex.IsMatch(Name, @"^\w+$"))
                    {
                        AddError("Name", "err", true, "имя счета должно состоять только из букв и цифр");
                    }
                    else
                        RemoveError("Name", "err");
                    decimal result;
                    if (decimal.TryParse(Name, out result))
                    {
                        AddError("Name", "only d", true, "Имя счета не может состоять только из цифр");
                    }
                    else
                        RemoveError("Name", "only d");
                }
        }
        #endregion

        #region IVariableDescription;

        private string _groupName = "Счета схемы разложения";

        public string GroupName { get { return _groupName; } set { _groupName = value; } }

        public ICollection<IVariableDescription> StructureElements
        {
            get { return null; }
        }

        public string Description
        {
            get
            {
                return Comment;
            }
        }

        public IDomain Domain
        {
            get
            {
                return RDomainPull.GetDomain(23);
            }
        }

        public ICollection<IExecutingExpression> Expressions
        {
            get { return null; }
        }

        public bool IsComparableWith(INamedValueDescription namedValueDescription)
        {
            bool isComparable = false;
            // A variable with the same name, or one in the object domain, is never comparable; in
            // all other cases the other variable's domain decides.
            if (namedValueDescription.Name == this.Name || namedValueDescription.Domain == RDomainPull.ObjectDomain)
                return false;
            isComparable = namedValueDescription.Domain.IsComparableWith(this.Domain);

            return isComparable;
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
