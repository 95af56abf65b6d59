using System.Windows;
using System.Windows.Controls;
using QUARATOR.Client.DALDAVEL.Presentation;
using QUARATOR.Core;
using QUARATOR.Core.Business;
using QUARATOR.Core.Communication;
using QUARATOR.Core.DataModel;
using QUARATOR.Core.SubprocessController;
using QUARATOR.Core.Localization;
using QUARATOR.Core.Security;
using QUARATOR.Payment.DALDAVEL.BLL;
using QUARATOR.View;
using QUARATOR.View.Core;
using QUARATOR.Payment.DALDAVEL.View.ViewModel;
using QUARATOR.View.LoadAndReportControl;
using QUARATOR.Core.PresAccess;
using QUARATOR.Financial;
using QUARATOR.Common.DALDAVEL;




namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    /// <summary>
    /// MigomBankSettlementView.xaml 的交互逻辑
    /// </summary>
    public partial class MigomBankSettlementView : RContentControl
    {
        /// <summary>
        /// The markup lists the agreement pairs to settle, each with its mark; this form exposes no
        /// named controls for code to address.
        /// </summary>
        public MigomBankSettlementView()
        {
            // Loads the markup; nothing else is created here.
            InitializeComponent();
        }

    }
}
