using System.Windows.Controls;
using QUARATOR.Controls.Xaml;
using QUARATOR.View.Core;
namespace QUARATOR.Documents.DALDAVEL.Presentation
{
    /// <summary>
    /// Логика взаимодействия для TrustView.xaml
    /// </summary>
    public partial class TrustView : RContentControl
    {
        public TrustView()
        {
            // InitializeComponent creates the agreement and third-party grids, so it must run
            // first.
            InitializeComponent();
        }
    }
}
