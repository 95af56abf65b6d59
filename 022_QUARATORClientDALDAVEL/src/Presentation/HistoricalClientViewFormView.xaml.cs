using System.Windows;
using System.Windows.Controls;
using QUARATOR.Business;
using QUARATOR.Business.AddressClassifier;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core;
using QUARATOR.Core.ClientAttachedFile;
using QUARATOR.Core.ReferenceBook;
using QUARATOR.Core.WPF;
using QUARATOR.Core.WPF.Controls;
using QUARATOR.View.Core;

namespace QUARATOR.Client.DALDAVEL.Presentation
{
    /// <summary>
    /// Interaction logic for HistoricalClientViewFormView.xaml
    /// </summary>
    public partial class HistoricalClientViewFormView : RContentControl
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="HistoricalClientViewFormView"/> class.
        /// </summary>
        public HistoricalClientViewFormView()
        {
            // Builds the historical client view from the XAML. Its bindings and named controls
            // exist only after this call returns, so no code may touch them before it.
            InitializeComponent();
        }

        #endregion
    }
}
