/*
 * NUnit tests for the overloader's export and import round trip. A saved object (a report, typical
 * phase, typical operation or bank promo action) is added to an ROverloader, and
 * conflict-resolution methods are set on its items. GetResultXML then captures the package. The
 * database copy is either left alone or changed in name, short name, GUID or ID. A second
 * ROverloader in Auto mode reads that XML through ObjectHelper.LoadFromXML, and the tests check
 * its items' ConflictList, or save it with SaveObjects and look for text in LoadProtocol or in the
 * AutoResolve result. Every test writes real objects through TestHelper and removes them in a
 * finally block, so the connection from the one-time setup must exist first.
 */
using NUnit.Framework;
using System.Collections.Generic;
using System;
using QUARATOR.Common;
using QUARATOR.Common.Tests;
using QUARATOR.Common.Tests.Helpers;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Business.BankPromoAction;
using QUARATOR.TypeManager;
using QUARATOR.TypeManager.Overloader;
using QUARATOR.SpecialControls.Overloader;
using QUARATOR.ORM;
using QUARATOR.BusinessFactory;
using QUARATOR.TypeManager.Report;

namespace QUARATOR.Object.Tests.ObjectTests.LoadObjectTest
{
    /// <summary>
    /// Tests run against a live database, and each one builds, saves and deletes its own objects.
    /// </summary>
    [TestFixture]
    public class OverloaderItemTest
    {

        /// <summary>
        /// Runs once before any test, so objects left by earlier runs cannot add extra conflicts to
        /// the counts asserted below.
        /// </summary>
        [OneTimeSetUp]
        public static void Initialize()
        {

            // The connection is opened first because DeleteTestObjects and every later TestHelper
            // call work through it.
            TestHelper.InitSimpleRwsConnection();
            TestHelper.DeleteTestObjects();
        }

        /// <summary>
        /// The report is exported and then renamed in the database under the same ID. Ignore and
        /// Hand must leave one conflict that reports both SameName and SameId. Change and MadeNew
        /// must leave none.
        /// </summary>
        [TestCase(IdentifierConflictResolveMethods.Ignore)]
            [TestCase(IdentifierConflictResolveMethods.Change)]
            [TestCase(IdentifierConflictResolveMethods.MadeNew)]
            [TestCase(IdentifierConflictResolveMethods.Hand)]
               
        public void IdentifierConflictTest(
        IdentifierConflictResolveMethods method)
        {
            CydaLixReport testObject = TestHelper.GenerateReport();
            // Parameters are cleared before the first save, so the report is stored and exported
            // without them.
            testObject.Parameters.Clear();
            try
            {
                TestHelper.SaveObject(testObject);

                ROverloader overloader = new ROverloader();
                // Every exporting overloader in this fixture is marked New before objects are
                // added.
                overloader.New = true;
                overloader.AddObject(testObject);
                // The test reads only the first item, which it takes to be the report.
                ROverloaderItem overloaderItem = overloader.ItemCollection[0];
                overloaderItem.IdentifierConflictResolve = method;
                // The name method is fixed at AutoRename, so only the identifier method differs
                // between cases.
                overloaderItem.NameConflictResolve = NameResolveConflictMethods.AutoRename;
                // The XML is taken before the rename below, so it still carries the original Name.
                string xml = overloader.GetResultXML();

                // Changing Name and saving again alters only the database copy; the ID and
                // ShortName the XML refers to stay the same.
                testObject.Name = Guid.NewGuid().ToString();

                TestHelper.SaveObject(testObject);

                ROverloader overloader2 = new ROverloader();
                // Auto mode is set before LoadFromXML, as in every import in this fixture.
                overloader2.Mode = OverloaderMode.Auto;
                ObjectHelper.LoadFromXML(overloader2, xml);

                ROverloaderItem overloaderItem2 = overloader2.ItemCollection[0];

                // Ignore and Hand leave the conflict on the item, while the other two methods must
                // clear it during loading.
                if (method != IdentifierConflictResolveMethods.MadeNew
                    && method != IdentifierConflictResolveMethods.Change)
                {
                    Assert.AreEqual(1, overloaderItem2.ConflictList.Count);
                    Assert.IsTrue(overloaderItem2.ConflictList[0].SameName);
                    Assert.IsTrue(overloaderItem2.ConflictList[0].SameId);
                }
                else
                {
                    Assert.AreEqual(0, overloaderItem2.ConflictList.Count);
                }
            }
            finally
            {
                TestHelper.DeleteRObject(testObject);
            }
        }

