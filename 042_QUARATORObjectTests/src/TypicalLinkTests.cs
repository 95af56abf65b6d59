/*
 * Tests typical links of type 602 in three ways: a save and reload inside a transaction that is
 * rolled back, XML and merge round trips over ids from GetAllTypicalLinks, and recovery of a used
 * report or operation. For recovery, the ids come from SQL over C01 and C02. It selects links with
 * c02stat=1 rows whose c02odoc or c02Mdoc starts with REPORT or OPERATION. GerTypicalLinksWithUsed
 * turns each result row into a test case named after the link.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;

using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Common.Tests.Helpers;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Object.Tests.ObjectTestsForTransfer;
using QUARATOR.TypeManager;

namespace QUARATOR.Object.Tests
{
  /// <summary>
  /// Типовые связи
  /// </summary>
  [TestFixture]
  public class TypicalLinkTests
  {
    private static long _objType = 602;

    [Test]
    public void TypicalLinkSaveTest()
    {
      // Sets up the connection before any object is created or saved.
      TestHelper.InitSimpleRwsConnection();
      var objTest = RBusinessObjectFactory.Current.CreateObject(_objType) as RTypicalLink;

      objTest.New = true;
      var saveProvider = REnvironment.Current.SaveProviderPool.GetProvider();
      // The save below runs inside this transaction, and the Rollback at the end of the test
      // discards it.
      saveProvider.BeginTransaction(null);

      objTest.NeedUserValidate = false; // Выключаем проверку так как объект тестовый
      // A fresh Guid name keeps the new link distinct from existing ones.
      objTest.Name = Guid.NewGuid().ToString();
      var memberCol = objTest.MemberCollection;
      // One member and one role, each marked New, are added so that the count checks after the
      // reload compare non-empty collections.
      var memberNew = new RTypicalLinkMember();
      memberNew.New = true;
      memberCol.Add(memberNew);

      var roleCol = objTest.RoleCollection;
      var roleNew = new RTypicalLinkRole();
      roleNew.New = true;
      roleCol.Add(roleNew);



      objTest.Save(saveProvider);
      // Reads the link back by the ID that Save assigned, while the transaction is still open.
      var objGeted = RBusinessObjectFactory.Current.GetObject(objTest.ID, _objType) as RTypicalLink;
      var result = objTest.Compare(objGeted);
      Assert.That(result.AreEqual, result.Differense);
      Assert.That(objGeted.MemberCollection.Count == objTest.MemberCollection.Count);
      Assert.That(objGeted.RoleCollection.Count == objTest.RoleCollection.Count);

      saveProvider.Rollback();

    }

    [Test]
    [TestCaseSource("GetAllTypicalLinks")]
    public void TypicalLinkXmlTest(decimal id)
    {
      ObjectTestsBase.XmlTest(_objType, id, true);
    }

    [Test]
    [TestCaseSource("GetAllTypicalLinks")]
    public void TypicalLinkMergeTest(decimal id)
    {
      ObjectTestsBase.MergeTest(_objType, id);
    }


    [Test]
    [TestCaseSource("GetTypicalLinksWithUsedReport")]
    public void LinkRecoveryUsedReport(decimal id)
    {
      var cutTestObj = new CutObject((long)id, _objType);
      // The replacement reference is the first object of type 616; LinkRecoveryUsedOper below uses
      // the first object of type 102 instead.
      IBDObjectReference usedObjectReference = RCutObjectService.GetAllObjects(616, 0)[0];
      ObjectTestsBase.RecoveryUsedObjectsTest(cutTestObj, usedObjectReference);
    }

    [Test]
    [TestCaseSource("GetTypicalLinksWithUsedOperation")]
    public void LinkRecoveryUsedOper(decimal id)
    {
      var cutTestObj = new CutObject((long)id, _objType);
      IBDObjectReference usedObjectReference = RCutObjectService.GetAllObjects(102, 0)[0];
      ObjectTestsBase.RecoveryUsedObjectsTest(cutTestObj, usedObjectReference);
    }

    #region Подготовка


    private static List<TestCaseData> GetAllTypicalLinks()
    {
      List<TestCaseData> testData = ObjectTestsBase.GetAllObjectsIdByType(_objType, 100);
      return testData;
    }
    private static List<TestCaseData> GetTypicalLinksWithUsedReport()
    {
      // Groups matching C02 rows by link type and name, with the largest count first, which sets
      // the order of the generated cases.
      var reportList = TestHelper.testSql(@"Select count(*) as coun, c01Name as name,c02ltyp as LinkID from C01, C02 where c02ltyp = c01ltyp and c02stat=1 and ( c02odoc like 'REPORT%' or  c02Mdoc like 'REPORT%' ) group by c02ltyp, c01Name Order by 1 desc"
                         );

      return GerTypicalLinksWithUsed(reportList);
    }

    private static List<TestCaseData> GetTypicalLinksWithUsedOperation()
    {
      var reportList = TestHelper.testSql(@"Select count(*) as coun, c01Name as name,c02ltyp as LinkID from C01, C02 where c02ltyp = c01ltyp and c02stat=1 and  ( c02odoc like 'OPERATION%' or  c02Mdoc like 'OPERATION%' ) group by c02ltyp, c01Name Order by 1 desc"
                         );

      return GerTypicalLinksWithUsed(reportList);
    }

    /// <summary>
    /// Shared by both recovery sources, so any result row with LINKID and NAME columns can feed a
    /// test.
    /// </summary>
    private static List<TestCaseData> GerTypicalLinksWithUsed(List<System.Collections.Generic.Dictionary<string, object>> recList)
    {
      var retList = new List<TestCaseData>();
      foreach (var reportTableRecord in recList)
      {
        // The keys are read in upper case (LINKID, NAME), although the SQL aliases are written
        // LinkID and name. LINKID becomes the decimal test argument, and NAME only labels the
        // case.
        var td = new TestCaseData(Convert.ToDecimal(reportTableRecord["LINKID"]));
        td.SetName(reportTableRecord["NAME"].ToString());

        retList.Add(td);
      }

      return retList;
    }
    #endregion
  }
}
