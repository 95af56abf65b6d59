namespace QUARATOR.DataExport.DALDAVEL.Applications.Views {
  /// <summary>
  /// Логика взаимодействия для RUserSWIFTRuleView.xaml
  /// </summary>
  public partial class RUserSWIFTRuleView : QUARATOR.View.Core.RContentControl
  {
        public RUserSWIFTRuleView()
        {
            // Must stay the first statement so XAML-declared elements exist before any later use.
            InitializeComponent();
        }
    }
}