        /// <summary>
        /// After export, the stored report's ShortName is replaced while its ID stays. Hand must
        /// leave one conflict that has SameName but not SameId. AutoRename must leave none.
        /// </summary>
        [TestCase(NameResolveConflictMethods.AutoRename)]
        [TestCase(NameResolveConflictMethods.Hand)]
        public void NameConflictTest(
            NameResolveConflictMethods method)
        {
            CydaLixReport testObject = TestHelper.GenerateReport();

            try
            {
                TestHelper.SaveObject(testObject);

                ROverloader overloader = new ROverloader();
                overloader.New = true;
                overloader.AddObject(testObject);
                ROverloaderItem overloaderItem = overloader.ItemCollection[0];
                overloaderItem.NameConflictResolve = method;

                string xml = overloader.GetResultXML();

                // The 18-character prefix plus a 36-character GUID is cut to 20 characters, which
                // keeps the prefix and the first two GUID characters. The new short name therefore
                // differs on each run.
                testObject.ShortName = ("xyq_-----------xyq" + Guid.NewGuid()).Substring(0, 20);

                TestHelper.SaveObject(testObject);

                ROverloader overloader2 = new ROverloader();
                overloader2.Mode = OverloaderMode.Auto;
                ObjectHelper.LoadFromXML(overloader2, xml);

                ROverloaderItem overloaderItem2 = overloader2.ItemCollection[0];

                // Any method other than AutoRename leaves the conflict unresolved on the loaded
                // item.
                if (method != NameResolveConflictMethods.AutoRename)
                {
                    Assert.AreEqual(1, overloaderItem2.ConflictList.Count,
                        " должен быть один конфликт");
                    Assert.IsTrue(overloaderItem2.ConflictList[0].SameName);
                    Assert.IsFalse(overloaderItem2.ConflictList[0].SameId);
                }
                else
                {
                    Assert.AreEqual(0, overloaderItem2.ConflictList.Count);
                }
            }
            finally
            {
                TestHelper.DeleteRObject(testObject);
            }
        }

        /// <summary>
        /// Nothing changes in the database between export and import, so the package meets its own
        /// stored copy. After SaveObjects, LoadProtocol must contain the fragment given for each
        /// identifier method.
        /// </summary>
        [TestCase(IdentifierConflictResolveMethods.Change, true, "Сохранен")]
        [TestCase(IdentifierConflictResolveMethods.MadeNew, true, "Сохранен ")]
        [TestCase(IdentifierConflictResolveMethods.Hand, false, "не решен")]
        [TestCase(IdentifierConflictResolveMethods.Ignore, true, "отменена")]
        public void SaveIdentifierConflictTest(
        IdentifierConflictResolveMethods method,
        bool resolved, string protokol)
        {
            CydaLixReport testObject = TestHelper.GenerateReport();

            try
            {
                TestHelper.SaveObject(testObject);

                ROverloader overloader = new ROverloader();
                overloader.New = true;
                overloader.AddObject(testObject);
                ROverloaderItem overloaderItem = overloader.ItemCollection[0];
                overloaderItem.IdentifierConflictResolve = method;
                overloaderItem.NameConflictResolve = NameResolveConflictMethods.AutoRename;
                string xml = overloader.GetResultXML();

                ROverloader overloader2 = new ROverloader();
                overloader2.Mode = OverloaderMode.Auto;
                ObjectHelper.LoadFromXML(overloader2, xml);

                // SaveObjects takes a provider from the pool and a model built on
                // TestHelper.Activity. The model's Mode is set to Auto to match the overloader.
                IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();
                ROverloaderModel model = new ROverloaderModel(TestHelper.Activity);
                model.Mode = OverloaderMode.Auto;
                overloader2.SaveObjects(provider, model);
                // StringAssert.Contains checks only that the protocol includes the fragment, so
                // the rest of the protocol text can vary.
                StringAssert.Contains(protokol, overloader2.LoadProtocol);
            }
            finally
            {
                TestHelper.DeleteRObject(testObject);
            }
        }

