/*
 * Code-behind for the client details view; the constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;
using QUARATOR.View.Core;

namespace QUARATOR.Client.DALDAVEL.Presentation
{
    /// <summary>
    /// Interaction logic for ClientDetailsView.xaml
    /// </summary>
    public partial class ClientDetailsView : RContentControl
    {
        public ClientDetailsView()
        {
            InitializeComponent();
        }     
    }
}
