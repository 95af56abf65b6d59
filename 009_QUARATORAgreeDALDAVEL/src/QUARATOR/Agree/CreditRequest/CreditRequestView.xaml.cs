/*
 * Code-behind for a WPF view derived from RContentControl, whose sole constructor builds the
 * content declared in the paired XAML.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Core;
using QUARATOR.View.Core;
using QUARATOR.Client.DALDAVEL.Presentation;
using System.Windows.Markup;

namespace QUARATOR.Agree.CreditRequest
{
    /// <summary>
    /// Interaction logic for CreditRequestView.xaml
    /// </summary>
    public partial class CreditRequestView : RContentControl
    {
        public CreditRequestView()
        {
            // Loads the XAML markup; without this call the view shows nothing and named elements
            // stay null.
            InitializeComponent();
        }
    }
}
