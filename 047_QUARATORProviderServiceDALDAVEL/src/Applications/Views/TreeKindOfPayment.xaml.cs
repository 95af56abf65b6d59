/*
 * Builds a WPF view whose content, bindings and base type are set by the XAML half of this partial
 * class; this half only runs the generated loader.
 */
using QUARATOR.Core;
using QUARATOR.Controls;
using QUARATOR.Core.Commands;
using MIROTOR.ProvidersStorage;
using QUARATOR.Financial.Classes.DataSettings;
using QUARATOR.Core.Controls;
using QUARATOR.Core.Server;
using QUARATOR.Core.Services;
using QUARATOR.Core.Services.IEO;
using QUARATOR.ProviderServices;
using System.Windows.Controls; 
using QUARATOR.Core.Classes;
using QUARATOR.Controls.Xaml;
using QUARATOR.View.Core;

namespace QUARATOR.ProviderService.DALDAVEL.Applications.Views
{
    public partial class TreeKindOfPayment
    {
        public TreeKindOfPayment()
        {
            // Loads the compiled markup and wires up its named elements; any code added here must
            // come after this call, because those element fields stay null until it returns.
            InitializeComponent();
        }
    }
}
