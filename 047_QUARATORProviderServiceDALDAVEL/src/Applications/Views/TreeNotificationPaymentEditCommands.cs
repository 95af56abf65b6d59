using System.Windows;
using QUARATOR.Controls;
using QUARATOR.Core;
using QUARATOR.Core.Commands;
using QUARATOR.Core.Context;
using QUARATOR.Core.Server;
using QUARATOR.Core.Services;
using QUARATOR.Core.Services.IEO;
using QUARATOR.ProviderServices;
using QUARATOR.ProviderService.DALDAVEL.Applications.ObjectModel;
using QUARATOR.Core.Data;
using System.Windows.Threading;
using QUARATOR.Controls.Xaml;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using QUARATOR.ExternalSystem.Commands;
using QUARATOR.Client.DALDAVEL.Commands;
using QUARATOR.Core.Localization;
using QUARATOR.Core.Services.StateMachine;
using QUARATOR.Client.DALDAVEL.StateMachine;
using QUARATOR.View.Core;
using QUARATOR.Payment.DALDAVEL;
using QUARATOR.TypeManager;
using QUARATOR.TypeManager.Interfaces;

namespace QUARATOR.ProviderService.DALDAVEL.Applications.Views
{
}
