/*
 * Code-behind for a holiday view whose constructor only loads the content defined in its XAML.
 */
using System.Windows.Controls;

using QUARATOR.View.Core;
using System.Windows;


namespace QUARATOR.Address.DALDAVEL.Presentation
{
    /// <summary>
    /// Interaction logic for RHolydayView.xaml
    /// </summary>
    public partial class RHolydayView : RContentControl
     {
        public RHolydayView()
        {
            InitializeComponent();            
        }
    }
}
