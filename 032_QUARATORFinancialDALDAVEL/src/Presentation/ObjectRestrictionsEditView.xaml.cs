/*
 * Code-behind for a WPF view derived from RContentControl; creating it only runs
 * InitializeComponent, which builds the controls declared in the paired XAML file.
 */
using System.Windows;
using System.Windows.Controls;

namespace QUARATOR.Financial.DALDAVEL.Presentation
{
    using QUARATOR.View.Core;
    using QUARATOR.Financial.DALDAVEL.Applications.Activities;

    /// <summary>
    /// Interaction logic for ObjectRestrictionsEditView.xaml
    /// </summary>
    public partial class ObjectRestrictionsEditView : RContentControl
    {
        public ObjectRestrictionsEditView()
        {
            InitializeComponent();
        }
    }
}
