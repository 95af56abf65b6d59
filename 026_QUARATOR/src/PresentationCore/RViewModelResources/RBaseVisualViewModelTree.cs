/*
 * Holds the menu state a visual tree view model exposes to bindings: the menu item collection, a
 * menu ID, and the commands for menu clicks and item actions.
 */
namespace QUARATOR.PresentationCore.RViewModelResources
{
    using QUARATOR.Core;
    using QUARATOR.Common;
    using QUARATOR.ViewModel.Core;
    using QUARATOR.Core.Event;
    using System.Windows.Input;
    using System.Collections.ObjectModel;

    /// <summary>
    /// Дерево объектов модели представления
    /// </summary>
    public class RBaseVisualViewModelTree : ObservableObject
    {
        protected ObservableCollection<IViewModelMenuItem> m_menuActioned;
        protected decimal m_MenuID;
        protected ICommand m_ActionCommand;
        protected ICommand m_MenuCommand;

        public ICommand MenuCommand
        {
            get { return m_MenuCommand; }
            set { m_MenuCommand = value; }
        }

        public ICommand ActionCommand
        { 
            get { return m_ActionCommand; } 
            set { m_ActionCommand = value; } 
        }

        public object MenuCommandParameter { get; set; }

        public decimal MenuID
        {
            get { return m_MenuID; }
            set { m_MenuID = value; }
        }

        /// <summary>
        /// Virtual so subclasses can supply the menu. Only this setter raises PropertyChanged, so
        /// replacing the commands or MenuID does not refresh bindings.
        /// </summary>
        public virtual ObservableCollection<IViewModelMenuItem> ObservableMenu
        {
            get { return m_menuActioned; }
            set 
            {
                m_menuActioned = value;
                RaisePropertyChanged("ObservableMenu");
            }
        }
    }
}