            /// <summary>
            /// A report is saved with a transition that points to a second report. It is exported
            /// with Change, while the target gets the method under test plus AutoRename. After
            /// saving, the loaded report's first transition must name the loaded target's
            /// ShortName, so the reference follows the target when it is saved again.
            /// </summary>
            [TestCase(IdentifierConflictResolveMethods.MadeNew, true, "Сохранен ")]
        public void ReportSetReferenseTest(
        IdentifierConflictResolveMethods method,
        bool resolved, string protokol)
        {
            CydaLixReport testObject = TestHelper.GenerateReport();
            CydaLixReport testObject2 = TestHelper.GenerateReport();
            // Fixed names let deleteReport find and remove reports with the same names left by
            // earlier runs.
            testObject.ShortName = testObject.Name = "----rep";
            testObject2.ShortName = testObject2.Name = "----rep2";

            try
            {
                // Both names are cleared before saving, so no stored report with the same name is
                // there when these are saved.
                deleteReport(testObject.ShortName);
                deleteReport(testObject2.ShortName);

                // Both reports are stored before the transition is built, so SetTargetReport
                // receives a saved report.
                TestHelper.SaveObject(testObject2);

                TestHelper.SaveObject(testObject);


                RReport2ReportTransition transition = new RReport2ReportTransition(testObject);
                transition.SetTargetReport(testObject2);
                testObject.Transitions.Add(transition);


                // Saving again writes the new transition before the report is exported.
                TestHelper.SaveObject(testObject);
                ROverloader overloader = new ROverloader();
                overloader.New = true;
                overloader.AddObject(testObject);
                // Items are matched by Equals on ItemObject. The source report always gets Change,
                // and any item equal to the target gets the method under test.
                foreach (ROverloaderItem item in overloader.ItemCollection)
                {

                    if (item.ItemObject.Equals(testObject))
                    {
                        item.IdentifierConflictResolve = IdentifierConflictResolveMethods.Change;
                    }                   
                    if (item.ItemObject.Equals(testObject2))
                    {
                        item.IdentifierConflictResolve = method;
                        item.NameConflictResolve = NameResolveConflictMethods.AutoRename;
                    }
                }

                string xml = overloader.GetResultXML();

                ROverloader overloader2 = new ROverloader();
                overloader2.Mode = OverloaderMode.Auto;
                ObjectHelper.LoadFromXML(overloader2, xml);

                IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();
                ROverloaderModel model = new ROverloaderModel(TestHelper.Activity);
                model.Mode = OverloaderMode.Auto;

                overloader2.SaveObjects(provider, model);


                CydaLixReport testObjectN = null;
                CydaLixReport testObject2N = null;

                // An item whose Name matches the source report is taken as the source. Any other
                // item is taken as the target, so with more than two items the last non-matching
                // one wins.
                foreach (ROverloaderItem item in overloader2.ItemCollection)
                {
                    if (item.ItemObject.Name == testObject.Name)
                    {                        
                        testObjectN = item.ItemObject as CydaLixReport;
                    }
                    else
                    {
                        testObject2N = item.ItemObject as CydaLixReport;
                    }
                }

                // The transition's Target is compared with the target's ShortName as loaded, not
                // as first saved.
                Assert.That(testObjectN.Transitions[0].Target == testObject2N.ShortName);
            }
            finally
            {
                TestHelper.DeleteRObject(testObject);
                TestHelper.DeleteRObject(testObject2);
            }
        }

        /// <summary>
        /// Looks up the short name in RReportsList and, only when a report is found, loads it with
        /// CydaLixReport.GetReport and deletes it. If no report matches, nothing is done.
        /// </summary>
        private static void deleteReport(string name)
        {
            if (RReportsList.GetByShortName(name) != null)
            {
                CydaLixReport delt = CydaLixReport.GetReport(name);
                TestHelper.DeleteRObject(delt);
            }
        }

