using System.Windows.Controls;
using QUARATOR.Controls.Xaml;
using QUARATOR.Controls.Xaml.DataGridConverters;
using QUARATOR.View.Core;

namespace QUARATOR.Documents.DALDAVEL.Presentation
{
    /// <summary>
    /// Логика взаимодействия для TestamentView.xaml
    /// </summary>
    public partial class TestamentView : RContentControl
    {
        public TestamentView()
        {
            // InitializeComponent creates the heir and legacy grids and the product selector, so
            // it must run first.
            InitializeComponent();
        }
    }
}
