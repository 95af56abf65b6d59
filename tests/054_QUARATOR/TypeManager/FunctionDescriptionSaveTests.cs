using System.Linq;
using System.Reflection;
using NUnit.Framework;
using QUARATOR.Common;
using QUARATOR.TypeManager.Business;
using QUARATOR.TypeManager.Common;

namespace QUARATOR.Tests.TypeManager
{
    /// <summary>
    /// A condition function is a settings object of its own type: its save calls the procedure
    /// that saves every settings object, with all of that procedure's parameters.
    /// </summary>
    [TestFixture]
    public class FunctionDescriptionSaveTests
    {
        [Test]
        public void FunctionSaveSendsEveryParameterOfASettingsObject()
        {
            BindingFlags declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            var expected = typeof(RTuneObject).GetCustomAttributes(typeof(RSavedClassPropertyAttribute), false)
                .Concat(typeof(RTuneObject).GetProperties(declared).SelectMany(p => p.GetCustomAttributes(typeof(RSavedPropertyAttribute), false)))
                .Cast<RSavedPropertyAttribute>().Where(a => a.SavedName != null).Select(a => a.SavedName.Name).ToList();

            var adapter = new SaveFunctionDescriptionAdapter(new RFunctionDescription { New = true, Name = "IS_RESIDENT" });
            var sent = adapter.Parameters.Cast<RLinkPropertyParam>().Select(p => p._Param.Name).ToList();

            Assert.AreEqual("TUNE_OBJECTS.Save", adapter.ServiceName);
            Assert.AreEqual(14, expected.Count);
            CollectionAssert.IsSubsetOf(expected, sent);
        }
    }
}
