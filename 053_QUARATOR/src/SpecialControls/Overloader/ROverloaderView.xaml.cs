/*
 * Code-behind for a WPF view derived from RContentControl, whose constructor only loads the markup
 * from the matching XAML.
 */
using System.Linq.Expressions;
using System.Xml.Serialization;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core.OperationEngine.Data.ObjectControl;
using QUARATOR.Opt;
using QUARATOR.PresentationCore;
using QUARATOR.XamlControls;
using QUARATOR.XamlControls.ObjectControl;
using QUARATOR.XamlControls.WorkSpace;
using QUARATOR.XamlExtension;
using QUARATOR.Controls.NamedValue;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.Controls.Wpf;
using QUARATOR.CoreActivities;
using Microsoft.Win32;
using QUARATOR.View.Core;
using System.Windows.Controls;
using System.Windows;

namespace QUARATOR.SpecialControls.Overloader
{
    /// <summary>
    /// Логика взаимодействия для ROverloaderView.xaml
    /// </summary>
    public partial class ROverloaderView : RContentControl
    {
        public ROverloaderView()
        {
            // InitializeComponent loads the XAML-defined content and connects its named elements,
            // which stay unset until this call returns.
            InitializeComponent();
        }
    }
}
