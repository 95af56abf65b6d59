/*
 * Partial code-behind of a WPF form based on RContentControl, joined at build time with the class
 * generated from its markup; the constructor loads that markup and nothing more.
 */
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
using QUARATOR.View.Core;
using QUARATOR.Core.PresAccess;
using QUARATOR.View.Query;
using QUARATOR.Client.DALDAVEL.Presentation;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    /// <summary>
    /// MigomLegalPaymentServiceView.xaml 的交互逻辑
    /// </summary>
    public partial class MigomLegalPaymentServiceView : RContentControl
    {
        public MigomLegalPaymentServiceView()
        {
            // Must run before any named element of the markup is used, since it is what creates
            // them.
            InitializeComponent();
        }
    }
}
