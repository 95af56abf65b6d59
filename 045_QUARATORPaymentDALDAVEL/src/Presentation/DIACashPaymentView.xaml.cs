/*
 * Code-behind for a tabbed payment screen built on RContentControl. Its only work is loading the
 * markup in the constructor, so what the tabs show and edit comes from the bindings declared there
 * and from the data context the screen is given.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Core.My.Resources;
using QUARATOR.Payment.Migom;
using QUARATOR.Payment.DALDAVEL.Presentation.Validation;
using QUARATOR.Payment.DALDAVEL.V1_8_14.Methodical.OperationServiceProvider;
using QUARATOR.Payment.DALDAVEL.V1_8_14.ReferenceServices.DIA;
using QUARATOR.Utils.General;
using QUARATOR.Utils.General.Exceptions;
using QUARATOR.Utils.General.ServiceProvider;
using QUARATOR.View.Core;
using QUARATOR.View.Core.DataBinding;

using QUARATOR.Payment.DALDAVEL.V1_8_14.Presentation.Document;
using QUARATOR.Payment.DALDAVEL.V1_8_14.ReferenceServices;
using QUARATOR.Payment.DALDAVEL.V1_8_14.Presentation;
using QUARATOR.Payment.DALDAVEL.V1_8_14.Handbook;

using QUARATOR.Payment.DALDAVEL.Presentation.Element;
using QUARATOR.Payment.DALDAVEL.V1_8_14.OperationCore.Document;
using QUARATOR.Payment.DALDAVEL.V1_8_14.OperationCore.OperationActivity;
using QUARATOR.Payment.DALDAVEL.V1_8_14.MakeInitialStagePrintFormsActivity;
using QUARATOR.Utils.General.HistoricalVersion;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{

    /// <summary>
    /// Логика взаимодействия для DIACashPaymentView.xaml
    /// </summary>
    public partial class DIACashPaymentView : RContentControl
    {
        /// <summary>
        /// Tabbed screen with tabs named Main, Recipient, DIARecipient, AddInfo and Result, each
        /// bound to the payment the view model holds.
        /// </summary>
        public DIACashPaymentView()
        {
            // Builds the element tree from the markup. Named elements and bindings exist only
            // after this call, so any code added to the constructor that touches them must come
            // after it.
            InitializeComponent();
        }

    }
}
