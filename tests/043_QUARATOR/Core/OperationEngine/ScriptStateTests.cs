/*
 * Tests ScriptState, the state handed to a step that the host starts. Errors added one by one come
 * back from GetErrors as two strings, the codes and their parameters, each joined in the same
 * order with a broken bar; Serialize writes a semicolon-separated record of 24 fields, and an
 * operation passed in supplies the state's codes.
 */
using NUnit.Framework;
using QUARATOR.BankOperation;
using QUARATOR.Activity.Core;
using QUARATOR.Common;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Tests.Core.OperationEngine
{
    /// <summary>
    /// The state of a step that the host starts: the errors the step adds reach the host as
    /// codes and parameters, and the serialized state keeps the positions that StartForm reads.
    /// </summary>
    [TestFixture]
    public class ScriptStateTests
    {
        private static ScriptState HostStep()
        {
            // The 3 and 55 passed here are read back in fields 3 and 5 of the serialized record,
            // and a true flag is written as 1.
            return new ScriptState(null, 3, true, null, null, null, new ActivityParameters(), true, 55m);
        }

        [Test]
        public void ErrorsOfTheStepReachTheHostAsCodesAndParameters()
        {
            ScriptState state = HostStep();
            state.AddError("GN001", "5");
            state.AddError("OPERDOC004", "7");

            string errors, errorParams;
            state.GetErrors(out errors, out errorParams);

            // The two lists line up by position: the nth parameter belongs to the nth code.
            Assert.AreEqual("GN001\u00A6OPERDOC004", errors);
            Assert.AreEqual("5\u00A67", errorParams);
        }

        [Test]
        public void SerializedStateKeepsThePositionsStartFormReads()
        {
            string[] fields = HostStep().Serialize().Split(';');

            // A field added or moved shifts every later index, so the count is checked along with
            // the positions.
            Assert.AreEqual(24, fields.Length);
            Assert.AreEqual("3", fields[3]);
            Assert.AreEqual("55", fields[5]);
            Assert.AreEqual("1", fields[13]);
            Assert.AreEqual("1", fields[23]);
        }

        [Test]
        public void CodesOfTheStateAreThoseOfTheOperationAndTheRollbackStaysApart()
        {
            RBankOperation operation = new RBankOperation();
            operation.New = true;
            operation.TypicalOperationID = 501;
            operation.ParentOperationID = 77;
            operation.UserID = 8;
            operation.WorkPlaceID = 9;
            operation.OwnerDivisionID = 10;

            // The final argument is null here, so the values checked below come only from the
            // operation.
            ScriptState state = new ScriptState(operation, 3, true, null, null, null, new ActivityParameters(), true, null);

            // OPTP compares as an integer while the other codes compare as decimals.
            Assert.AreEqual(501, state.OPTP);
            Assert.AreEqual(77m, state.PRID);
            Assert.AreEqual(8m, state.OPID_EMID);
            Assert.AreEqual(9m, state.OPID_OFID);
            Assert.AreEqual(10m, state.OPID_OWID);
            // The rollback flag stays in field 13, where StartForm reads it.
            Assert.AreEqual("1", state.Serialize().Split(';')[13]);
        }
    }
}