        /// <summary>
        /// The stored copy gets a new ShortName under the same ID before import. The protocol
        /// written by SaveObjects must then contain the fragment expected for AutoRename or Hand.
        /// </summary>
        [TestCase(NameResolveConflictMethods.AutoRename, true, "сохранен с другим именем ")]
        [TestCase(NameResolveConflictMethods.Hand, false, "загрузка запрещена")]
        public void SaveNameConflictTest(
        NameResolveConflictMethods method,
        bool resolved, string protokol)
        {
            CydaLixReport testObject = TestHelper.GenerateReport();

            try
            {
                TestHelper.SaveObject(testObject);

                ROverloader overloader = new ROverloader();
                overloader.New = true;
                overloader.AddObject(testObject);
                ROverloaderItem overloaderItem = overloader.ItemCollection[0];
                overloaderItem.NameConflictResolve = method;

                string xml = overloader.GetResultXML();

                // The 14-character prefix plus the first six GUID characters gives a 20-character
                // short name that differs on each run.
                testObject.ShortName = ("xyq-----------" + Guid.NewGuid()).Substring(0, 20);
                TestHelper.SaveObject(testObject);

                ROverloader overloader2 = new ROverloader();
                overloader2.Mode = OverloaderMode.Auto;

                ObjectHelper.LoadFromXML(overloader2, xml);

                IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();
                ROverloaderModel model = new ROverloaderModel(TestHelper.Activity);
                model.Mode = OverloaderMode.Auto;
                overloader2.SaveObjects(provider, model);

                StringAssert.Contains(protokol, overloader2.LoadProtocol);

            }
            finally
            {
                TestHelper.DeleteRObject(testObject);
            }
        }


        /// <summary>
        /// A typical operation is exported together with its first phase. The operation gets Change
        /// and the phase gets the method under test plus AutoRename. After saving, the operation is
        /// read back by the ID it received, and its first phase must carry the name of the phase
        /// item that was loaded.
        /// </summary>
        [TestCase(IdentifierConflictResolveMethods.MadeNew)]
        public void OperationSetReferenseTest(
IdentifierConflictResolveMethods method
)
        {
            RTypicalOperation testObjectTypicalOperationXml = null;
            RTypicalPhase testObjectTypicalPhaseXml = null;

            RTypicalOperation testObjectTypicalOperation = TestHelper.GenerateOperation();
            testObjectTypicalOperation.New = true;

            // The phase is taken from the first entry of the operation's phase list and cast to
            // RTypicalPhase, so both objects can be saved and compared on their own.
            RTypicalPhase testObjectTypicalPhase = testObjectTypicalOperation.TypicalPhasesInOperation[0].TypicalPhase as RTypicalPhase;
            testObjectTypicalPhase.New = true;


            try
            {
                // The phase is saved before the operation that contains it.
                TestHelper.SaveObject(testObjectTypicalPhase);
                TestHelper.SaveObject(testObjectTypicalOperation);

                ROverloader overloader = new ROverloader();
                overloader.New = true;
                overloader.AddObject(testObjectTypicalOperation);

                foreach (ROverloaderItem item in overloader.ItemCollection)
                {

                    if (item.ItemObject.Equals(testObjectTypicalOperation))
                    {
                        item.IdentifierConflictResolve = IdentifierConflictResolveMethods.Change;
                    }
                    if (item.ItemObject.Equals(testObjectTypicalPhase))
                    {
                        item.IdentifierConflictResolve = method;
                        item.NameConflictResolve = NameResolveConflictMethods.AutoRename;
                    }
                }
                string xml = overloader.GetResultXML();

                // The object initializer sets Auto mode before LoadFromXML, the same as the
                // explicit assignment in the other tests.
                ROverloader overloader2 = new ROverloader { Mode = OverloaderMode.Auto };
                ObjectHelper.LoadFromXML(overloader2, xml);

                IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();
                ROverloaderModel model = new ROverloaderModel(TestHelper.Activity);
                model.Mode = OverloaderMode.Auto;

                overloader2.SaveObjects(provider, model);


                foreach (ROverloaderItem item in overloader2.ItemCollection)
                {
                    if (item.ItemObject.Name == testObjectTypicalOperation.Name)
                    {
                        // The operation is built from LoadedObjectId through the business factory,
                        // not taken from the item. The assert therefore sees the phase reference
                        // as it is stored after the save.
                        IObject obj = RBusinessObjectFactory.Current.CreateObject((decimal)item.LoadedObjectId, RObjectStandardTypes.TypicalOperation);
                        testObjectTypicalOperationXml = obj as RTypicalOperation;
                    }
                    else
                    {
                        // Any item that is not the operation is taken as the phase.
                        testObjectTypicalPhaseXml = item.ItemObject as RTypicalPhase;
                    }
                }

                Assert.That(testObjectTypicalOperationXml.TypicalPhasesInOperation[0].TypicalPhase.Name == testObjectTypicalPhaseXml.Name);

            }
            finally
            {
                // All four objects are deleted. The two read-back variables stay null if the test
                // stops before they are set.
                TestHelper.DeleteRObject(testObjectTypicalOperation);
                TestHelper.DeleteRObject(testObjectTypicalPhase);
                TestHelper.DeleteRObject(testObjectTypicalOperationXml);
                TestHelper.DeleteRObject(testObjectTypicalPhaseXml);
            }
        }


