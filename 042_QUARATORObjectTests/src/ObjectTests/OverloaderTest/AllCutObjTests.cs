/*
 * NUnit tests for RCutObjectService and the business object factory. They cover conflict reports
 * per type, detection of name, ID and guid conflicts, next-name generation, object creation, and
 * XML generation for every type. AllTypes supplies one case for each business type whose ID parses
 * as RStandardCollectionTypes. AllObjects supplies one stored object per type: it builds the list
 * from the database on the first run, records what it found in GoodObjectsList.txt, and reads that
 * file instead on later runs. The conflict tests save objects and guids through a save provider.
 * They then change the name, ID or guid, and check the bits that GetConflicts sets in
 * ConflictType.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using NUnit.Framework;
using System.Xml;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Common.Tests.Helpers;
using QUARATOR.Core;
using QUARATOR.Core.Extensions;
using QUARATOR.BusinessFactory;
using QUARATOR.TypeManager;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;

namespace QUARATOR.Object.Tests.ObjectTests.OverloaderTest
{
    [TestFixture]
    public class AllCutObjTests
    {
        /// <summary>
        /// Relative path resolved against the current directory; each line holds TestName;ID;TypeID
        /// as written by AllObjects.
        /// </summary>
        private static string _goodTypesNameListFileName = "GoodObjectsList.txt";

        [OneTimeSetUp]
        public static void Initialize()
        {
            TestHelper.InitSimpleRwsConnection();
        }

        /// <summary>
        /// Генерация списка пересекающихся объектов.
        /// </summary>
        /// <param name="ls">ID типа.</param>
        /// <param name="ok">Признак ошибки.</param>
        [TestCase(616, true)]
        [TestCase(102, true)]
        public void TestGenerateReportByType(long ls, bool ok)
        {
            CydaLixReport rep = null;
            // Both current cases pass true, so only the report-building branch runs; with false,
            // the call must throw and nothing is filled.
            if (ok)
            {
                rep = RCutObjectService.GetObjectReport(ls);
            }
            else
            {
                Assert.That(() => RCutObjectService.GetObjectReport(ls), Throws.Exception);
                return;
            }

            var col = new CYDALIXCollection(rep);
            // Filling a collection from the report makes it produce its rows; the test passes if
            // nothing throws.
            col.Fill();
        }

        /// <summary>
        /// Генерация отчета о пересекающихся объектов.
        /// </summary>
        /// <param name="ls">Строка с перечислением ID типов.</param>
        /// <param name="ok">Признак ошибки.</param>
        [TestCase("616", true)]
        [TestCase("616,102,103", true)]
        [TestCase("616102103", false)]
        public void TestGenerateConflictRReportByTypeString(string ls, bool ok)
        {
            var listTp = new List<long>();
            // Splitting on commas turns "616,102,103" into three ids. "616102103" has no comma, so
            // it becomes the single id 616102103, which Convert.ToInt64 accepts; that case
            // therefore expects the service call, not the parsing, to throw.
            string[] str2Ar = ls.Split(',');
            foreach (string s in str2Ar)
            {
               listTp.Add(Convert.ToInt64(s));
            }
            CydaLixReport rep = null;
            if (ok)
            {
                rep = RCutObjectService.GetObjectConflictReport(listTp);
            }
            else
            {
                Assert.That(() => RCutObjectService.GetObjectConflictReport(listTp), Throws.Exception);
                return;
            }

            var col = new CYDALIXCollection(rep);
            col.Fill();
        }

        /// <summary>
        /// Тест проверки пересекающихся объектов.
        /// </summary>
        [Test]
        public void TestExexReportByGuid()
        {
            // Each tuple carries an object id, type id, name and guid in that order; per the
            // comments, the first entry is meant to collide by name and the second by ID and guid.
            var cutObjTables = new List<Tuple<object, long, string, string>>
                {
                    new Tuple<object, long, string, string>("test", 616, "test", "guid"),
                    //пересечение по имени
                    new Tuple<object, long, string, string>(1027777, 102, "План счетов", "8fa0acce-ccfe-4eb0-8190-a488f905c9d5")
                    //пересечение по ID и по Guid
                };

            var confictList = RCutObjectService.GetObjectConflicts(cutObjTables);
            bool conflictbyName = false;

            // Exactly one conflict is expected, and one of the conflicts must carry the Name type;
            // a Guid conflict is accepted but not required.
            Assert.That(confictList.Count == 1);
            foreach (var conflict in confictList)
            {
                if (conflict.ConflictType == RConflictType.Name)
                {
                    conflictbyName = true;
                }
                if (conflict.ConflictType == RConflictType.Guid)
                {
                    //Pass
                }
            }

            Assert.That(conflictbyName);
        }

        [TestCase(true, false)]
        [TestCase(true, true)]
        [TestCase(false, false)]
        public void TestFindReportConflicts(bool createGuid, bool changeGuid)
        {
            var report = TestHelper.GenerateReport();
            try
            {
                TestHelper.SaveObject(report);
                // Rebuilding the report from XML through the CydaLixReport(true) constructor gives it
                // a guid. Without this, the stored object has none, and no guid conflict is
                // expected.
                if (createGuid)
                {
                    var xmlString = report.GetXmlString();
                    report = new CydaLixReport(true);
                    report.GetFromXml(xmlString);
                }
                if (changeGuid)
                {
                    // A random guid is stored for the report's short name and type in its own
                    // committed transaction, so it no longer matches the report's own guid.
                    using (var provider = REnvironment.Current.SaveProviderPool.GetProvider())
                    {
                        provider.BeginTransaction(null);
                        RCutObjectService.SaveGuidStatic(Guid.NewGuid().ToString(), report.ShortName, report.TypeID, provider);
                        provider.Commit();
                    }
                }

                var conflictList = report.GetConflicts();
                Assert.That(conflictList.Count == 1);
                var connflict = conflictList[0];
                // Name and ID conflicts are expected in every case, because the report is compared
                // with its own saved copy.
                Assert.That(BitUtility.BitGet(connflict.ConflictType, RConflictType.Name));
                Assert.That(BitUtility.BitGet(connflict.ConflictType, RConflictType.ID));

                // The Guid bit is checked only when the stored guid was left alone, and then it
                // must be set exactly when the report was rebuilt with a guid.
                if (!changeGuid)
                {
                    Assert.AreEqual(createGuid, BitUtility.BitGet(connflict.ConflictType, RConflictType.Guid));
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                TestHelper.DeleteRObject(report);
            }
        }

        [TestCase(true, true, true, 1)]
        [TestCase(true, false, false, 1)]
        [TestCase(true, true, false, 1)]
        [TestCase(false, false, false, 0)]
        public void ConflictTest(bool sameName, bool sameId, bool sameGuid, int expConflictsCount)
        {
            // The report comes from the embedded resource test.ReportXML; everything saved below
            // happens in one transaction that the finally block rolls back, so nothing persists
            // and no delete is needed.
            CydaLixReport report = CydaLixReport.LoadReportFromRSF(LoadResources.GetStringFromResource(Assembly.GetExecutingAssembly(), "test.ReportXML"));
            IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();
            try
            {
                provider.BeginTransaction(TestHelper.GetSS());
                report.New = true;
                report.Save(provider);
                RCutObjectService.SaveGuidStatic(report, provider);

                string xmlString = LoadResources.GetStringFromResource(Assembly.GetExecutingAssembly(), "test.ReportXML");
                var doc = new XmlDocument();
                doc.LoadXml(xmlString);
                // The edits target the first child of the root element; setting ShortName, Name or
                // the Guid text to "1" breaks that one match.
                XmlNode node = doc.DocumentElement.FirstChild;
                // These edits are loaded back into the report object before GetConflicts runs.
                if (!sameId) XMLHelper.SetAttr(node, "ShortName", "1");
                if (!sameName) XMLHelper.SetAttr(node, "Name", "1");
                if (!sameGuid) XMLHelper.SetText(node, "Guid", "1");
                // Reloading the edited XML into the saved report makes GetConflicts compare the
                // changed values with the stored ones.
                report.GetFromXml(doc.OuterXml);

                var conflictList = report.GetConflicts();
                Assert.AreEqual(expConflictsCount, conflictList.Count);
                // Case (true, false, false, 1) keeps only the name, so it expects one conflict
                // with the Name bit set and the ID and Guid bits clear; with nothing kept, no
                // conflict is expected at all.
                if (expConflictsCount > 0)
                {
                    Assert.AreEqual(sameId, BitUtility.BitGet(conflictList[0].ConflictType, RConflictType.ID));
                    Assert.AreEqual(sameName, BitUtility.BitGet(conflictList[0].ConflictType, RConflictType.Name));
                    Assert.AreEqual(sameGuid, BitUtility.BitGet(conflictList[0].ConflictType, RConflictType.Guid));
                }
            }
            finally
            {
                provider.Rollback();
            }
        }

        [Test]
        public void TestNextName()
        {
            bool isChanged;
            // The test only requires a name different from "test"; isChanged is not checked.
            string nextName = RCutObjectService.GetNextNameSt("test", 616, out isChanged);
            Assert.AreNotEqual(nextName, "test");
        }

        [Test]
        [TestCaseSource("AllTypes")]
        public void TestGenerateReportByType(long ls)
        {
            var ltp = new List<long> {ls};
            CydaLixReport rep = null;
            rep = RCutObjectService.GetObjectConflictReport(ltp);
            var col = new CYDALIXCollection(rep);
            col.Fill();
        }

        /// <summary>
        /// Тест создания объектов с помощью фабрики
        /// </summary>
        [Test]
        [TestCaseSource("AllTypes")]
        public void TestGenerateNetObject(long typeId)
        {
            // Passes if the factory creates an object for the type id without throwing.
            RBusinessObjectFactory.Current.CreateObject(typeId);
        }

        [Test]
        [TestCaseSource("AllObjects")]
        public void XmlCreateTest(IBDObjectReference oref)
        {
            // Cases built from the database are already IBaseObject instances; cases read from the
            // list file are CutObject references, so those are loaded through the factory first.
            IBaseObject obj = oref as IBaseObject;
            if (obj == null)
            {
                obj = RBusinessObjectFactory.Current.GetObject(oref.ID, oref.TypeID);
            }
            
            XmlDocument xml = obj.GetXml();
        }

        public void XmlAddInfoTest()
        {
            // Takes the first case from AllObjects, so an empty list makes the index access throw.
            TestCaseData data = AllObjects()[0];
            CutObject cutObject = data.Arguments[0] as CutObject;
            RObject obj = RBusinessObjectFactory.Current.GetObject(cutObject.ID, cutObject.TypeID) as RObject;
            XmlDocument xml = obj.GetXml();
        }

        public static List<TestCaseData> AllObjects()
        {
            var list = new List<TestCaseData>();
            if (File.Exists(_goodTypesNameListFileName))
            {
                var goodTypes = File.ReadAllLines(_goodTypesNameListFileName);
                foreach (var item in goodTypes)
                {
                    // Field 0 is the test name, field 1 the object ID and field 2 the type ID; a
                    // line with fewer than three fields throws IndexOutOfRangeException.
                    var ls = item.Split(';');
                    long uhttId;
                    if (long.TryParse(ls[2], out uhttId))
                    {
                        long uhtId;
                        // A non-numeric ID leaves uhtId at 0; for example, the line "Foo(5);42;5"
                        // becomes CutObject(42, 5) named Foo(5).
                        long.TryParse(ls[1], out uhtId);
                        list.Add(new TestCaseData(new CutObject(uhtId, uhttId)){TestName = ls[0]});
                    }
                }
            }
            else
            {
                foreach (var tc in AllTypes())
                {
                    try
                    {
                        // Only types that return exactly one object are used; types whose lookup
                        // or load throws are silently skipped and never written to the file.
                        var objs = RCutObjectService.GetAllObjects((long) tc.Arguments[0], 1);
                        if (objs.Count == 1)
                        {
                            IObject obj = RBusinessObjectFactory.Current.GetObject(objs[0].ID, objs[0].TypeID);
                            list.Add(new TestCaseData(obj) {TestName = tc.TestName});
                            // Each type that produced an object is appended to the list file, so
                            // later runs take the file branch above.
                            File.AppendAllText(_goodTypesNameListFileName, tc.TestName + ";" + objs[0].ID + ";" + objs[0].TypeID + Environment.NewLine);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return list;
        }


        public static List<TestCaseData> AllTypes()
        {
            var itms = new List<TestCaseData>();
            foreach (IMetadataType item in RTypePull.BusinessTypeRoot.AllRealChildrenTypes)
            {
                RStandardCollectionTypes rct;
                // Only types whose ID parses as RStandardCollectionTypes become cases, each named
                // Name(ID).
                if (Enum.TryParse(item.ID.ToString(), out rct))
                    itms.Add(new TestCaseData((long)item.ID) { TestName = item.Name + "(" + item.ID + ")" });
            }
            return itms;
        }
    }
}
