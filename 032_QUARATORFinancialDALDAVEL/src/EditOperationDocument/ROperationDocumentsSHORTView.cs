/*
 * Defines a view deriving from RContentControl; the shown part of this partial class holds only a
 * constructor that loads the XAML-declared layout.
 */
using QUARATOR.Core;
using QUARATOR.Core.Events;
using QUARATOR.Financial;
using QUARATOR.Payment.Async;
using QUARATOR.TypeManager;
using QUARATOR.TypeManager.ConditionTree;
using System.Windows.Controls;
using QUARATOR.View.Core;
using QUARATOR.View.Refence;
using QUARATOR.Address.Controls.Xaml;
using QUARATOR.Controls.Xaml;
using QUARATOR.Financial.BankProduct.Core;
using QUARATOR.Financial.DALDAVEL.EditOperationDocument;
using QUARATOR.Money.Core;
using QUARATOR.Controls;
using QUARATOR.Payment;
using QUARATOR.Client.DALDAVEL;

namespace QUARATOR.Financial.DALDAVEL.EditOperationDocument
{
    public partial class ROperationDocumentsSHORTView : QUARATOR.View.Core.RContentControl
    {
        public ROperationDocumentsSHORTView()
        {
            // Builds the element tree from the paired markup; the base RContentControl constructor
            // has already run by this point.
            InitializeComponent();
        }
    }
}
