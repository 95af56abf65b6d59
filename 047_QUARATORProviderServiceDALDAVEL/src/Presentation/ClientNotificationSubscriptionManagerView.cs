/*
 * Builds a WPF view whose layout and data bindings all come from the XAML half of this partial
 * class; the code half holds only the constructor that loads that markup.
 */
using System.Windows.Controls;
using QUARATOR.Controls;
using QUARATOR.Core;
using QUARATOR.View.Core;
using QUARATOR.Core.Context;
using QUARATOR.Core.Controls;
using QUARATOR.Core.Data;
using QUARATOR.Core.Services;
using QUARATOR.Core.Services.IEO;
using QUARATOR.ProviderServices;
using MIROTOR.ProvidersStorage;
using QUARATOR.Client.DALDAVEL.StateMachine;
using QUARATOR.LegalPayment.Agree;
using QUARATOR.Controls.Xaml;
using QUARATOR.Agree.General;
using QUARATOR.Core.Commands;
using QUARATOR.Core.General;
using QUARATOR.Core.Services.StateMachine;

namespace QUARATOR.ProviderService.DALDAVEL.Presentation
{
    /// <summary>
    /// Представления для Типовых подписок на уведомления
    /// </summary>

    public partial class ClientNotificationSubscriptionManagerView
    {
        /// <summary>
        /// XAML and the designer need a public parameterless constructor to create the view from
        /// markup.
        /// </summary>
        public ClientNotificationSubscriptionManagerView()
        {
            // Runs the loader generated from the XAML, which creates the controls and assigns any
            // named element fields; code that uses them must run after it.
            InitializeComponent();
        }
    }
}
