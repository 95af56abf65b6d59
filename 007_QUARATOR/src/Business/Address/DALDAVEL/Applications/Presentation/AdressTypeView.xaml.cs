/*
 * Code-behind that loads its XAML; its data grid selection handler has an empty body, so selection
 * changes take no action here.
 */
namespace QUARATOR.Business.Address.DALDAVEL.Applications.Presentation
{
    using System.Windows;
    using System.Windows.Controls;
    using QUARATOR.Core;
    using QUARATOR.Core.Collection.Core;
    using QUARATOR.View.Core;

    public partial class AdressTypeView : RContentControl
    {
        public AdressTypeView()
        {
            InitializeComponent();
        }

        private void RDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
    }
}