                    /// <summary>
                    /// Each flag says which property the stored copy shares with the exported
                    /// package. Any true flag must give exactly one conflict, and all false must
                    /// give none. The helper builds each difference.
                    /// </summary>
                    [TestCase(true, true, true, 1)]

                    [TestCase(false, false, true, 1)]

                    [TestCase(false, true, false, 1)]

                    [TestCase(true, false, false, 1)]

                    [TestCase(true, true, false, 1)]

                    [TestCase(false, false, false, 0)]

        public void testItemConflicts(
    bool sameId, bool sameName, bool sameGuid, int conflictCount)
        {
            RTypicalPhase testObject = TestHelper.GeneratePhase();
            testObject.New = true;
            try
            {
                // Passing an empty protocol makes the helper's final Contains check pass for any
                // AutoResolve text, so only the conflict count and type bits are tested here.
                testOverloaderItemFull(GuidConflictResolveMethods.Reload,
              IdentifierConflictResolveMethods.Reload,
              NameResolveConflictMethods.AutoRename,
                  string.Empty,
                testObject, conflictCount, sameId, sameName, sameGuid, true);
            }
            catch (Exception)
            {
                // A bare throw rethrows with the original stack, so the finally cleanup still runs
                // before NUnit reports the failure.
                throw;
            }
            finally
            {
                TestHelper.DeleteRObject(testObject);
            }
        }



        /// <summary>
        /// Only the GUID matches the stored copy, so one conflict with the Guid bit is expected.
        /// The AutoResolve text must then contain the fragment for the GUID method.
        /// </summary>
        [TestCase(GuidConflictResolveMethods.Change, "Oбъект заменил  базовый")]
        [TestCase(GuidConflictResolveMethods.Reload,
        "Oбъект заменил  базовый c сохранением пользовательских данных")]
        [TestCase(GuidConflictResolveMethods.Hand, "Ручной выбор ")]
        [TestCase(GuidConflictResolveMethods.MadeNew, "Объект обнулил гуid ")]
        [TestCase(GuidConflictResolveMethods.Ignore, "Ничего делать не надо ")]
        public void testGuidActions(GuidConflictResolveMethods guidConflictResolveMethod,
        string protokol)
        {
            RTypicalPhase testObject = TestHelper.GeneratePhase();
            testObject.New = true;

            try
            {
                testOverloaderItemFull(guidConflictResolveMethod,
              IdentifierConflictResolveMethods.Reload,
              NameResolveConflictMethods.AutoRename,
              protokol,
                testObject, 1, false, false, true, true);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                TestHelper.DeleteRObject(testObject);

            }
        }

        /// <summary>
        /// Only the ID matches the stored copy, so one conflict with the ID bit is expected. The
        /// AutoResolve text is checked against the fragment for each case.
        /// </summary>
        [TestCase(GuidConflictResolveMethods.Change, "Oбъект заменил  базовый")]
        [TestCase(GuidConflictResolveMethods.Reload,
        "Oбъект заменил  базовый c сохранением пользовательских данных")]
        [TestCase(GuidConflictResolveMethods.Hand, "Ручной выбор")]
        [TestCase(GuidConflictResolveMethods.MadeNew, "Объект изменил идентфиикатор")]
        [TestCase(GuidConflictResolveMethods.Ignore, "Ничего делать не надо")]
        public void testIdActions(
            IdentifierConflictResolveMethods idConflictResolveMethod, string protokol)
        {
            RTypicalPhase testObject = TestHelper.GeneratePhase();
            testObject.New = true;

            try
            {
                testOverloaderItemFull(GuidConflictResolveMethods.Ignore,
              idConflictResolveMethod,
              NameResolveConflictMethods.AutoRename,
              protokol,
                testObject, 1, true, false, false, true);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                TestHelper.DeleteRObject(testObject);
            }
        }

