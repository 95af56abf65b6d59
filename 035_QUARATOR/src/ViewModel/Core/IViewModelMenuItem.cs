/*
 * Menu entry model for binding. It holds display texts, checked and enabled state, a command with
 * its parameter, an icon and a hot key, and links to its children and to its Parent.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Collections.ObjectModel;
using QUARATOR.Core;

namespace QUARATOR.ViewModel.Core
{
    public interface IViewModelMenuItem : INotifyPropertyChanged
    {
        string ToolTip { get; }
        string Header { get; }
        bool Checked { get; }
        ICommand ItemCommand { get; }
        object ItemCommandParameter { get; }
        string HotKeyText { get; }
        bool Enabled { get; }
        bool IsSeparator { get; }

        object Icon { get; }

        string IconName { get; }

        KeyGesture Gesture { get; }

        KeyBinding HotKeyBinding { get; }

        /// <summary>
        /// ChildrenItems is observable, so bound menus see changes; AllChildrenItems is a plain
        /// List and raises no change notifications.
        /// </summary>
        ObservableCollection<IViewModelMenuItem> ChildrenItems { get; }

        List<IViewModelMenuItem> AllChildrenItems { get; }

        IViewModelMenuItem Parent { get; }
    }
}
