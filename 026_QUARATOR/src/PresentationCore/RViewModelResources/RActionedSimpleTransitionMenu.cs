using System.Collections.ObjectModel;
using System.Windows.Input;
using QUARATOR.AbstractInterfaces;
using QUARATOR.Business.TypeManager;
using QUARATOR.ViewModel;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.PresentationCore.RViewModelResources
{
    ///<summary>
    /// Taблица представления дерева типизированного меню,управляющего только переключением 
    ///отображения другого вызываемого контрола.
    /// </summary>
    public class RActionedSimpleTransitionMenu : RBaseActionedTypicalMenu
    {
        #region Constructors
        /// <summary>
        /// Конструктор контрола с типизированным меню и командой.
        /// </summary>
        public RActionedSimpleTransitionMenu(RTypicalMenu typicalMenu, ICommand command)
            : base(typicalMenu.ID, command)
        {
            // The supplied menu is kept as given, so the Menu getter never creates or loads a new
            // one for this instance.
            this.m_Menu = typicalMenu;
        }
        /// <summary>
        /// Конструктор контрола с определенной команой, и типом меню.
        /// </summary>
        public RActionedSimpleTransitionMenu(RTypicalMenu typicalMenu, ICommand command, decimal MNMD)
            : this(typicalMenu, command)
        {
            this.m_MenuType = MNMD;
        }
        #endregion Constructors
        #region Methods
        /// <summary>
        /// Overrides the base bind, which the ObservableMenu getter calls, so the tree is built of
        /// transition items. It reads children from ChildrenItems rather than by reflection.
        /// </summary>
        protected override void bind(RTypicalMenuItem mi, RBaseVisualViewModelTreeItemWithObject parentActionMi, ObservableCollection<IViewModelMenuItem> list)
        {
            RActionedTransitionMenuItem actMi = new RActionedTransitionMenuItem(mi);
            actMi.Parent = parentActionMi;
            actMi.ItemCommand = this.ActionCommand;
            list.Add(actMi);
            if (mi.ChildrenItems != null && mi.ChildrenItems.Count > 0)
            {
                actMi.ChildrenItems = new ObservableCollection<IViewModelMenuItem>();
                foreach (RTypicalMenuItem menuitem in mi.ChildrenItems)
                {
                    bind(menuitem, actMi, actMi.ChildrenItems);
                }
            }
        }
        #endregion Methods
    }
}
