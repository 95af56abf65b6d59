using System.Activities;
using System.ComponentModel.Design;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using QUARATOR.View.Core;
using QUARATOR.View.Core.XtraForms;

namespace QUARATOR.View.OperationEngine
{
    /// <summary>
    /// Interaction logic for PLSQLPhaseLongProcedureView.xaml
    /// </summary>
    public partial class PLSQLPhaseLongProcedureView : Core.RContentControl
    {
        /// <summary>
        /// Builds the view from its XAML: the phase's name and iteration, the progress, the threads
        /// and the text box into which the activity writes the selected thread's log.
        /// </summary>
        public PLSQLPhaseLongProcedureView()
        {
            InitializeComponent();
        }
    }
}
