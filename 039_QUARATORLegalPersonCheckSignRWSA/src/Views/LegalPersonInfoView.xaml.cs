namespace QUARATOR.LegalPersonCheckSign.RWS.Applications.Views
{
  /// <summary>
  /// View of a signature-sample card: its name, dates and state, the card image, and the buttons
  /// that load it from a file or a scanner, save or cancel
  /// </summary>
  public partial class LegalPersonInfoView : QUARATOR.View.Core.RContentControl
  {
    public LegalPersonInfoView()
    {
      InitializeComponent();
    }
  }
}
