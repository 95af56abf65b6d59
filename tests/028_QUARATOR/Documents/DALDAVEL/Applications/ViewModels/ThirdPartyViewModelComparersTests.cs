using System.Linq;
using NUnit.Framework;
using QUARATOR.Business.Agree;
using QUARATOR.Documents.DALDAVEL.Applications.ViewModels;

namespace QUARATOR.Tests.Documents.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// The comparers of the third party rights screens' agreement and third party rows: a row not
    /// yet holding its agreement or person can go into a hashed set, where it stays apart from
    /// every other row.
    /// </summary>
    [TestFixture]
    public class ThirdPartyViewModelComparersTests
    {
        [Test]
        public void AgreementRowsWithoutAnAgreementStayApartInAHashedSet()
        {
            RBaseAgree agree = new RBaseAgree(true);
            agree.ID = 1;
            ThirdPartyAgreementViewModel[] rows =
            {
                new ThirdPartyAgreementViewModel(agree),
                new ThirdPartyAgreementViewModel(null),
                new ThirdPartyAgreementViewModel(null)
            };

            Assert.AreEqual(3, rows.Distinct(new ThirdPartyAgreementViewModelComparer()).Count());
        }

        [Test]
        public void ThirdPartyRowsWithoutAPersonStayApartInAHashedSet()
        {
            ThirdPartyViewModel[] rows =
            {
                new ThirdPartyViewModel(null, 0, false),
                new ThirdPartyViewModel(null, 0, false)
            };

            Assert.AreEqual(2, rows.Distinct(new ThirdPartyViewModelComparer()).Count());
        }
    }
}
