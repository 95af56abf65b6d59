using QUARATOR.View.Core;

namespace QUARATOR.Payment.DALDAVEL.Presentation {
  /// <summary>
  /// Interaction logic for SetExchangeRateByTreeView.xaml
  /// </summary>
  public partial class SetExchangeRateByTreeView : RContentControl {
    /// <summary>
    /// Code-behind only loads the markup; there is no logic here.
    /// </summary>
    public SetExchangeRateByTreeView() {
      InitializeComponent();
    }
  }
}
