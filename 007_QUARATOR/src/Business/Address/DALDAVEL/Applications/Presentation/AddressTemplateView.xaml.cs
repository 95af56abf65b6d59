/*
 * Code-behind that loads its XAML and routes each data grid cell's GotFocus event to the shared
 * GotFocusCommon handler, passing false as its third argument.
 */
namespace QUARATOR.Business.Address.DALDAVEL.Applications.Presentation
{
    using System.Windows;
    using System.Windows.Controls;
    using QUARATOR.Business.Core;
    using QUARATOR.Core;
    using QUARATOR.Core.Collection.Core;
    using QUARATOR.View.Core;

    public partial class AddressTemplateView : RContentControl
    {
        public AddressTemplateView()
        {
            InitializeComponent();
        }

        private void DataGridCell_GotFocus(object sender, RoutedEventArgs e)
        {
            GotFocusCommon.DataGridCell_GotFocus(sender, e, false);
        }
    }
}
