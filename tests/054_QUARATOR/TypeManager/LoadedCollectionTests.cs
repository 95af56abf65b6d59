using System;
using System.Linq;
using System.Reflection;
using NUnit.Framework;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Tests.TypeManager
{
    /// <summary>
    /// A collection loaded with its owner ([LoadedCollection("$this")]): the items that a merge or an
    /// XML load builds for it are handed the owner, as a report parameter's dependencies are.
    /// </summary>
    [TestFixture]
    public class LoadedCollectionTests
    {
        [Test]
        public void AReportParametersDependencyIsBuiltForThatParameter()
        {
            var parameter = new RReportParameter(new CydaLixReport(true));
            var attribute = (LoadedCollectionAttribute)typeof(RReportParameter).GetProperty("DependsOnParametersCollection")
                .GetCustomAttributes(typeof(LoadedCollectionAttribute), true).Single();
            Type itemType;
            object[] parameters;
            MethodInfo factory;

            attribute.GetConstuctorParam(parameter, parameter.DependsOnParametersCollection, out itemType, out parameters, out factory);
            var label = (RDependedParameterLabel)itemType.GetInstance(parameters);

            Assert.AreSame(parameter, label.ReportParameter);
            Assert.IsTrue(label.New);
        }
    }
}
