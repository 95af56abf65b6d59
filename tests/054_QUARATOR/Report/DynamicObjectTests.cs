using System.Dynamic;
using System.Linq;
using NUnit.Framework;
using QUARATOR.Core;
using QUARATOR.TypeManager.Report;

namespace QUARATOR.Tests.Report
{
    /// <summary>
    /// A report's previous parameter values are shown through an object whose members are the
    /// parameters, listed under names that are valid identifiers.
    /// </summary>
    [TestFixture]
    public class DynamicObjectTests
    {
        private class Member : GetMemberBinder
        {
            public Member(string name) : base(name, false)
            {
            }

            public override DynamicMetaObject FallbackGetMember(DynamicMetaObject target, DynamicMetaObject errorSuggestion)
            {
                return errorSuggestion;
            }
        }

        [Test]
        public void AValueIsReadThroughItsListedName()
        {
            RDynamicObject values = new RDynamicObject(new INamedValue[] { new NamedValue("01.03.2024", "1 Дата с") });
            string listed = values.GetDynamicMemberNames().Single();

            object value;
            Assert.IsTrue(values.TryGetMember(new Member(listed), out value));
            Assert.AreEqual("01.03.2024", value);
        }
    }
}
