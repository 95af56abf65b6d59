/*
 * Code-behind for the card-statement view; its constructor only loads the XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Business.BankOperation;
using QUARATOR.View.Core;

namespace QUARATOR.ReportGeneration.ReportExec
{
  public partial class PrintCardVypiskaView : RContentControl
  {
    public PrintCardVypiskaView()
    {
      InitializeComponent();
    }
  }
}
