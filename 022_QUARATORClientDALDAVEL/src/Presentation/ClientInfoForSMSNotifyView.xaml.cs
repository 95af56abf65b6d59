using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Client;
using QUARATOR.Common;
using QUARATOR.Controls.Xaml;
using QUARATOR.Core;
using QUARATOR.Core.ReferenceBook;
using QUARATOR.Reporting;
using QUARATOR.View.Core;
using QUARATOR.View.Core.Controls;

namespace QUARATOR.Client.DALDAVEL.Presentation
{
    /// <summary>
    /// Interaction logic for ClientInfoForSMSNotifyView.xaml
    /// </summary>
    public partial class ClientInfoForSMSNotifyView : RContentControl
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ClientInfoForSMSNotifyView"/> class.
        /// </summary>
        public ClientInfoForSMSNotifyView()
        {
            // Builds the notification details layout from the XAML. Bindings and named controls
            // exist only after this call returns.
            InitializeComponent();
        }

        #endregion
    }
}
