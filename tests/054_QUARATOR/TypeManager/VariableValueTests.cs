using System;
using NUnit.Framework;
using QUARATOR.Business.TypeManager;
using QUARATOR.TypeManager;
using QUARATOR.TypeManager.Common;

namespace QUARATOR.Tests.TypeManager
{
    /// <summary>
    /// A condition's variable gives its value as a literal of the script language that runs the
    /// condition.
    /// </summary>
    [TestFixture]
    public class VariableValueTests
    {
        private class DateDomain : RDomain
        {
            public DateDomain()
            {
                PrimitiveType = RPrimitiveTypes.Date;
            }
        }

        [Test]
        [SetCulture("ru-RU")]
        public void AnAfternoonDateGoesToPlsqlWithOraclesMask()
        {
            RVariable variable = new RVariable("dDATE", "Дата", new DateDomain());
            variable.Value = new DateTime(2024, 3, 5, 15, 30, 0);

            Assert.AreEqual("to_Date('05.03.2024: 15 30 00','dd.MM.yyyy: HH24 mi ss')", variable.GetValue(LanguagesOfScript.PLSQL));
        }
    }
}
