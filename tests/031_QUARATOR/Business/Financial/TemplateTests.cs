/*
 * Tests RTemplate interpretation and the RAssignmentCollection of assignment templates: a template
 * string is given a date and a token dictionary, and returns an IAssignment whose Value has each
 * token replaced and whose Template points back to the template it came from.
 */
using System;
using System.Collections.Generic;
using NUnit.Framework;
using QUARATOR.Business.Financial;

namespace QUARATOR.Tests.Business.Financial
{
    /// <summary>
    /// Text templates: the number, account and assignment texts are built by putting the values of
    /// the occurrences into the template text.
    /// </summary>
    [TestFixture]
    public class TemplateTests
    {
        [Test]
        public void InterpretationPutsEachValueInPlaceOfItsOccurrence()
        {
            var template = new RTemplate("BACC-ACGN/ACGNX");
            // ACGN is a prefix of ACGNX, so the expected value shows each occurrence takes its own
            // value: ACGNX must become 42, not the value of ACGN followed by X.
            var tokens = new Dictionary<string, string> { { "ACGN", "7" }, { "ACGNX", "42" }, { "BACC", "40702" } };

            IAssignment assignment = template.Interpret(new DateTime(2024, 1, 10), tokens);

            Assert.AreEqual("40702-7/42", assignment.Value);
            Assert.AreSame(template, assignment.Template);
        }

        [Test]
        public void AssignmentTemplatesAreFoundByIdentifierAndAMissGivesNull()
        {
            var first = new RAssignmentTemplate { ID = 11, Template = "NUM" };
            var second = new RAssignmentTemplate { ID = 12, Template = "Оплата по NUM" };
            var collection = new RAssignmentCollection { first, second };

            Assert.AreSame(second, collection.Find(12));
            Assert.IsNull(collection.Find(13));

            // Interpret returns one text per template in collection order, and the same token
            // dictionary feeds every template.
            List<IAssignment> texts = collection.Interpret(DateTime.Today, new Dictionary<string, string> { { "NUM", "15" } });
            CollectionAssert.AreEqual(new[] { "15", "Оплата по 15" }, texts.ConvertAll(a => a.Value));
        }
    }
}
