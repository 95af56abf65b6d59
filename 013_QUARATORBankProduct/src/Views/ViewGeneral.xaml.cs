/*
 * Code-behind for the deposit composition view; its constructor only loads the markup-defined
 * content, and this part declares no other members beyond what RObservableContentControl supplies.
 */
namespace QUARATOR.BankProduct.Views
{
	using System.Windows;
	using System.Windows.Controls;
	using QUARATOR.View.Core;
	using QUARATOR.View.Interfaces;
	using QUARATOR.BankProduct.Product;
	using QUARATOR.Collection;
	using QUARATOR.Common;
	using QUARATOR.Controls;

	/// <summary>
	/// Cостав вклада.
	/// </summary>
	public partial class General : QUARATOR.View.Core.RObservableContentControl
	{
		#region ----------------- construct -----------------

		/// <summary>
		/// Конструктор вьюшки "Состав вклада".
		/// </summary>
		public General()
		{
			// Named elements from the markup exist only after this call returns.
			InitializeComponent();
		}

		#endregion ----------------- construct -----------------
	}
}
