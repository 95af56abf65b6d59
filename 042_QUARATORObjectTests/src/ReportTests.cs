/*
 * Tests reports of type 616: XML round trips and merges, selected by short name through
 * RReportsList and cutReport or by id, and recovery of used objects. Recovery means replacing a
 * reference a report holds with a reference to another object. ReportRecoveryUsedObjects finds a
 * report through SQL on table R11 and passes it, with a replacement reference, to
 * ObjectTestsBase.RecoveryUsedObjectsTest.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using NUnit.Framework;

using QUARATOR.TypeManager.Report;
using QUARATOR.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common.Tests.Helpers;
using QUARATOR.Core;
using QUARATOR.Object.Tests.ObjectTestsForTransfer;
using QUARATOR.Business.Core;
using QUARATOR.Common;

namespace QUARATOR.Object.Tests
{
  [TestFixture]
  public class ReportTests
  {
    [TestCase("TestTemplate")]
    public void XmlTestReportByName(string name)
    {
      cutReport cutRep =RReportsList.GetByShortName(name);
      ObjectTestsBase.XmlTest(cutRep,true);
    }

    public void XmlTestManyReports(decimal id)
    {
      ObjectTestsBase.XmlTest(616, id, true);
    }
    [TestCase("TestKva_1")]
    [TestCase("TestKva_test")]
    public void XmlTestSimple(string id)
    {
      // Serialises the named report and parses the string into an XmlDocument. A new CydaLixReport
      // is loaded from the root element and marked New before it is serialised again.
      var report = CydaLixReport.GetReport(id);

      var xml =  report.GetXmlString();

      var d = new System.Xml.XmlDocument();
      d.LoadXml(xml);
      
      var report2 = new CydaLixReport();
      report2.LoadFromXML(d.DocumentElement);
      report2.New = true;

      var xml2 = report2.GetXmlString();
    }

    [Test]
    [TestCaseSource("Get100Reports")]
    public void MegreTestManyReports(decimal id)
    {
      ObjectTestsBase.MergeTest(616, id);
    }

    [TestCase("QMR-MASTISS")]
    public void MegereTestReportByName(string name)
    {
      cutReport cutRep = RReportsList.GetByShortName(name);
      ObjectTestsBase.MergeTest(cutRep);
    }

    public void ReportRecoveryUsedObjectsTestOld()
    {
      CydaLixReport testObject = TestHelper.GenerateReport();
      // Transitions are cleared, so the only reference the report holds is the one to linkObject
      // added below, which the first check looks for by ShortName.
      testObject.Transitions.Clear();
      CydaLixReport linkObject = TestHelper.GenerateReport();

      RReport2ReportTransition usedObject = new RReport2ReportTransition(testObject);
      usedObject.SetTargetReport(linkObject);

      testObject.Transitions.Add(usedObject);


      CydaLixReport checkObject = TestHelper.GenerateReport();
      try
      {
        var cutTest = testObject.GetReferencesOnUsedObjects().ToList();
        bool trueExist = false;
        foreach (cutReport cutObj in cutTest)
        {
          if(cutObj.ShortName == linkObject.ShortName)
          {
            trueExist = true;
          }
        }
        Assert.That(trueExist);

        // The recovery entry maps linkObject, as the previous reference, to checkObject, as the
        // new one.
        var resObj = new RecoveryObjectStruct()
                       {
                         PrevObjectRef = linkObject,
                         NewObjectRef = checkObject
                       };
        testObject.RecoveryUsedObjects(new List<RecoveryObjectStruct>{resObj}, REnvironment.Current.SaveProviderPool.GetProvider());
        
        cutTest = testObject.GetReferencesOnUsedObjects().ToList();
        trueExist = false;
        foreach (cutReport cutObj in cutTest)
        {
          if (cutObj.ShortName == checkObject.ShortName)
          {
            trueExist = true;
          }
        }
        Assert.That(!trueExist);

        Assert.That(linkObject.Name != checkObject.Name);
      }
      finally
      {
        // All three generated reports are deleted here even when an assertion above fails.
        TestHelper.DeleteRObject(testObject);
        TestHelper.DeleteRObject(linkObject);
        TestHelper.DeleteRObject(checkObject);
      }
    }
    [TestCase(5, Description = "Переход на  отчет")]
    [TestCase(7, Description = "Переход на операцию")]
    public void ReportRecoveryUsedObjects(int type)
    {
      // Counts R11 rows of the given R11type per R11PTID, largest count first, so reCount[0] is
      // the report with the most such rows. Its key is read as REPORTID below. An empty result
      // makes reCount[0] throw.
      var reCount = TestHelper.testSql(@"Select count(*) as coun, R11PTID as ReportID from R11 where R11type = :TYP group by R11PTID Order by 1 desc", new NamedValue[]{new NamedValue() { Name = "TYP", Value = type}});

      var rp = new CutObject(Convert.ToInt64(reCount[0]["REPORTID"]), 616);

      IBDObjectReference usedObjectReference;
      // Type 5 takes the first object of type 616 as the replacement; any other type, here 7,
      // takes the first object of type 102.
      if (type == 5)
      {
        usedObjectReference = RCutObjectService.GetAllObjects(616, 0)[0];
      }
      else
      {
        usedObjectReference = RCutObjectService.GetAllObjects(102, 0)[0];
      }
      ObjectTestsBase.RecoveryUsedObjectsTest(rp, usedObjectReference);
    }



    private static List<TestCaseData> Get100Reports()
    {
      List<TestCaseData> testData = ObjectTestsBase.GetAllObjectsIdByType(616, 100);
      return testData;
    }
  }
}
