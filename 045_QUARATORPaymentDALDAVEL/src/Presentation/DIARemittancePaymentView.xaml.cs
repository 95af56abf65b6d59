/*
 * Code-behind for a remittance payment screen built on RContentControl. It holds no state or
 * handlers of its own, so its behaviour comes from the markup loaded in the constructor and from
 * the data context assigned to it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using QUARATOR.Payment.Migom;
using QUARATOR.Payment.DALDAVEL.Presentation.Validation;
using QUARATOR.Payment.DALDAVEL.V1_8_14.Methodical.OperationServiceProvider;
using QUARATOR.Payment.DALDAVEL.V1_8_14.ReferenceServices;
using QUARATOR.Payment.DALDAVEL.V1_8_14.ReferenceServices.DIA;
using QUARATOR.Utils.General;
using QUARATOR.Utils.General.Exceptions;
using QUARATOR.Utils.General.HistoricalVersion;
using QUARATOR.Utils.General.ServiceProvider;
using QUARATOR.View.Core;
using QUARATOR.View.Core.DataBinding;
using QUARATOR.Payment.DALDAVEL.V1_8_14.Handbook;
using QUARATOR.Payment.DALDAVEL.V1_8_14.OperationCore.OperationActivity;
using QUARATOR.Payment.DALDAVEL.V1_8_14.OperationCore.Document;
using QUARATOR.Payment.DALDAVEL.V1_8_14.MakeInitialStagePrintFormsActivity;
using QUARATOR.Payment.DALDAVEL.V1_8_14.Presentation;
using QUARATOR.Payment.DALDAVEL.V1_8_14.Presentation.Document;
using QUARATOR.Payment.DALDAVEL.Presentation.Element;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    /// <summary>
    /// Логика взаимодействия для DIARemittancePaymentView.xaml
    /// </summary>
    public partial class DIARemittancePaymentView : RContentControl
    {
        /// <summary>
        /// Kept parameterless, as WPF requires when a control is created from markup.
        /// </summary>
        public DIARemittancePaymentView()
        {
            // Loads the markup; the elements declared there can be used only after this returns.
            InitializeComponent();
        }

    }
}
