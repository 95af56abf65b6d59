using NUnit.Framework;
using QUARATOR.Activity.Core;
using QUARATOR.Activity.Core.LongProcedure;
using QUARATOR.Core;

namespace QUARATOR.Tests.Activity.Core
{
    [TestFixture]
    public class LongPhaseTests
    {
        private abstract class ParameterStringOf : LongPhase
        {
            private ParameterStringOf() : base(null, null, null)
            {
            }

            public static string Build(IActivityParameters parameters)
            {
                return BuildParameterString(parameters);
            }
        }

        [Test]
        public void PhaseParametersArePassedAsNameValuePairs()
        {
            // as the financial phases hand them on
            var parameters = new ActivityParameters();
            parameters.Add(new RNamedNullableValue("typefase", new StringWrapper("0")));
            parameters.Add(new RNamedNullableValue("debug", new StringWrapper("1")));

            Assert.AreEqual("typefase=0\u00A6\u00A6\u00A6debug=1", ParameterStringOf.Build(parameters));
        }

        [Test]
        public void EmptyValueKeepsItsName()
        {
            var parameters = new ActivityParameters();
            parameters.Add(new RNamedNullableValue("A", new StringWrapper("1")));
            parameters.Add(new RNamedNullableValue("B", new StringWrapper((string)null)));

            Assert.AreEqual("A=1\u00A6\u00A6\u00A6B=", ParameterStringOf.Build(parameters));
        }

        [Test]
        public void NoParametersGiveEmptyString()
        {
            Assert.AreEqual(string.Empty, ParameterStringOf.Build(null));
        }
    }
}
