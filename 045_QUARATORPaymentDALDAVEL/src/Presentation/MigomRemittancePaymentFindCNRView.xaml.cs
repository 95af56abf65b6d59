/*
 * Code-behind built on RContentControl that only loads its markup. All behaviour comes from its
 * bindings and the data context it is given.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using QUARATOR.Payment.Migom;
using QUARATOR.Payment.DALDAVEL.V1_8_14.Methodical.ServiceProvider;
using QUARATOR.Utils.General;
using QUARATOR.Utils.General.Exceptions;
using QUARATOR.Utils.General.ServiceProvider;
using QUARATOR.View.Core;
using QUARATOR.View.Core.DataBinding;
using QUARATOR.View.Core.DataBinding.Paginator;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    /// <summary>
    /// Логика взаимодействия для MigomRemittancePaymentFindCNRView.xaml
    /// </summary>
    public partial class MigomRemittancePaymentFindCNRView : RContentControl
    {

        public MigomRemittancePaymentFindCNRView()
        {
            // Named elements and bindings from the markup exist only after this call.
            InitializeComponent();
        }

    }
}
