/*
 * Supplies separator entries for menu trees as shared instances. Each IViewModelMenuItem member
 * returns a fixed value: empty header, null command, children and icon, false for Checked and
 * Enabled, true for IsSeparator. Its only state is the two flags IsToolBarEnabled and
 * IsContextMenuEnabled. Because menu trees use the shared Empty instances, changing either flag
 * affects every place that separator appears. The toolbar variant keeps its own shared instance,
 * with context-menu use turned off.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core;
using QUARATOR.View.Core;
using QUARATOR.Unity.Core;

namespace QUARATOR.ViewModel.Core
{
    /// <summary>
    /// Conains props for separator. Implements Singleton
    /// </summary>
    public class RViewModelSeparator : ObservableObject, IViewModelMenuItem
    {
        /// <summary>
        /// Creates the shared instance when the type is first used.
        /// </summary>
        static RViewModelSeparator()
        {
            g_Empty = new RViewModelSeparator();
        }

        static RViewModelSeparator g_Empty;
        public static RViewModelSeparator Empty
        {
            get { return g_Empty; }
        }

        private bool _isToolBarEnabled = true;
        private bool _isContextMenuEnabled = true;

        #region IViewModelMenuItem Members

        public string Header
        {
            get { return string.Empty; }
        }

        public IViewModelMenuItem Parent
        {
            get { return null; }
        }

        public bool Checked
        {
            get { return false; }
        }
        public bool Enabled
        {
            get { return false; }
        }

        public System.Windows.Input.ICommand ItemCommand
        {
            get { return null; }
        }

        public object ItemCommandParameter
        {
            get { return null; }
        }

        public string HotKeyText
        {
            get { return string.Empty; }
        }

        public bool IsSeparator
        {
            get { return true; }
        }

        /// <summary>
        /// Null rather than empty, so code that walks children must check for it;
        /// RViewModelMenuItem.GetAllChildrenItems adds a separator without descending into it.
        /// </summary>
        public ObservableCollection<IViewModelMenuItem> ChildrenItems
        {
            get { return null; }
        }

        /// <summary>
        /// Raises a change notification; the IsContextMenuEnabled setter does not.
        /// </summary>
        public bool IsToolBarEnabled
        {
            get 
            {
                return _isToolBarEnabled;
            }
            set 
            { 
                _isToolBarEnabled = value;
                RaisePropertyChanged(() => IsToolBarEnabled);
            }
        }

        public bool IsContextMenuEnabled
        {
            get
            {
                return _isContextMenuEnabled;
            }
            set
            {
                _isContextMenuEnabled = value;
            }
        }

        public object Icon
        {
            get { return null; }
        }

        public string IconName
        {
            get { return string.Empty; }
        }

        public System.Windows.Input.KeyGesture Gesture
        {
            get { return null; }
        }

        public System.Windows.Input.KeyBinding HotKeyBinding
        {
            get { return null; }
        }

        /// <summary>
        /// Null, not a list containing the separator.
        /// </summary>
        public List<IViewModelMenuItem> AllChildrenItems
        {
            get { return null; }
        }

        public string ToolTip
        {
            get { return null; }
        }

        #endregion
    }

    /// <summary>
    /// Conains props for toolbar separator. Implements Singleton
    /// </summary>
    public class RViewModelToolbarSeparator : RViewModelSeparator
    {
        /// <summary>
        /// Its own shared instance hides the base Empty, so RViewModelToolbarSeparator.Empty and
        /// RViewModelSeparator.Empty are distinct objects.
        /// </summary>
        static RViewModelToolbarSeparator()
        {
            g_Empty = new RViewModelToolbarSeparator();

            // Set once on the shared instance, so every use of this Empty reports
            // IsContextMenuEnabled as false.
            g_Empty.IsContextMenuEnabled = false;
        }

        static new RViewModelToolbarSeparator g_Empty;
        public static new RViewModelToolbarSeparator Empty
        {
            get { return g_Empty; }
        }
    }
}
