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
        /// Builds the view from its XAML, which declares no child content, so the control stays
        /// empty until content is given from outside.
        /// </summary>
        public PLSQLPhaseViewWithContinuation()
        {
            InitializeComponent();
        }

    }
}
