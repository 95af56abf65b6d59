using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using QUARATOR.Business;
using QUARATOR.Business.Client;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.ReferenceBook.Xaml;
using QUARATOR.View.Core;

namespace QUARATOR.Client.DALDAVEL.Presentation
{
    /// <summary>
    /// Interaction logic for ClientPODFTCutOfHistoryView.xaml
    /// </summary>
    public partial class ClientPODFTCutOfHistoryView : RContentControl
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ClientPODFTCutOfHistoryView"/> class.
        /// </summary>
        public ClientPODFTCutOfHistoryView()
        {
            // Builds the compliance history layout from the XAML. Bindings and named controls
            // exist only after this call returns.
            InitializeComponent();
        }

        #endregion

    }
}
