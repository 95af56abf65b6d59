/*
 * Backs a WPF user control whose whole layout comes from its markup, so constructing it does
 * nothing beyond loading that markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using QUARATOR.Core;
using QUARATOR.Core.Basic.Converter;
using QUARATOR.Core.Basic.DataType;
using QUARATOR.Core.Basic.PageTag;
using QUARATOR.Core.Resource;
using QUARATOR.TypeManager.Converter;

namespace QUARATOR.TypeManager.Report
{
    /// <summary>
    /// Interaction logic for EditNamedParameterDialog.xaml
    /// </summary>
    public partial class EditNamedParameterDialog : UserControl
    {
        public EditNamedParameterDialog()
        {
            // This must run before any named element is touched, because it creates them from the
            // markup.
            InitializeComponent();
        }
    }
}
