/*
 * Tests for the overloader, which collects the objects reachable from those added to it.
 * GetTestOverloader builds a three-report cycle that backs the tree, disable and XML round-trip
 * checks. LoadSaveDeleteTest stores an overloader holding one phase, reloads it, deletes it and
 * checks that no rows remain in o20, o21 or o22. Reports are looked up by short name and created
 * only when missing, so repeated runs reuse them.
 */
using System;
using NUnit.Framework;
using QUARATOR.Common;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common.Tests.Helpers;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.TypeManager;
using QUARATOR.Business.Core;
using QUARATOR.BusinessFactory;
using System.Xml;
using QUARATOR.TypeManager.Overloader;

namespace QUARATOR.Core.Tests.ObjectTests
{
	[TestFixture]
    public class OverloaderTests
    {
        /// <summary>
        /// Opens the connection once, before any test in the fixture runs; the tests below save to
        /// it and read from it.
        /// </summary>
        [OneTimeSetUp]
        static public void Initialize()
        {
            TestHelper.InitSimpleRwsConnection();
        }

        [Test]
        public void LoadSaveDeleteTest()
        {
            var overloader = new ROverloader();
            overloader.New = true;
            overloader.Name = Guid.NewGuid().ToString();

            // Stays -1 if saving fails, so the cleanup queries then look for id -1.
            decimal olid = -1;
            try
            {
                var r1 = new RTypicalPhase(1, ObjectUsingMode.TypeDefinition);
                overloader.AddObject(r1);

                Assert.That(1 == overloader.RootTreeNode.ChildCollection.Count);

                TestHelper.SaveObject(overloader);
                olid = overloader.ID;

                // Built only from the saved ID with New set to false, so the item and tree
                // assertions check what was read back from storage.
                ROverloader loadedOverloader = new ROverloader { ID = overloader.ID, New = false };

                Assert.That(loadedOverloader.ItemCollection[0].ItemObject is RTypicalPhase);
                Assert.That(overloader.ResolveConflictMethods == loadedOverloader.ItemCollection[0].ResolveConflictMethods);
                Assert.AreEqual(1, loadedOverloader.RootTreeNode.ChildCollection.Count);
            }
            catch (Exception)
            {
                
                throw;
            }
            finally
            {
                // Cleared before deletion because the object has been saved. The count queries
                // that follow check that deleting removed the main row and the rows in o21 and
                // o22.
                overloader.New = false;
                TestHelper.DeleteRObject(overloader);
                var count = TestHelper.testSqlCount(olid, @"Select 1 from o20 where O20OLID=:ID");
                Assert.That(0 == count, "осталась основная запись O20OLID=" + olid);
                count = TestHelper.testSqlCount(olid, @"Select 1 from o21 where O21OLID=:ID");
                Assert.That(0 == count, "осталась запись в o21");
                count = TestHelper.testSqlCount(olid, @"Select 1 from o22 where O22OLID=:ID");
                Assert.That(0 == count, "осталась запись в o22");
            }
        }

        [Test]
        public void CreateTreeTest()
        {
            var overloader = GetTestOverloader();
            // Only r1 is added, yet three items appear: r2 and r3 join through the transitions,
            // and the edge from r3 back to r1 does not add r1 twice. The tree has a single root
            // child.
            Assert.That(3 == overloader.ItemCollection.Count);
            Assert.That(1 == overloader.RootTreeNode.ChildCollection.Count);
        }

        [TestCase(false, Description = "корневой объект один r1")]
        [TestCase(true, Description = "еще одни контевой объект r3")]
        public void DisableTest(bool set3Root)
        {
            ROverloaderItem r1 = null;
            ROverloaderItem r2 = null;
            ROverloaderItem r3 = null;
            var overloader = GetTestOverloader();
            overloader.New = true;
            foreach (ROverloaderItem roi in overloader.ItemCollection)
            {
                if (roi.ItemObjectShortName == "r000")
                {
                    r1 = roi;
                }
                else if (roi.ItemObjectShortName == "r001")
                {
                    r2 = roi;
                }
                else if (roi.ItemObjectShortName == "r002")
                {
                    r3 = roi;
                }
            }
            Assert.That(r1 != null);
            Assert.That(r2 != null);
            Assert.That(r3 != null);
            Assert.That(r1.IsRoot && r1.INeed);
            Assert.That(!r2.IsRoot && r2.INeed);
            Assert.That(!r3.IsRoot && r3.INeed);

            // r3 is reachable only through r2, so disabling r2 leaves r3 not needed, while marking
            // r3 as a root keeps it needed. r1 stays needed in both cases because it is the root.
            if (set3Root)
            {
                r3.IsRoot = true;
            }
            r2.Disabled = true;
            Assert.That(r1.INeed);
            Assert.That(!r2.INeed);
            if (set3Root)
            {
                Assert.That(r3.INeed);
            }
            else
            {
                Assert.That(!r3.INeed);
            }
        }


