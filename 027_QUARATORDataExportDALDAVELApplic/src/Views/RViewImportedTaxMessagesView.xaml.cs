/*
 * Code-behind for a view; constructing it loads the elements declared in its XAML file into this
 * control.
 */
namespace QUARATOR.DataExport.DALDAVEL.Applications.Views {
    /// <summary>
    /// Логика взаимодействия для RViewImportedTaxMessagesView.xaml
    /// </summary>
    public partial class RViewImportedTaxMessagesView : QUARATOR.View.Core.RContentControl
  {
        public RViewImportedTaxMessagesView()
        {
            InitializeComponent();
        }
    }
}
