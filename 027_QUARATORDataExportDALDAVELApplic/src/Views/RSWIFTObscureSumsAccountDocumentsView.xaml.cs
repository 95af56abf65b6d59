/*
 * Code-behind for a view control: its constructor only loads the element tree declared in the
 * paired XAML markup.
 */
namespace QUARATOR.DataExport.DALDAVEL.Applications.Views {
  /// <summary>
  /// Логика взаимодействия для RSWIFTObscureSumsAccountDocumentsView.xaml
  /// </summary>
  public partial class RSWIFTObscureSumsAccountDocumentsView : QUARATOR.View.Core.RContentControl
  {
        public RSWIFTObscureSumsAccountDocumentsView()
        {
            InitializeComponent();
        }
    }
}
