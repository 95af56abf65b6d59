/*
 * Code-behind for the third-party recipient legal view form. It only loads its XAML layout.
 */
using QUARATOR.View.Core;

namespace QUARATOR.Payment.DALDAVEL.Presentation {
  /// <summary>
  /// Логика взаимодействия для ThirdPartyRecipientLegalViewFormView.xaml
  /// </summary>
  public partial class ThirdPartyRecipientLegalViewFormView : RContentControl {
    public ThirdPartyRecipientLegalViewFormView() {
      InitializeComponent();
    }
  }
}
