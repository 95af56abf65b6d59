/*
 * Code-behind for the payment template editing view. It adds no logic beyond loading its XAML
 * layout in the constructor.
 */
using System.Windows;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Money;
using QUARATOR.Business.Payment;
using QUARATOR.Core;
using QUARATOR.View.Core;

namespace QUARATOR.Payment.DALDAVEL.Presentation {
  /// <summary>
  /// Interaction logic for PaymentTemplateEditView.xaml
  /// </summary>
  public partial class PaymentTemplateEditView : RContentControl {
    public PaymentTemplateEditView() {
      InitializeComponent();
    }
  }
}
