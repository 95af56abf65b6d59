/*
 * Checks LegacyAgreementViewModelsCollection. It listens to IsForPayOff on the view models it
 * holds, switches IsEnabled on the others, and raises PayOffStatusChanged once per change.
 */
using NUnit.Framework;
using QUARATOR.Business.Agree;
using QUARATOR.Documents.DALDAVEL.Applications.ViewModels;

namespace QUARATOR.Tests.Documents.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// The bequeathed agreements of the testament and probate case screens: only one agreement is
    /// paid off, so marking one disables the others and clearing the mark enables them again.
    /// </summary>
    [TestFixture]
    public class LegacyAgreementViewModelsCollectionTests
    {
        /// <summary>
        /// Builds a view model around an agreement with the given ID; the constructor flags are the
        /// same for every item in these tests.
        /// </summary>
        private static LegacyAgreementViewModel Legacy(decimal agreeID)
        {
            RBaseAgree agree = new RBaseAgree(true);
            agree.ID = agreeID;
            return new LegacyAgreementViewModel(agree, false, true);
        }

        [Test]
        public void MarkingOneForPayOffDisablesTheOthersUntilTheMarkIsCleared()
        {
            LegacyAgreementViewModelsCollection list = new LegacyAgreementViewModelsCollection();
            LegacyAgreementViewModel first = Legacy(1), second = Legacy(2), third = Legacy(3);
            list.Add(first);
            list.Add(second);
            list.Add(third);
            int changes = 0;
            list.PayOffStatusChanged += (sender, e) => changes++;

            // Marking one item disables every other item, while the marked item stays enabled.
            second.IsForPayOff = true;

            Assert.AreEqual(new[] { false, true, false }, new[] { first.IsEnabled, second.IsEnabled, third.IsEnabled });
            Assert.AreEqual(1, changes);

            // Clearing the mark enables all items again and raises the event a second time.
            second.IsForPayOff = false;

            Assert.AreEqual(new[] { true, true, true }, new[] { first.IsEnabled, second.IsEnabled, third.IsEnabled });
            Assert.AreEqual(2, changes);
        }

        [Test]
        public void ARemovedAgreementNoLongerTogglesTheOthers()
        {
            LegacyAgreementViewModelsCollection list = new LegacyAgreementViewModelsCollection();
            LegacyAgreementViewModel first = Legacy(1), second = Legacy(2);
            list.Add(first);
            list.Add(second);
            // Removal must detach the collection from the item, so a mark set afterwards leaves
            // the remaining item enabled.
            list.Remove(second);

            second.IsForPayOff = true;

            Assert.IsTrue(first.IsEnabled);
        }
    }
}
