/*
 * Declares a WPF user control whose constructor only loads its XAML-declared layout.
 */
using QUARATOR.Financial.BankProduct.Core;
using QUARATOR.Core.Events;
using QUARATOR.Payment.Async;
using QUARATOR.TypeManager;
using QUARATOR.TypeManager.ConditionTree;
using System.Windows.Controls;
using QUARATOR.Client.DALDAVEL;
using QUARATOR.Money.Core;

namespace QUARATOR.Financial.DALDAVEL.EditOperationDocument
{
    public partial class DefinitionOfAccountView : UserControl
    {
        public DefinitionOfAccountView()
        {
            // Builds the elements declared in this class's XAML markup; without this call the
            // control shows no content.
            this.InitializeComponent();
        }
    }
}
