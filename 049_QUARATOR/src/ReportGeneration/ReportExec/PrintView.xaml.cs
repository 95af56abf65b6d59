/*
 * Code-behind for the PrintView content control: the constructor only calls InitializeComponent to
 * load the XAML, and the class adds no members, so what it shows comes from the markup or the base
 * control.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Controls;
using QUARATOR.View.Core;
using QUARATOR.Core;
using System.Windows.Threading;
using QUARATOR.Common;
using QUARATOR.Activity.Core;
using QUARATOR.Core.ReferenceProvider;
using QUARATOR.Business.TypeManager.Report;
using Microsoft.Office.Interop.Word;

namespace QUARATOR.ReportGeneration.ReportExec
{
    /// <summary>
    /// Interaction logic for PrintView.xaml
    /// </summary>
    public partial class PrintView : RContentControl
    {
		public PrintView()
        {
            InitializeComponent();
        }
		
    }
}
