/*
 * Code-behind for the stoplist changes view; it only loads the XAML-defined content through
 * InitializeComponent and has no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.View.Core;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Presentation
{
    /// <summary>
    /// Interaction logic for ClientStoplistChangesView.xaml
    /// </summary>
    public partial class ClientStoplistChangesView :RContentControl
    {
        public ClientStoplistChangesView()
        {
            InitializeComponent();
        }
    }
}
