using System;
using System.Windows.Input;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.PresentationCore.RViewModelResources;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.TypeManager.Common
{
    /// <summary>
    /// The edited tree of a named list of choice: the list (<see cref="RNamedListOfChoice"/>) with
    /// its branches shown as <see cref="RNamedListActionedMenuItem"/>.
    /// </summary>
    public class RNamedListActionedMenu : RObjectEditableVisualViewModelTree<RNamedListOfChoiceItem, RNamedListOfChoice, RNamedListActionedMenuItem>
    {
        public RNamedListActionedMenu()
        {
        }

        public RNamedListActionedMenu(decimal namedListOfChoiceID, ICommand command)
            : base(namedListOfChoiceID, command)
        {
        }

        /// <summary>
        /// The list is saved with its whole tree, so a new list gets its id here.
        /// </summary>
        public override void SaveMenuObject(IRSaveProvider provider)
        {
            try
            {
                provider.BeginTransaction(provider.ScriptState);
                Menu.Save(provider);
                provider.Commit();
            }
            catch (Exception ex)
            {
                provider.Rollback();
                throw new RGeneralException("Ошибка сохранения именованного списка.", ex);
            }
        }

        /// <summary>
        /// A new node gets a new branch, put in its parent branch's items (or in the list's top
        /// items).
        /// </summary>
        public override RBaseVisualViewModelTreeItem add_elementObject(RBaseVisualViewModelTreeItem newMI, RBaseVisualViewModelTreeItem curItem)
        {
            RNamedListActionedMenuItem parent = curItem as RNamedListActionedMenuItem;
            RNamedListOfChoiceItem item = new RNamedListOfChoiceItem();
            item.New = true;
            item.ID = -1;
            item.IdNamedListOfChoice = Menu.ID;
            item.Name = newMI.Header;
            RNamedListActionedMenuItem node = new RNamedListActionedMenuItem(item);
            node.Parent = newMI.Parent;
            node.ItemCommand = newMI.ItemCommand;
            node.NamedListOfChoice = Menu;
            if (parent != null)
            {
                if (parent.ChildrenItems == null)
                    parent.ChildrenItems = new System.Collections.ObjectModel.ObservableCollection<IViewModelMenuItem>();
                ((RNamedListOfChoiceItem)parent.Item).Items.Add(item);
            }
            else
            {
                Menu.Items.Add(item);
            }
            return node;
        }
    }
}
