using System.Windows;
using System.Windows.Controls;
using QUARATOR.Business;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.DataExport;
using QUARATOR.DataExport.DALDAVEL;
using QUARATOR.Business.Card;
using QUARATOR.Business.LegalPayment;
using QUARATOR.Business.Payment;
using QUARATOR.View.Core;

using QUARATOR.Business.Client;
using QUARATOR.Business.Client.Rule;
using QUARATOR.Business.Core.Topology;
using QUARATOR.Business.Money;
using QUARATOR.Core.Security;
using QUARATOR.Core.UI.Controls;
using QUARATOR.Security;
using QUARATOR.View.Controls;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    public partial class CashCheckView : RContentControl
    {
        /// <summary>
        /// Only loads the layout from the XAML: the check's number, account, sum, cash symbol and
        /// purpose on its Result tab.
        /// </summary>
        public CashCheckView()
        {
            this.InitializeComponent();
        }
    }
}
