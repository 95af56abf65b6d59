/*
 * Code-behind that creates the text export view model with this control as its parent and makes it
 * the data context for bindings.
 */
using System.Windows;
using System.Windows.Controls;
using CrystalDecisions.Shared;
using QUARATOR.Core;
using QUARATOR.View.Core;

namespace QUARATOR.CoreActivities.DataExport.Crystall
{
    /// <summary>
    /// Interaction logic for TextExportDialog.xaml
    /// </summary>
    public partial class RTextExportDialog : View.Core.RContentControl
    {
        internal RTextExportDialogModel Model { get; private set; }
        public RTextExportDialog()
        {
            InitializeComponent();
                  // Passing this lets the model's commands close the dialog.
                  this.Model = new RTextExportDialogModel(this);
            this.DataContext = Model;
        }
    }
}
