/*
 * Creates a view control whose constructor does nothing but load the elements declared in its XAML
 * markup.
 */
namespace QUARATOR.DataExport.DALDAVEL.Applications.Views {
  /// <summary>
  /// Логика взаимодействия для RUFEBMSpecialMessagesManageView.xaml
  /// </summary>
  public partial class RUFEBMSpecialMessagesManageView : QUARATOR.View.Core.RContentControl
  {
        public RUFEBMSpecialMessagesManageView()
        {
            InitializeComponent();
        }
    }
}
