/*
 * Code-behind for the rollback fly-papers view, a content control whose constructor only loads its
 * XAML markup through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.OperationEngine;
using QUARATOR.ViewModel.BankOperation;
using QUARATOR.ViewModel.Core.Controls;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core.BankOperation;

namespace QUARATOR.View.OperationEngine
{
    public partial class RollbackFlyPapersView : RContentControl
    {
        public RollbackFlyPapersView()
        {
            InitializeComponent();
        }
    }
}
