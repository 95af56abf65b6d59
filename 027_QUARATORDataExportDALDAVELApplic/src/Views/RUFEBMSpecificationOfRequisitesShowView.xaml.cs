/*
 * View control that is built from its paired XAML markup when constructed.
 */
namespace QUARATOR.DataExport.DALDAVEL.Applications.Views {
  /// <summary>
  /// Логика взаимодействия для RUFEBMSpecificationOfRequisitesShowView.xaml
  /// </summary>
  public partial class RUFEBMSpecificationOfRequisitesShowView : QUARATOR.View.Core.RContentControl
  {
        public RUFEBMSpecificationOfRequisitesShowView()
        {
            // Until this returns, elements named in the markup are null.
            InitializeComponent();
        }
    }
}
