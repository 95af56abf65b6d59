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
        /// Builds the view from its XAML: a stack of two heading text blocks over a text box, none
        /// of which this class sets itself.
        /// </summary>
        public PLSQLPhaseLongProcedureView()
        {
            InitializeComponent();
        }
    }
}
