/*
 * Code-behind for the deposit's general view; its constructor only loads the markup-defined
 * content, and this part declares no other members beyond what RObservableContentControl supplies.
 */
namespace QUARATOR.BankProduct.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using QUARATOR.View.Core;
    using QUARATOR.View.Interfaces;
    using QUARATOR.Controls;
    using QUARATOR.BankProduct.Product;
    using QUARATOR.Collection;

    /// <summary>
    /// Вьюшка вклада. Общее.
    /// </summary>
    public partial class DepositGeneral : QUARATOR.View.Core.RObservableContentControl
    {
        #region ----------------- construct -----------------

        /// <summary>
        /// Конструктор вьюшки вклада "Общее".
        /// </summary>
        public DepositGeneral()
        {
            // InitializeComponent builds the element tree from the compiled XAML, so named
            // elements exist only after it returns.
            InitializeComponent();
        }

        #endregion----------------- construct -----------------
    }
}
