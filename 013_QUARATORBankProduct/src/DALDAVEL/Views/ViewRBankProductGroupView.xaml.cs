namespace QUARATOR.BankProduct.DALDAVEL.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using QUARATOR.Common;
    using QUARATOR.View.Core;
    using QUARATOR.View.Interfaces;
    using QUARATOR.Business.Core;
    using QUARATOR.BankProduct.Product;

	/// <summary>
	/// Представление бизнес компонента.
	/// </summary>
    public partial class RBankProductGroupView : QUARATOR.View.Core.RContentControl
    {
		#region ------ construction ------

		/// <summary>
		/// Конструктор.
		/// </summary>
        public RBankProductGroupView()
        {
            // Builds the markup-defined layout. Converters and named elements declared there exist
            // only after this call.
            InitializeComponent();
        }

		#endregion ------ construction ------
	}
}
