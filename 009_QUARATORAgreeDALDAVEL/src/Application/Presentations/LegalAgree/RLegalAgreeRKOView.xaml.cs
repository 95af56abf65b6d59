/*
 * Code-behind for the RLegalAgreeRKOView XAML control. Its constructor only loads the content
 * defined in the markup.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core.Common.Controls;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Money;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Framework.Common.Controls;
using QUARATOR.Core.Extension;
using QUARATOR.Controls.Xaml;

namespace QUARATOR.Agree.DALDAVEL.Application.Presentations.LegalAgree
{
    /// <summary>
    /// Interaction logic for RLegalAgreeRKOView.xaml
    /// </summary>
    public partial class RLegalAgreeRKOView : RContentControl
    {
        public RLegalAgreeRKOView()
        {
            // Must run before any named element from the markup is used.
            InitializeComponent();
        }
    }
}
