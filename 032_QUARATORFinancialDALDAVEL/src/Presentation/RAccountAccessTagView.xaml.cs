/*
 * Code-behind for a WPF view derived from RContentControl; the class adds no members besides a
 * constructor that calls InitializeComponent to build the elements declared in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

using QUARATOR.Financial.DALDAVEL.Applications.Activities;
using QUARATOR.View.Core;
using QUARATOR.Financial.DALDAVEL.Applications.ViewModels;
using QUARATOR.Financial.DALDAVEL.Applications.Actions;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Financial.DALDAVEL.Presentation
{
    /// <summary>
    /// Interaction logic for RAccountAccessTagView.xaml
    /// </summary>
    public partial class RAccountAccessTagView : RContentControl
    {
        public RAccountAccessTagView()
        {
            InitializeComponent();
        }
    }
}
