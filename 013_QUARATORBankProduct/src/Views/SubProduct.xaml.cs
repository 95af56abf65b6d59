/*
 * Code-behind for the sub-product view; its constructor only loads the markup through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace QUARATOR.BankProduct.Views
{
    /// <summary>
    /// Interaction logic for SubProduct.xaml.
    /// </summary>
    public partial class SubProduct : QUARATOR.View.Core.RObservableContentControl
    {
        public SubProduct()
        {
            InitializeComponent();
        }
    }
}
