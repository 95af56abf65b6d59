/*
 * Creates a WPF view that is defined entirely by the XAML half of this partial class; the code
 * here only starts the generated loading step.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Core;
using QUARATOR.Controls;
using QUARATOR.Core.Commands;
using MIROTOR.ProvidersStorage;
using QUARATOR.Core.Query;
using QUARATOR.Core.Context;
using QUARATOR.Financial.Classes.DataSettings;
using QUARATOR.Core.Controls;
using QUARATOR.Core.Server;
using QUARATOR.Core.Services;
using QUARATOR.Core.Services.IEO;
using QUARATOR.ProviderServices;
using QUARATOR.ProviderService.DALDAVEL.Applications.ObjectModel;
using QUARATOR.Core.Data;
using System.Windows.Controls.Primitives;
using QUARATOR.Core.Classes;
using QUARATOR.Controls.Xaml;
using QUARATOR.View.Core;

namespace QUARATOR.ProviderService.DALDAVEL.Applications.Views
{
    public partial class TreeKindOfPayment2
    {
        /// <summary>
        /// A public parameterless constructor lets XAML that declares this view, and the designer,
        /// create it.
        /// </summary>
        public TreeKindOfPayment2()
        {
            // Builds the visual tree from the markup; code that reads named elements or changes
            // the layout belongs after this line.
            InitializeComponent();
        }
    }
}
