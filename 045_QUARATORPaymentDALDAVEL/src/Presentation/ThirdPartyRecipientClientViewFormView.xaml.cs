/*
 * Code-behind for the third-party recipient client view form. It only loads its XAML layout.
 */
using QUARATOR.View.Core;

namespace QUARATOR.Payment.DALDAVEL.Presentation {
  /// <summary>
  /// Логика взаимодействия для ThirdPartyRecipientClientViewFormView.xaml
  /// </summary>
  public partial class ThirdPartyRecipientClientViewFormView : RContentControl {
    public ThirdPartyRecipientClientViewFormView() {
      InitializeComponent();
    }
  }
}
