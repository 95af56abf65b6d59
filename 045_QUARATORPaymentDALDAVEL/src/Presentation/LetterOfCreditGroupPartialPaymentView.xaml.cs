using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using QUARATOR.Business;
using QUARATOR.Business.Client;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Money;
using QUARATOR.Business.Payment;
using QUARATOR.Common;
using QUARATOR.Controls.Xaml;
using QUARATOR.Core;
using QUARATOR.View.Core;
using QUARATOR.View.Presenter;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
	public partial class LetterOfCreditGroupPartialPaymentView : RContentControl
	{
		/// <summary>
		/// Only loads the XAML layout, the credit's partial payment groups; this view adds no
		/// code-behind behaviour of its own here.
		/// </summary>
		public LetterOfCreditGroupPartialPaymentView()
		{
			this.InitializeComponent();
		}
	}
}
