namespace QUARATOR.BankProduct.DALDAVEL.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using QUARATOR.Common;
    using QUARATOR.View.Core;
    using QUARATOR.View.Interfaces;
    using QUARATOR.Business.Core;
    using QUARATOR.BankProduct.Product;
    using QUARATOR.BankProduct.DALDAVEL.ViewModels;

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

        /// <summary>
        /// A tree's selection can't be bound: the section chosen is handed to the model, which keeps the
        /// section shown.
        /// </summary>
        private void Sections_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            RBankProductGroupViewModel model = DataContext as RBankProductGroupViewModel;
            TreeMenuItem item = e.NewValue as TreeMenuItem;
            if (model != null && item != null)
                model.SelectedMenuItem = item;
        }
	}
}
