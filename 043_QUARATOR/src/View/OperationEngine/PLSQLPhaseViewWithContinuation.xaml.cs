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
    /// Interaction logic for PLSQLPhaseViewWithContinuation.xaml
    /// </summary>
    public partial class PLSQLPhaseViewWithContinuation : Core.RContentControl
    {
        /// <summary>
        /// Builds the view from its XAML: the operation's and the phase's names, shown while the
        /// procedure runs.
        /// </summary>
        public PLSQLPhaseViewWithContinuation()
        {
            InitializeComponent();
        }

    }
}
