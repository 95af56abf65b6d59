/*
 * Code-behind for the test settings view; the constructor only loads the content defined in XAML.
 */
using System.Windows.Controls;

namespace QUARATOR.ReportGeneration.ReportEditor.test
  {
  /// <summary>
  /// Логика взаимодействия для ReportTestSettingView.xaml
  /// </summary>
  public partial class RReportTestSettingView : ContentControl
    {
    public RReportTestSettingView()
      {
      InitializeComponent ();

      }

    }
  }
