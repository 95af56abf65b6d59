/*
 * Tests RTypicalOperationParameter and RTypicalOperationParametersList. A parameter's input and
 * output settings are bits of its Flags value, so each setter changes only its own bit; the list
 * skips deleted parameters when it looks for the result parameter or a name, and compares names
 * without regard to case.
 */
using NUnit.Framework;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core;

namespace QUARATOR.Tests.TypeManager
{
    /// <summary>
    /// The parameters of a typical operation: their directions are bits of the stored flags, and
    /// the operation finds its result parameter and a parameter by name in its list.
    /// </summary>
    [TestFixture]
    public class TypicalOperationParameterTests
    {
        private static RTypicalOperationParameter Parameter(string name, bool input, bool output, bool result)
        {
            // The helper sets every direction explicitly, so each test starts from known bits.
            RTypicalOperationParameter parameter = new RTypicalOperationParameter(null, true);
            parameter.Name = name;
            parameter.IsInput = input;
            parameter.IsOutput = output;
            parameter.IsResult = result;
            return parameter;
        }

        [Test]
        public void DirectionsAreStoredAsFlagBits()
        {
            RTypicalOperationParameter parameter = Parameter("pSUMM", true, true, false);
            Assert.AreEqual((int)(RTypicalOperationParameterDirection.Input | RTypicalOperationParameterDirection.Output), parameter.Flags);

            parameter.IsInput = false;
            Assert.AreEqual((int)RTypicalOperationParameterDirection.Output, parameter.Flags);
            Assert.IsFalse(parameter.IsInput);
            Assert.IsTrue(parameter.IsOutput);
        }

        [Test]
        public void ListFindsTheResultAndNamesIgnoringCaseAndDeletedOnes()
        {
            RTypicalOperationParameter deletedResult = Parameter("pOLD", false, false, true);
            deletedResult.Deleted = true;
            RTypicalOperationParameter result = Parameter("pRESULT", false, true, true);
            RTypicalOperationParameter input = Parameter("pMBID", true, false, false);
            RTypicalOperationParametersList list = new RTypicalOperationParametersList { deletedResult, input, result };

            // The deleted parameter is also marked as result and comes first, so ResultParameter
            // has to skip deleted entries to return pRESULT.
            Assert.AreSame(result, list.ResultParameter);
            Assert.AreSame(input, list.FindByName("PMBID"));
            // A name held only by a deleted parameter gives null, and a list with no result
            // parameter gives null as well.
            Assert.IsNull(list.FindByName("pOLD"));
            Assert.IsNull(new RTypicalOperationParametersList { input }.ResultParameter);
        }

        [Test]
        public void KindOfValueFollowsTheDomain()
        {
            RTypicalOperationParameter parameter = Parameter("pDATE", true, false, false);
            parameter.Type = TypeOfParameter.DateTime;
            Assert.AreEqual(TypeOfParameter.DateTime, parameter.Type);
            // DateTime is kept as set, but Object reads back as String.
            parameter.Type = TypeOfParameter.Object;
            Assert.AreEqual(TypeOfParameter.String, parameter.Type);
        }
    }
}
