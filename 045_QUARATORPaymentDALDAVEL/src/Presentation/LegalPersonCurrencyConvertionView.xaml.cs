using System.Windows;
using System.Windows.Controls;

using QUARATOR.Core.SubprocessController;
using QUARATOR.Core.Business;
using QUARATOR.Core.DataModel;
using QUARATOR.Core.Localization;
using QUARATOR.Core.Security;
using QUARATOR.Financial;
using QUARATOR.Core;
using QUARATOR.Core.Base;
using QUARATOR.Core.Communication;
using QUARATOR.Payment.DALDAVEL.BLL;
using QUARATOR.Payment.DALDAVEL.View.ViewModel;
using QUARATOR.View.LoadAndReportControl;

using QUARATOR.View.Core;
using QUARATOR.Payment.DALDAVEL.Presentation;
using QUARATOR.Core.MessageHandling;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    /// <summary>
    /// LegalPersonCurrencyConvertionView.xaml 的交互逻辑
    /// </summary>
    public partial class LegalPersonCurrencyConvertionView : RContentControl
    {
        /// <summary>
        /// The form's markup binds the legal person, the accounts, currencies, sums and courses of the
        /// conversion to the view model; it has no handlers.
        /// </summary>
        public LegalPersonCurrencyConvertionView()
        {
            // Loads the markup and fills the named fields such as comboBox1 and rDatePicker1,
            // which stay null until this call returns.
            InitializeComponent();
        }

    }
}
