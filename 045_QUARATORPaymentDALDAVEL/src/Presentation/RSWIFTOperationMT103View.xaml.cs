/*
 * Code-behind for the SWIFT MT103 operation view; it only loads the XAML layout and adds no
 * handlers, properties or other behaviour of its own.
 */
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using QUARATOR.Business;
using QUARATOR.Business.Client;
using QUARATOR.Business.DemandForPayment.DALDAVEL;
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
	public partial class RSWIFTOperationMT103View : RContentControl
	{
		/// <summary>
		/// InitializeComponent creates the elements declared in the XAML.
		/// </summary>
		public RSWIFTOperationMT103View()
		{
			this.InitializeComponent();
		}
	}
}
