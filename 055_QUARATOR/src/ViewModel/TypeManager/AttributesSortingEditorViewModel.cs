/*
 * Lets the user reorder a type's attributes as a tree and saves the new order. The editor view
 * model reloads the type by ID and wraps each visible, non-generated attribute and its visible
 * children in AttributeSortingViewModel nodes that know their parent. It sorts each level by
 * SortOrderNumber. The move up and move down commands shift an item only within its sibling list,
 * then renumber the whole tree from 1 at each level and write the numbers back to the attributes.
 * OK needs pending changes on the reloaded type, and saving writes that type.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.TypeManager;
using System.Linq.Expressions;

namespace QUARATOR.ViewModel.TypeManager
{
    /// <summary>
    /// Tree node for one attribute. ParentAttributeViewModel is null for top-level nodes, and the
    /// commands use it to find the sibling list that holds a node.
    /// </summary>
    internal class AttributeSortingViewModel : QUARATOR.Core.ObservableObject
    {
        private QUARATOR.Business.TypeManager.IAttribute m_Attribute;
        private QUARATOR.ViewModel.TypeManager.AttributeSortingViewModel m_ParentAttributeViewModel;
        private ObservableCollection<QUARATOR.ViewModel.TypeManager.AttributeSortingViewModel> m_ChildrenAttributes;

        private bool m_IsSelected;

        public bool IsSelected
        {
            get
            {
                return m_IsSelected;
            }
            set
            {
                m_IsSelected = value;
                NotifyPropertyChanged(() => IsSelected);
            }
        }

        public QUARATOR.Business.TypeManager.IAttribute Attribute
        {
            get
            {
                return m_Attribute;
            }
            // Moves the PropertyChanged subscription from the old attribute to the new one, so
            // only the current attribute's changes are re-raised on this node under the same
            // property name. A renumbered SortOrderNumber is one such change.
            set
            {
                if (m_Attribute != null)
                    m_Attribute.PropertyChanged -= m_Attribute_PropertyChanged;
                m_Attribute = value;
                if (m_Attribute != null)
                    m_Attribute.PropertyChanged += m_Attribute_PropertyChanged;
                NotifyPropertyChanged(() => Attribute);
            }
        }

        public QUARATOR.ViewModel.TypeManager.AttributeSortingViewModel ParentAttributeViewModel
        {
            get
            {
                return m_ParentAttributeViewModel;
            }
            set
            {
                m_ParentAttributeViewModel = value;
            }
        }

        void m_Attribute_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged(e.PropertyName);
        }

        public ObservableCollection<AttributeSortingViewModel> ChildrenAttributes
        {
            get
            {
                // Created on first read, so each node has a usable, possibly empty, child list.
                if (m_ChildrenAttributes == null)
                {
                    m_ChildrenAttributes = new ObservableCollection<AttributeSortingViewModel>();
                }
                return m_ChildrenAttributes;
            }
        }
    }

    internal class AttributesSortingEditorViewModel : QUARATOR.ViewModel.Core.RBaseEditablePhaseViewModel
    {
        private System.Collections.ObjectModel.ObservableCollection<QUARATOR.ViewModel.TypeManager.AttributeSortingViewModel> m_Attributes;
        private QUARATOR.TypeManager.RType m_TypeDecl;

        public AttributesSortingEditorViewModel(QUARATOR.Activity.Core.IActivity activity, QUARATOR.ViewModel.Core.ViewModelEditMode editMode, QUARATOR.Business.TypeManager.IType typeDecl)
            : base(activity)
        {
            this.UseStandardUserConfirmFramework = true;
            this.ConfirmQuestionOnOk = false;
            base.EditMode = editMode;
            
            // Edits go to a type loaded by the ID of the given declaration, not to the passed
            // object. The declaration must implement IBDObjectReference, and the loaded object
            // must be an RType for the casts to work.
            m_TypeDecl = (RType)QUARATOR.TypeManager.RTypePull.CreateMetadataType(
                (long)(((QUARATOR.Business.Core.IBDObjectReference)typeDecl).ID), true);
            switch (this.EditMode)
            {
                case ViewModelEditMode.EditObject:
                    this.Title = string.Format("Определение порядка расположения атрибутов для типа '{0}'", m_TypeDecl.Name);
                    break;
            }
        }

        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            // ReadObject writes nothing, but the base save step runs in every mode.
            if (this.EditMode != QUARATOR.ViewModel.Core.ViewModelEditMode.ReadObject)
            {
                m_TypeDecl.Save(provider);
            }
            base.VirtOnSave(provider, okCommandParam);
        }

        protected override bool OnCanOkCommand()
        {
            // OK needs both the base condition and pending changes on the loaded type.
            return base.OnCanOkCommand() && m_TypeDecl.NeedToSave;
        }

        private static int CompareAttributeBySortOrder(AttributeSortingViewModel x, AttributeSortingViewModel y)
        {
            return x.Attribute.SortOrderNumber.CompareTo(y.Attribute.SortOrderNumber);
        }

        public ObservableCollection<AttributeSortingViewModel> Attributes
        {
            get
            {
                // Built once, on first read. Visible, non-generated top-level attributes are
                // wrapped with their subtrees, sorted ascending by SortOrderNumber and then
                // renumbered. For example, stored orders 10, 3, 7 are sorted to 3, 7, 10 and
                // rewritten as 1, 2, 3.
                if (m_Attributes == null)
                {
                    m_Attributes = new ObservableCollection<AttributeSortingViewModel>();
                    foreach (QUARATOR.Business.TypeManager.IAttribute attribute in m_TypeDecl.Attributes)
                    {
                        if ((attribute.IsVisible)&&(!attribute.IsAutoGenerated))
                        {
                            FillChildAttributes(attribute, m_Attributes, null);
                        }
                    }
                    m_Attributes.Sort(CompareAttributeBySortOrder);
                    RecalculateSortOrderNumbers(m_Attributes);
                }
                return m_Attributes;
            }
        }

        private void RecalculateSortOrderNumbers(ObservableCollection<AttributeSortingViewModel> coll)
        {
            // Numbering restarts at 1 in each child list because the recursive call has its own
            // index; e.g. A=1 with children a1=1 and a2=2, then B=2. Each attribute must be an
            // RField for the cast to work.
            int index = 1;
            foreach (AttributeSortingViewModel item in coll)
            {
                ((RField)item.Attribute).SortOrderNumber = index;
                index++;
                if (item.ChildrenAttributes.Count > 0)
                {
                    RecalculateSortOrderNumbers(item.ChildrenAttributes);
                }
            }
        }

        private void FillChildAttributes(QUARATOR.Business.TypeManager.IAttribute attribute, System.Collections.ObjectModel.ObservableCollection<AttributeSortingViewModel> coll, AttributeSortingViewModel parentAttributeViewModel)
        {
            // Adds the node for this attribute, then recurses into its visible, non-generated
            // children. The children of a filtered-out attribute are skipped along with it.
            AttributeSortingViewModel asea = new AttributeSortingViewModel();
            asea.Attribute = attribute;
            asea.ParentAttributeViewModel = parentAttributeViewModel;
            coll.Add(asea);

            foreach (QUARATOR.Business.TypeManager.IAttribute attributeM in attribute.ChildrenAttributes)
            {
                if ((attributeM.IsVisible)&&(!attributeM.IsAutoGenerated))
                {
                    FillChildAttributes(attributeM, asea.ChildrenAttributes, asea);
                    // Sorting after each added child leaves the child list ordered by
                    // SortOrderNumber once the loop ends.
                    asea.ChildrenAttributes.Sort(CompareAttributeBySortOrder);
                }
            }
        }


        private RDelegateCommand m_MoveUpCommand;

        public ICommand MoveUpCommand
        {
            get
            {
                if (m_MoveUpCommand == null)
                {
                    m_MoveUpCommand = new RDelegateCommand(ExecuteMoveUpCommand, CanExecuteMoveUpCommand);
                    m_MoveUpCommand.Text = "Вверх";
                }
                return m_MoveUpCommand;
            }
        }

        private RDelegateCommand m_MoveDownCommand;

        public ICommand MoveDownCommand
        {
            get
            {
                if (m_MoveDownCommand == null)
                {
                    m_MoveDownCommand = new RDelegateCommand(ExecuteMoveDownCommand, CanExecuteMoveDownCommand);
                    m_MoveDownCommand.Text = "Вниз";
                }
                return m_MoveDownCommand;
            }
        }

        protected override void ValidateCommands()
        {
            base.ValidateCommands();
            // Commands are created only when first read, so only those already created are told to
            // re-query CanExecute.
            if (m_MoveDownCommand != null)
            {
                m_MoveDownCommand.RaiseCanExecuteChanged();
            }
            if (m_MoveUpCommand != null)
            {
                m_MoveUpCommand.RaiseCanExecuteChanged();
            }
        }

        private bool CanExecuteMoveUpCommand(object param)
        {
            bool result = false;
            AttributeSortingViewModel attVM = param as AttributeSortingViewModel;
            if (attVM != null)
            {
                // The sibling list is the parent's children, or the top-level Attributes for a
                // root node. Moving up needs an index above 0; a null parameter or one of another
                // type gives false.
                ObservableCollection<QUARATOR.ViewModel.TypeManager.AttributeSortingViewModel> coll = (attVM.ParentAttributeViewModel != null) ? attVM.ParentAttributeViewModel.ChildrenAttributes : Attributes;
                result = coll.IndexOf(attVM) > 0;
            }
            return result;
        }

        private void ExecuteMoveUpCommand(object param)
        {
            if (CanExecuteMoveUpCommand(param))
            {
                AttributeSortingViewModel attVM = param as AttributeSortingViewModel;
                ObservableCollection<QUARATOR.ViewModel.TypeManager.AttributeSortingViewModel> coll = (attVM.ParentAttributeViewModel != null) ? attVM.ParentAttributeViewModel.ChildrenAttributes : Attributes;
                // Removes the item and reinserts it one place earlier: siblings [X, Y, Z] with Z
                // moved become [X, Z, Y], and renumbering the whole tree then writes 1, 2, 3 to
                // them. An item never leaves its sibling list.
                int currentIndex = coll.IndexOf(attVM);
                coll.RemoveAt(currentIndex);
                coll.Insert(currentIndex - 1, attVM);
                RecalculateSortOrderNumbers(m_Attributes);
                // Sets IsSelected on the moved node so the bound view can keep it selected.
                attVM.IsSelected = true;
            }
        }

        private bool CanExecuteMoveDownCommand(object param)
        {
            bool result = false;
            AttributeSortingViewModel attVM = param as AttributeSortingViewModel;
            if (attVM != null)
            {
                ObservableCollection<QUARATOR.ViewModel.TypeManager.AttributeSortingViewModel> coll = (attVM.ParentAttributeViewModel != null) ? attVM.ParentAttributeViewModel.ChildrenAttributes : Attributes;
                // Moving down needs an index below Count - 1, so the last sibling cannot move
                // down.
                result = coll.IndexOf(attVM) < (coll.Count - 1);
            }
            return result;
        }

        private void ExecuteMoveDownCommand(object param)
        {
            if (CanExecuteMoveDownCommand(param))
            {
                AttributeSortingViewModel attVM = param as AttributeSortingViewModel;
                ObservableCollection<QUARATOR.ViewModel.TypeManager.AttributeSortingViewModel> coll = (attVM.ParentAttributeViewModel != null) ? attVM.ParentAttributeViewModel.ChildrenAttributes : Attributes;
                // Mirror of the move up step: [X, Y, Z] with X moved becomes [Y, X, Z], and the
                // tree is then renumbered starting from the root list.
                int currentIndex = coll.IndexOf(attVM);
                coll.RemoveAt(currentIndex);
                coll.Insert(currentIndex + 1, attVM);
                RecalculateSortOrderNumbers(m_Attributes);
                attVM.IsSelected = true;
            }
        }
    }
}