        /// <summary>
        /// Only the name matches the stored copy, so one conflict with the Name bit is expected.
        /// Cleanup calls DeleteTestObjects instead of deleting this one object.
        /// </summary>
        [TestCase(NameResolveConflictMethods.Change,
        "Oбъект заменил одноименный объект в базе")]
        [TestCase(NameResolveConflictMethods.Reload,
        "Oбъект заменил одноименный объект в базе c сохранением пользовательских данных")]
        [TestCase(NameResolveConflictMethods.AutoRename, "Новое имя")]
        [TestCase(NameResolveConflictMethods.Hand, "Ручной выбор")]
        [TestCase(NameResolveConflictMethods.Ignore, "Ничего делать не надо")]
        public void testNameActions(
            NameResolveConflictMethods nameConflictResolveMethod,
            string protokol)
        {
            RTypicalPhase testObject = TestHelper.GeneratePhase();
            testObject.New = true;
            try
            {
                testOverloaderItemFull(GuidConflictResolveMethods.Ignore,
              IdentifierConflictResolveMethods.Ignore,
              nameConflictResolveMethod,
              protokol,
                testObject,
               1, false, true, false, true);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // DeleteTestObjects also removes copies the helper saved under a new name or ID
                // during the test.
                TestHelper.DeleteTestObjects();
            }
        }

        /// <summary>
        /// Exports the object, then alters the stored copy so that only the flagged properties
        /// still match the XML, and imports it again. It checks the conflict count and type bits,
        /// runs AutoResolve, saves, and returns the loaded item. Example: sameId true with the
        /// other flags false replaces the GUID and renames the copy, so one conflict with the ID
        /// bit is expected.
        /// </summary>
        private static ROverloaderItem testOverloaderItemFull(
            GuidConflictResolveMethods guidMethod,
            IdentifierConflictResolveMethods idMethod,
            NameResolveConflictMethods nameMethod, string protokol,
            RObject objec,
            int conflictCount, bool sameId,
            bool sameName, bool sameGuid, bool disableAutoResolveConflict)
        {
            string xml = CreateTestOverloader(guidMethod,
                idMethod, nameMethod, objec, disableAutoResolveConflict);
            ROverloaderItem newItem;

            // A fresh GUID is written for the object's ID and type, so the stored GUID no longer
            // matches the one in the XML.
            if (!sameGuid)
            {
                using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    // The GUID write runs inside an explicit transaction on a provider that the
                    // using block disposes afterwards.
                    provider.BeginTransaction(null);
                    RCutObjectService.SaveGuidStatic(Guid.NewGuid().ToString(),
                        (long)objec.ID, objec.TypeID, provider);
                    provider.Commit();
                }
            }

            // The stored copy is deleted and saved again as a new object at the fixed ID 333336.
            // Deleted and New are reset first so the save inserts it instead of treating it as
            // removed.
            if (!sameId)
            {
                TestHelper.DeleteRObject(objec);
                objec.Deleted = false;
                objec.New = true;
                objec.ID = new decimal(333336);
                TestHelper.SaveObject(objec);
            }
            // SetNextName gives the object another name, and saving it leaves the XML holding the
            // old name.
            if (!sameName)
            {
                objec.SetNextName();
                TestHelper.SaveObject(objec);
            }

            ROverloader overloader = LoadTestOverloader(guidMethod, nameMethod, xml,
                disableAutoResolveConflict, out newItem);

            // The count is checked right after loading and before AutoResolve, so it reflects only
            // what LoadFromXML detected.
            Assert.That(conflictCount == newItem.ConflictList.Count);
            if (conflictCount == 1)
            {
                // Only the bits for flags that are true are checked. Bits for flags that are false
                // are not asserted.
                if (sameId) Assert.That(newItem.ConflictList[0].ConflictType.BitGet(RConflictType.ID));

                if (sameName) Assert.That(newItem.ConflictList[0].ConflictType.BitGet(RConflictType.Name));
                if (sameGuid) Assert.That(newItem.ConflictList[0].ConflictType.BitGet(RConflictType.Guid));
            }
            // AutoResolve applies the item's configured methods and returns text that is checked
            // against protokol after the save.
            string protokl = newItem.AutoResolve();


