/*
 * Code-behind for a XAML-defined RContentControl. Its only code is the constructor, which loads
 * the markup compiled with this partial class through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

using QUARATOR.Business.Agree;
using QUARATOR.Business.Agree.Classifier;
using QUARATOR.Business.Core;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.Business.ProviderServices.Notification;
using QUARATOR.Business.TypeManager;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.View.Core;
using QUARATOR.Controls.Xaml;

namespace QUARATOR.ProviderService.DALDAVEL.Presentation
{
    public partial class RNotificationEventView : RContentControl
    {
        public RNotificationEventView()
        {
            InitializeComponent();
        }
    }
}
