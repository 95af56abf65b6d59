/*
 * Code-behind for a XAML-defined control deriving from RContentControl; apart from loading its
 * markup at construction, it adds no behaviour of its own.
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
    /// Interaction logic for TreeConditionValidationRuleWindow.xaml
    /// </summary>
    public partial class TreeConditionValidationRuleWindow : RContentControl
    {
        public TreeConditionValidationRuleWindow()
        {
            // Loads the paired XAML into this instance; fields for named elements are only
            // assigned by this call, so any constructor logic touching them must come after it.
            InitializeComponent();
        }
    }
}