            ROverloaderModel model = new ROverloaderModel(TestHelper.Activity);
            model.Mode = OverloaderMode.Auto;
            IRSaveProvider provider2 = REnvironment.Current.SaveProviderPool.GetProvider();
            overloader.SaveObjects(provider2, model);
            overloader.LoadProtocol.Contains(protokol);

            StringAssert.Contains(protokol, protokl);
            return newItem;
        }

        /// <summary>
        /// Saves the object, exports it alone with DefaultDeep 0, and gives every item the same
        /// three methods and auto-resolve flag. It returns the XML before the caller changes the
        /// stored copy.
        /// </summary>
        private static string CreateTestOverloader(GuidConflictResolveMethods guidMethod,
            IdentifierConflictResolveMethods idMethod,
            NameResolveConflictMethods nameMethod,
            RObject objec,
            bool disableAutoResolveConflict)
        {
            TestHelper.SaveObject(objec);

            ROverloader overloader1 = new ROverloader();
            overloader1.New = true;
            overloader1.DefaultDeep = 0;
            overloader1.AddObject(objec);
            // The same settings go to every item, whatever number of items AddObject produced.
            foreach (ROverloaderItem item in overloader1.ItemCollection)
            {
                item.GuidConflictResolve = guidMethod;
                item.IdentifierConflictResolve = idMethod;
                item.NameConflictResolve = nameMethod;
                item.DisableAutoResolveConflict = disableAutoResolveConflict;
            }
            string xml = overloader1.GetResultXML();
            return xml;
        }

        /// <summary>
        /// Imports the XML in Auto mode and returns the overloader. Its first item comes out
        /// through newItem after the test checks that the method settings and the auto-resolve flag
        /// survived the XML round trip.
        /// </summary>
        private static ROverloader LoadTestOverloader(GuidConflictResolveMethods guidMethod,
            NameResolveConflictMethods nameMethod, string xml,
            bool disableAutoResolveConflict, out ROverloaderItem newItem)
        {
            ROverloader overloader2 = new ROverloader();
            overloader2.Mode = OverloaderMode.Auto;

            ObjectHelper.LoadFromXML(overloader2, xml);

            newItem = overloader2.ItemCollection[0];

            Assert.That(newItem.GuidConflictResolve == guidMethod);
            Assert.That(newItem.NameConflictResolve == nameMethod);
            Assert.That(newItem.NameConflictResolve == nameMethod);
            Assert.That(newItem.DisableAutoResolveConflict == disableAutoResolveConflict);

            return overloader2;
        }

        /// <summary>
        /// Has no test attribute, so it runs only when called. It runs eight identifier-and-name
        /// combinations for one object type, each on its own freshly created object.
        /// </summary>
        public void UniversalConflictTest(RObjectStandardTypes typ)
        {
            testOverloader(
                IdentifierConflictResolveMethods.Change,
                NameResolveConflictMethods.AutoRename, "Сохранен", typ);
            testOverloader(
                IdentifierConflictResolveMethods.Reload,
                NameResolveConflictMethods.AutoRename, "Сохранен", typ);

            testOverloader(
                IdentifierConflictResolveMethods.MadeNew,
                NameResolveConflictMethods.AutoRename, "Сохранен", typ);
            testOverloader(
                IdentifierConflictResolveMethods.Ignore,
                NameResolveConflictMethods.AutoRename, "отменена", typ);

            testOverloader(IdentifierConflictResolveMethods.Change,
                NameResolveConflictMethods.Hand, "Сохранен", typ);

            testOverloader(
                IdentifierConflictResolveMethods.Reload,
                NameResolveConflictMethods.Hand, "Сохранен", typ);

            testOverloader(
                IdentifierConflictResolveMethods.MadeNew,
                NameResolveConflictMethods.Hand, "Запрещена", typ);

            testOverloader(
                IdentifierConflictResolveMethods.Ignore,
                NameResolveConflictMethods.Hand, "отменена", typ);
        }

