/*
 * Builds a WPF view whose content is set entirely by the XAML half of this partial class; the code
 * half only starts the generated loader.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using QUARATOR.Controls;
using QUARATOR.Controls.Xaml;
using QUARATOR.Core;
using QUARATOR.Core.Commands;
using QUARATOR.View.Core;
using MIROTOR.ProvidersStorage;
using QUARATOR.Core.Controls;
using QUARATOR.Core.Services;
using QUARATOR.Core.Services.IEO;
using QUARATOR.ProviderServices;
using QUARATOR.Payment.Classes;
using QUARATOR.Core.Context;

namespace QUARATOR.ProviderService.DALDAVEL.Presentation
{
    /// <summary>
    /// Окно для выбора получателя платежа и сумме платежа
    /// </summary>
    public partial class RLegalPaymentRecipientSelectView
    {
        /// <summary>
        /// Kept public and parameterless so the view can be declared in markup or created in code.
        /// </summary>
        public RLegalPaymentRecipientSelectView()
        {
            // Creates the controls defined in the markup; named element fields are null before
            // this call returns.
            InitializeComponent();
        }
    }

}
