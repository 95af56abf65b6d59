/*
 * Code-behind of the view shown by RSetLocalOperDateActivity. It only loads its XAML; its data
 * comes from RSetLocalOperDateViewModel.
 */
using System.Windows;
using System.Windows.Controls;

namespace QUARATOR.View.Core
{
    /// <summary>
    /// Interaction logic for SetLocalOperDateView.xaml
    /// </summary>
    public partial class SetLocalOperDateView : RContentControl
    {
        public SetLocalOperDateView()
        {
            InitializeComponent();
        }
    }
}
