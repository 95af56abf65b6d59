/*
 * Code-behind for the view paired with this editor's markup, an RContentControl whose constructor
 * only loads its XAML through InitializeComponent.
 */
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.ProviderServices.Notification;
using QUARATOR.Controls.Xaml;
using QUARATOR.ObjectWithTypeRendering;
using QUARATOR.ProviderService.DALDAVEL.Applications.ViewModels;
using QUARATOR.UICommand;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.ProviderService.DALDAVEL.Presentation
{
    public partial class NotificationFormSubscriptionEditorView : RContentControl
    {
        public NotificationFormSubscriptionEditorView()
        {
            InitializeComponent();
        }
    }
}
