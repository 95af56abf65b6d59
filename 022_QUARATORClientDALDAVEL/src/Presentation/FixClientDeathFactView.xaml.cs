using System.Windows;
using System.Windows.Controls;
using QUARATOR.Business.AddressClassifier;
using QUARATOR.Business.TypeManager;
using QUARATOR.Controls.Xaml;
using QUARATOR.Core;
using QUARATOR.Core.ReferenceBook.Xaml;
using QUARATOR.Core.WPF;
using QUARATOR.Core.WPF.Controls;
using QUARATOR.View.Core;

namespace QUARATOR.Client.DALDAVEL.Presentation
{
    /// <summary>
    /// Interaction logic for FixClientDeathFactView.xaml
    /// </summary>
    public partial class FixClientDeathFactView : RContentControl
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FixClientDeathFactView"/> class.
        /// </summary>
        public FixClientDeathFactView()
        {
            // Builds the death-recording form from the XAML. Bindings and named controls exist
            // only after this call returns, so nothing may touch them earlier.
            InitializeComponent();
        }

        #endregion


    }
}
