using NUnit.Framework;
using QUARATOR.DataExport.DALDAVEL.Applications.ViewModels;

namespace QUARATOR.Tests.DataExport.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Of the messages sent to the tax inspection, only the first attempt of a message on opening,
    /// closing or changing an account (C, D, E) may be cancelled.
    /// </summary>
    [TestFixture]
    public class TaxMessageCancelTests
    {
        private static RTaxMessage Sent(string fileType)
        {
            return new RTaxMessage { New = true, FileType = fileType, MesState = TaxEventsStates.Sended, RepeatAttemptNumber = 1 };
        }

        [Test]
        public void AnInformationMessageOnRestsOrAccountsIsNotCancellable()
        {
            Assert.IsTrue(Sent("C").IsReadyToCancel);
            Assert.IsFalse(Sent("N").IsReadyToCancel);
            Assert.IsFalse(Sent("O").IsReadyToCancel);
        }
    }
}
