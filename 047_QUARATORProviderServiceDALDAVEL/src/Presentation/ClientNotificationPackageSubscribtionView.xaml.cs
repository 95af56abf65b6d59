/*
 * Code-behind for a XAML-defined RContentControl in the presentation namespace. It holds no logic
 * of its own; the constructor only builds the visual tree declared in its markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using QUARATOR.View.Core;
using System.IO.IsolatedStorage;
using QUARATOR.Business.Core;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Activity.Core;
using QUARATOR.Application;
using QUARATOR.BankOperation;
using DALDAVEL.DALDAVELService;
using QUARATOR.Business.Core.Client;
using System.Windows.Controls.Primitives;
using QUARATOR.Core;
using QUARATOR.Business.ProviderServices.Notification;

namespace QUARATOR.ProviderService.DALDAVEL.Presentation
{
    public partial class RClientNotificationPackageSubscribtionView : RContentControl
    {
        public RClientNotificationPackageSubscribtionView()
        {
            // InitializeComponent loads the markup compiled with this partial class and must run
            // before any named element from it is used.
            InitializeComponent();
        } 
    }
}
