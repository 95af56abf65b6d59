/*
 * Tests how RTypicalWire packs its date, assignment, summary assignment and economic content rules
 * into string columns and unpacks them again. The columns are non-public instance properties, so
 * the tests reach them through reflection: writing a column sets the public method, field and
 * shift properties, and reading it rebuilds the packed form. Each column starts with the enum
 * value as an integer, followed by a colon and any payload.
 */
using System.Reflection;
using NUnit.Framework;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Financial.TypicalOperationDocument.Centura2CSharp;

namespace QUARATOR.Tests.Business.Financial
{
    /// <summary>
    /// The wires of an accounting scheme keep their date, assignment and economic content rules in
    /// packed columns ("method[:payload]"), which the save services write and the load reads back.
    /// </summary>
    [TestFixture]
    public class TypicalWireStoredFormTests
    {
        /// <summary>
        /// A wire is built with its accounting scheme; a fresh one per test keeps state from
        /// carrying over between tests.
        /// </summary>
        private static RTypicalWire NewWire()
        {
            return new RTypicalWire(new RFinancialAccountingSxema());
        }

        // The packed columns are the wire's saved properties (RSavedProperty), private to it.
        private static PropertyInfo Column(string name)
        {
            // GetProperty returns null when no such property exists, so a renamed column makes the
            // following SetValue throw on a null reference instead of passing quietly.
            return typeof(RTypicalWire).GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic);
        }

        [Test]
        public void OperationDateColumnKeepsTheFieldAndTheShift()
        {
            RTypicalWire wire = NewWire();
            PropertyInfo column = Column("ValueDateExpression");

            // The packed form is method, field and shift joined by colons; the read-back below
            // shows OperationDocumentField is written as 1.
            column.SetValue(wire, (int)OperDateEvaluationMethod.OperationDocumentField + ":PDATE:-2");

            Assert.AreEqual(OperDateEvaluationMethod.OperationDocumentField, wire.OperDateEvaluationMethod);
            Assert.AreEqual("PDATE", wire.OperDateOperationDocumentField);
            Assert.AreEqual(-2, wire.OperDateDelta);
            Assert.AreEqual("1:PDATE:-2", column.GetValue(wire));

            // An empty column is the operation's day with no shift and no field.
            column.SetValue(wire, "");
            Assert.AreEqual(OperDateEvaluationMethod.OperationOperDate, wire.OperDateEvaluationMethod);
            Assert.AreEqual(0, wire.OperDateDelta);
            Assert.AreEqual("", wire.OperDateOperationDocumentField);
        }

        [Test]
        public void AssignmentColumnsTellTemplateExpressionAndNotSet()
        {
            RTypicalWire wire = NewWire();
            PropertyInfo assignment = Column("AssignmentExpr");
            PropertyInfo svod = Column("SvodAssignmentExpr");
            PropertyInfo economic = Column("EconomicContentExpr");

            // The assignment column has only a method and an expression; 1 reads back as
            // Expression and the expression keeps its token text.
            assignment.SetValue(wire, "1:NUM");
            Assert.AreEqual(AssignmentEvaluationMethod.Expression, wire.AssignmentEvaluationMethod);
            Assert.AreEqual("NUM", wire.AssignmentExpression);
            Assert.AreEqual("1:NUM", assignment.GetValue(wire));

            assignment.SetValue(wire, "");
            Assert.AreEqual(AssignmentEvaluationMethod.None, wire.AssignmentEvaluationMethod);
            // An empty column reads as None and is written back as "0", with no colon or payload.
            Assert.AreEqual("0", assignment.GetValue(wire));

            // The read-back shows Template is written as 2 for the summary assignment, with the
            // payload 15 kept as given.
            svod.SetValue(wire, (int)SvodAssignmentEvaluationMethod.Template + ":15");
            Assert.AreEqual(SvodAssignmentEvaluationMethod.Template, wire.SvodAssignmentEvaluationMethod);
            Assert.AreEqual("2:15", svod.GetValue(wire));

            economic.SetValue(wire, (int)EconomicContentEvaluationMethod.Template + ":7");
            Assert.AreEqual(EconomicContentEvaluationMethod.Template, wire.EconomicContentEvaluationMethod);
            Assert.AreEqual("3:7", economic.GetValue(wire));
            // A column holding only whitespace is treated like an empty one and gives None.
            economic.SetValue(wire, " ");
            Assert.AreEqual(EconomicContentEvaluationMethod.None, wire.EconomicContentEvaluationMethod);
        }

        [Test]
        public void SumSignConditionIsShownAsItsSign()
        {
            RTypicalWire wire = NewWire();

            wire.AppropriateSummSignCondition = AppropriateSummSignCondition.Plus;
            Assert.AreEqual("+", wire.AppropriateSummSignConditionText);
            wire.AppropriateSummSignCondition = AppropriateSummSignCondition.Minus;
            Assert.AreEqual("-", wire.AppropriateSummSignConditionText);
            wire.AppropriateSummSignCondition = AppropriateSummSignCondition.Any;
            Assert.AreEqual("+/-", wire.AppropriateSummSignConditionText);
        }

        [Test]
        public void UntickingTheSeparatorKeepsTheWiresDocument()
        {
            RTypicalWire wire = NewWire();
            // The value 7 is any document identifier other than -1, which is what a separator
            // gets.
            PropertyInfo document = Column("AccountngDocumentID");
            document.SetValue(wire, 7L);

            // The check box writes false to a real wire as well.
            wire.IsSeparator = false;
            // Setting IsSeparator to false on a wire that is not a separator leaves its document
            // untouched and keeps it a real wire.
            Assert.AreEqual(7L, document.GetValue(wire));
            Assert.IsTrue(wire.IsRealWire);

            wire.IsSeparator = true;
            // Turning a wire into a separator replaces its document with -1.
            Assert.AreEqual(-1L, document.GetValue(wire));
            // Clearing the flag again turns the separator back into a wire; only the flag is
            // checked after this round trip.
            wire.IsSeparator = false;
            Assert.IsFalse(wire.IsSeparator);
        }
    }
}
