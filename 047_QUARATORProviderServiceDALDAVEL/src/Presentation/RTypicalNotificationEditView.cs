using System.Windows;
using System.Windows.Controls;
using QUARATOR.Controls;
using QUARATOR.Core.Commands;
using QUARATOR.Core;
using QUARATOR.View.Core;
using MIROTOR.ProvidersStorage;
using QUARATOR.Core.Controls;
using QUARATOR.Core.Services;
using QUARATOR.Core.Services.IEO;
using QUARATOR.ProviderServices;
using QUARATOR.Core.Context;
using QUARATOR.ExternalSystem.Providers;
using QUARATOR.Core.Data;
using QUARATOR.Client.DALDAVEL.Commands;

namespace QUARATOR.ProviderService.DALDAVEL.Presentation
{
    public partial class RTypicalNotificationEditView
    {
        /// <summary>
        /// The layout binds the typical notification's event, form, channel, sending and keeping
        /// modes and report to the view model; it names no elements.
        /// </summary>
        public RTypicalNotificationEditView()
        {
            InitializeComponent();
        }
    }
}
