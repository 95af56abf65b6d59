using System.Collections.Generic;
using NUnit.Framework;
using QUARATOR.Business.TypeManager;
using QUARATOR.Financial.OperationDocuments;
using QUARATOR.TypeManager;
using QUARATOR.TypeManager.Common;

namespace QUARATOR.Tests.Financial.OperationDocuments
{
    /// <summary>
    /// The PL block of a posting tree reads its variables through FFF getters: every bind
    /// placeholder of a variable is turned into the getter call for that variable.
    /// </summary>
    [TestFixture]
    public class FinItemTreeTests
    {
        [Test]
        public void EachBindPlaceholderBecomesTheGetterOfItsOwnVariable()
        {
            var bindNames = new Dictionary<string, IVariableDescription>();
            for (int i = 1; i <= 10; i++)
            {
                bindNames.Add("B" + i, new RVariableDescription("V" + i, "", RDomainPull.Empty));
            }

            string block = RFinItemTree.SetFinansicalVariable("x := :B1 || :B10;", bindNames);

            Assert.AreEqual("x := FFF.GetD('V1') || FFF.GetD('V10');", block);
        }
    }
}
