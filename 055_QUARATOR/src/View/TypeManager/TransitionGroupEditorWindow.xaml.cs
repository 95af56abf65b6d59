/*
 * Code-behind for a XAML-defined control deriving from RContentControl; the class body holds only
 * the constructor that loads its markup.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Controls;
using QUARATOR.Core;
using QUARATOR.Core.Converters;
using QUARATOR.Core.Definitions;
using QUARATOR.Core.Helpers;
using QUARATOR.TypeManager;
using QUARATOR.Data;
using QUARATOR.Framework;
using QUARATOR.Interfaces;
using QUARATOR.View.Core;
using QUARATOR.View.Core.Commands;
using QUARATOR.View.Core.Services;
using QUARATOR.Wrappers;

namespace QUARATOR.View.TypeManager
{
    /// <summary>
    /// Interaction logic for TransitionGroupEditorWindow.xaml
    /// </summary>
    public partial class TransitionGroupEditorWindow : RContentControl
    {
        public TransitionGroupEditorWindow()
        {
            // Builds the element tree declared in the paired XAML; named elements stay null until
            // this returns, so any code added here must follow it.
            InitializeComponent();
        }
    }
}
