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
	public partial class LetterOfCreditDocsView : RContentControl
	{
		/// <summary>
		/// Only loads the XAML layout, the letter of credit's documents; this view adds no
		/// code-behind behaviour of its own.
		/// </summary>
		public LetterOfCreditDocsView()
		{
			this.InitializeComponent();
		}
	}
}