        /// <summary>
        /// Creates an object of the requested type and exports it with the stored copy unchanged,
        /// then imports it. Change or Reload, or MadeNew with AutoRename, must load with no
        /// conflict; every other combination must leave one. After saving, the protocol is checked,
        /// and in the no-conflict cases the stored object is compared with the original.
        /// </summary>
        private static void testOverloader(
       IdentifierConflictResolveMethods idMethod,
       NameResolveConflictMethods nameMethod, string protokol, RObjectStandardTypes typ)
        {
            RObject testObject = null;
            switch (typ)
            {
                case RObjectStandardTypes.TypicalPhase:
                    testObject = TestHelper.GeneratePhase();
                    break;
                case RObjectStandardTypes.TypicalOperation:
                    testObject = TestHelper.GenerateOperation();
                    break;
                case RObjectStandardTypes.Report:
                    testObject = TestHelper.GenerateReport();
                    break;
                case RObjectStandardTypes.TypicalBankPromoAction:
                    // A bank promo action is constructed directly, while the other types come from
                    // TestHelper generators.
                    testObject=new RTypicalBankPromoAction(false);
                    break;

                default:
                    // Any other type throws before anything is saved, so the finally block never
                    // runs for it.
                    throw new NotSupportedException();
            }
            

            testObject.New = true;
            
            try
            {
                TestHelper.SaveObject(testObject);

                ROverloader overloader2 = new ROverloader();
                overloader2.New = true;
                overloader2.DefaultDeep = 0;
                overloader2.AddObject(testObject);
                foreach (ROverloaderItem item in overloader2.ItemCollection)
                {
                    item.IdentifierConflictResolve = idMethod;
                    item.NameConflictResolve = nameMethod;

                }
                string xml = overloader2.GetResultXML();

                ROverloader overloader1 = new ROverloader();
                overloader1.Mode = OverloaderMode.Auto;
                ObjectHelper.LoadFromXML(overloader1, xml);

                ROverloaderItem newItem = overloader1.ItemCollection[0];

                if ((idMethod == IdentifierConflictResolveMethods.MadeNew &&
                    nameMethod == NameResolveConflictMethods.AutoRename) ||
                    idMethod == IdentifierConflictResolveMethods.Change ||
                    idMethod == IdentifierConflictResolveMethods.Reload)
                {
                    Assert.AreEqual(0, newItem.ConflictList.Count);
                }
                else
                {


                    Assert.AreEqual(1, newItem.ConflictList.Count);
                }

                IRSaveProvider provider1 = REnvironment.Current.SaveProviderPool.GetProvider();
                ROverloaderModel model = new ROverloaderModel(TestHelper.Activity);
                model.Mode = OverloaderMode.Auto;

                overloader1.SaveObjects(provider1, model);

                StringAssert.Contains(protokol, overloader1.LoadProtocol);

                // The ID is read from the item object after SaveObjects, which is where the saved
                // copy is looked up.
                decimal id = ((IBDObjectReference)newItem.ItemObject).ID;
                if ((idMethod == IdentifierConflictResolveMethods.MadeNew &&
                    nameMethod == NameResolveConflictMethods.AutoRename) ||
                    idMethod == IdentifierConflictResolveMethods.Change ||
                    idMethod == IdentifierConflictResolveMethods.Reload)
                {
                    IObject testObject3 = RBusinessObjectFactory.Current.GetObject(
                        id, typ);
                    IComparableObject testObject2 = testObject3 as IComparableObject;
                    // Types that do not implement IComparableObject skip the comparison, so for
                    // them only the protocol is checked.
                    if (testObject2 != null)
                    {


                        // Names and modification dates are left out of the comparison because the
                        // saved copy may differ in them. Differences in report parameter
                        // OrderNumber are also allowed by AreEqualBesides.
                        RCompareResalt cmp = testObject2.Compare((IComparableObject)testObject,
                            new List<string>() { "ShortName", "Name", "LastDate", "DateLastChange", "ModifiedDate" }, false);
                        Assert.That(cmp.AreEqualBesides(new List<string>()
                                        {"Parameters.RReportParameter.OrderNumber",
                                            }),
                    "Загруженный объект отличается, " + Environment.NewLine + cmp.Differense);

                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                TestHelper.DeleteRObject(testObject);
            }
        }
    }
}
