using NUnit.Framework;
using QUARATOR.Business.TypeManager;
using QUARATOR.ViewModel.BankOperation;

namespace QUARATOR.Tests.ViewModel.BankOperation
{
    /// <summary>
    /// A child operation that is only planned (no bank operation yet) can be neither rolled back
    /// nor deleted from the monitor.
    /// </summary>
    [TestFixture]
    public class RBankOperationMonitorTests
    {
        [Test]
        public void PlannedOperationCanBeNeitherRolledBackNorDeleted()
        {
            RBankOperationMonitor planned = new RBankOperationMonitor(null, new RTypicalOperation(17, true));

            Assert.IsFalse(planned.IsCanExecuteRollback);
            Assert.IsFalse(planned.IsCanExecuteDelete);
        }
    }
}
