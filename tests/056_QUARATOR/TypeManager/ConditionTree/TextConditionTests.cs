/*
 * Tests condition texts in three ways. RSimpleTextCondition splits one comparison into name,
 * operator and value. TextComditionHelper.MadeCondition turns two bracketed comparisons joined by
 * and into an RLexomTextCondition. getRezult rebuilds the text and quotes string values where
 * needed. Parent and StringDomain supply the parent and the variables that a condition needs.
 */
using System.Collections.Generic;
using NUnit.Framework;
using QUARATOR.Business.TypeManager;
using QUARATOR.TypeManager;
using QUARATOR.TypeManager.Common;
using QUARATOR.TypeManager.ConditionTree;

namespace QUARATOR.Tests.TypeManager.ConditionTree
{
    /// <summary>
    /// Parsing of a condition text into its tree and rebuilding the text from it.
    /// </summary>
    [TestFixture]
    public class TextConditionTests
    {
        /// <summary>
        /// A minimal parent: it has its own empty lexom collection and settable AvailableVariables,
        /// which the quoting test fills after the condition is created.
        /// </summary>
        private class Parent : ILexomCollectionParent
        {
            private readonly RLexomCollection _lexomCollection = new RLexomCollection();
            public RLexomCollection LexomCollection { get { return _lexomCollection; } }
            public ICollection<IVariableDescription> AvailableVariables { get; set; }
        }

        private class StringDomain : RDomain
        {
            public StringDomain()
            {
                PrimitiveType = RPrimitiveTypes.String;
            }
        }

        [Test]
        public void NameWithTheLettersOfLikeIsParsed()
        {
            // The operator found must be >=, with the name and the value around it coming back
            // without spaces.
            var condition = new RSimpleTextCondition("price >= 5", new Parent()) { DisableAutoLoad = true };

            Assert.AreEqual("price", condition.Name);
            Assert.AreEqual(">=", condition.Attitude);
            Assert.AreEqual("5", condition.VarValue);
        }

        [Test]
        public void TwoBracketedPartsAreSplitOnTheirDelimiter()
        {
            var condition = TextComditionHelper.MadeCondition("(a = 1) and (b = 2)", new Parent()) as RLexomTextCondition;

            Assert.IsNotNull(condition);
            Assert.AreEqual(RTextConditionDelimiter.And, condition.Delimiter);
            // Each bracketed part becomes one entry of the lexom collection, and the And delimiter
            // joins them.
            Assert.AreEqual(2, condition.LexomCollection.Count);
        }

        [Test]
        public void StringVariableIsQuotedOnlyWhenComparedWithAValue()
        {
            var parent = new Parent();
            var condition = new RSimpleTextCondition("a = b", parent) { DisableAutoLoad = true };
            var domain = new StringDomain();
            parent.AvailableVariables = new List<IVariableDescription>
            {
                new RVariableDescription("a", "A", domain),
                new RVariableDescription("b", "B", domain)
            };
            condition.Name = "a";

            // Both sides are known string variables, so b stays bare. Once the value is c, which
            // is no variable, it is quoted.
            Assert.AreEqual("a = b", condition.getRezult());
            condition.VarValue = "c";
            Assert.AreEqual("a = 'c'", condition.getRezult());
        }
    }
}
