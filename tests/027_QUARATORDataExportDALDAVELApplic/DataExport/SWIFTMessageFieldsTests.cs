using System.Linq;
using NUnit.Framework;
using QUARATOR.Core;
using QUARATOR.DataExport;

namespace QUARATOR.Tests.DataExport
{
    /// <summary>
    /// The rules the SWIFT message screens rest on: the option letter a field carries in the
    /// message, the charges code of field 71A, the place of a field that is added to or taken
    /// out of a message, and the system field that a header value is kept under.
    /// </summary>
    [TestFixture]
    public class SWIFTMessageFieldsTests
    {
        [Test]
        public void OptionLetterGoesIntoTheFieldAndBack()
        {
            Assert.AreEqual("K", RSWIFTOptions.OptionK.ToStr());
            Assert.AreEqual(RSWIFTOptions.OptionK, ((RSWIFTOptions)(-1)).GetEnum("K"));
            Assert.AreEqual(string.Empty, RSWIFTOptions.OptionNotNeed.ToStr());
            Assert.AreEqual(string.Empty, RSWIFTOptions.OptionWithoutOption.ToStr());
            Assert.AreEqual(RSWIFTOptions.No, ((RSWIFTOptions)(-1)).GetEnum("Z"));
            Assert.AreEqual(RSWIFTOptions.No, ((RSWIFTOptions)(-1)).GetEnum(string.Empty));
        }

        [Test]
        public void ChargesCodeIsReadOnlyWhenItIsOneOfTheThree()
        {
            Assert.AreEqual(RSWIFTCommisionWay.SHA, RSWIFTCommisionWay.NotDefined.GetEnum("SHA"));
            Assert.AreEqual("OUR", RSWIFTCommisionWay.OUR.ToStr());
            Assert.AreEqual(RSWIFTCommisionWay.NotDefined, RSWIFTCommisionWay.NotDefined.GetEnum("XYZ"));
            Assert.AreEqual(RSWIFTCommisionWay.NotDefined, RSWIFTCommisionWay.NotDefined.GetEnum("2"));
        }

        [Test]
        public void FieldAddedAtItsPlaceMovesTheFollowingDownAndBackWhenRemoved()
        {
            RSWIFTMessageFieldCollection fields = new RSWIFTMessageFieldCollection();
            RSWIFTMessageField first = new RSWIFTMessageField { New = true };
            RSWIFTMessageField second = new RSWIFTMessageField { New = true };
            fields.AddWithOrder(first);
            fields.AddWithOrder(second);
            RSWIFTMessageField inserted = new RSWIFTMessageField { New = true, Order = 2 };

            fields.AddWithOrder(inserted);

            Assert.AreEqual(new[] { 1, 3, 2 }, new[] { first.Order, second.Order, inserted.Order });

            fields.RemoveWithOrder(inserted);

            Assert.AreEqual(new[] { 1, 2 }, new[] { first.Order, second.Order });
            Assert.AreEqual(2, fields.Count);
        }

        [Test]
        public void AHeaderValueIsFoundUnderTheSystemFieldOfItsName()
        {
            // As routing writes the recipient bank's header, giving the header's direction last.
            RSWIFTMessageField field = RSWIFTMessageField.CreateNewSWIFTMessageSystemField(string.Empty, "HEADER_RECIPIENT_BANK_SWIFT",
                "BANKRUMMXXX", "MT103", 7m, null, -22926m);
            RSWIFTMessageFieldCollection fields = new RSWIFTMessageFieldCollection();
            fields.AddWithOrder(field);

            Assert.AreSame(field, fields.FirstOrDefault(cur => cur.TypicalFieldType == (decimal)RObjectStandardTypes.RSWIFTMessageSystemTypicalField
                && (cur.TypicalField as RSWIFTMessageSystemTypicalField).StringID == "HEADER_RECIPIENT_BANK_SWIFT"));
            Assert.AreEqual("BANKRUMMXXX", field.Value);
            Assert.IsTrue(field.New);
        }
    }
}