        public void SaveXmlTest()
        {
            ROverloader overloader = GetTestOverloader();
            overloader.Autor = "z";
            overloader.Name = "x";
            overloader.Description = "d";
            overloader.Date = DateTime.Now;
            // Numbers the items 1, 2, 3 so each has a distinct ID before serialization.
            int i = 0;
            foreach (ROverloaderItem item in overloader.ItemCollection)
            {
                ++i;
                item.ID = i;
            }
            var str = ObjectHelper.GetXmlString(overloader);

            var doc = new XmlDocument();
            doc.LoadXml(str);

            // Type 1155 yields an empty overloader. Mode is set to Full before loading, and the
            // re-serialized string must match the original exactly.
            var loadedOverloader = RBusinessObjectFactory.Current.CreateObject(1155L) as ROverloader;
            loadedOverloader.Mode = OverloaderMode.Full;
            loadedOverloader.LoadFromXML(doc.DocumentElement);

            var loadedstr = ObjectHelper.GetXmlString(loadedOverloader);

            Assert.AreEqual(str, loadedstr);

        }

        [Test]
        public void SaveXmlTest2()
        {
            ROverloader overloader = GetTestOverloader();
            overloader.New = true;
            overloader.Autor = "z";
            overloader.Name = "x";
            overloader.Description = "d";
            overloader.Date = DateTime.Now;
            int i = 0;
            foreach (ROverloaderItem item in overloader.ItemCollection)
            {
                ++i;
                item.ID = i;
            }
            
            string str = overloader.GetResultXML();

            var doc = new XmlDocument();
            doc.LoadXml(str);

            var loadedOverloader = RBusinessObjectFactory.Current.CreateObject(1155L) as ROverloader;
            loadedOverloader.Mode = OverloaderMode.Full;
            loadedOverloader.LoadFromXML(doc.DocumentElement);

            var loadedstr = loadedOverloader.GetResultXML();

            // Passes as long as the regenerated result XML contains no occurrence of the text
            // Error.
            StringAssert.DoesNotContain("Error", loadedstr, "Error");
        }

        internal static ROverloader GetTestOverloader()
        {
            var overloader = new ROverloader();
            overloader.New = true;
            var r1 = GetSqlReport("r000");
            var r2 = GetSqlReport("r001");
            var r3 = GetSqlReport("r002");
            // Each transition is added only when the report has none, so reports reused from
            // earlier runs keep their stored links. Fresh reports form the cycle r000 to r001 to
            // r002 and back to r000.
            if (0 == r1.Transitions.Count)
            {
                var rt1 = new RReport2ReportTransition(r1);
                r1.Transitions.Add(rt1);
                rt1.SetTargetReport(r2);
            }
            if (0 == r2.Transitions.Count)
            {
                var rt2 = new RReport2ReportTransition(r2);
                r2.Transitions.Add(rt2);
                rt2.SetTargetReport(r3);
            }
            if (0 == r3.Transitions.Count)
            {
                var rt3 = new RReport2ReportTransition(r3);
                r3.Transitions.Add(rt3);
                rt3.SetTargetReport(r1);
            }
            overloader.AddObject(r1);

            return overloader;
        }

        private static CydaLixReport GetSqlReport(string shortname)
        {
            CydaLixReport r = null;
            // A missing report is generated, named with the suffix !__1 and saved; an existing one
            // is loaded by its short name.
            if (!QUARATOR.TypeManager.Report.RReportsList.ExistShortName(shortname, -1))
            {
                r = TestHelper.GenerateReport();
                r.Name = shortname + "!__1";
                r.ShortName = shortname;
                TestHelper.SaveObject(r);
            }
            else
            {
                r = CydaLixReport.GetReport(shortname);
            }
            return r;
        }

    }
}
