/*
 * NUnit tests that save typical operations, typical phases and reports through TestHelper, and
 * then check XML round trips, merging and used-object references. Each test builds its objects
 * with TestHelper generators and marks them New before saving. Where it rebuilds an object, it
 * serialises it with GetXmlString, loads the result into a fresh instance with LoadFromXML, and
 * asserts equality through Compare. Every test except Phase1006XmlTest deletes what it created in
 * a finally block. All of them depend on the connection opened once in Initialize.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using NUnit.Framework;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Common.Tests.Helpers;
using QUARATOR.Core;
using QUARATOR.Core.Tests;
using QUARATOR.TypeManager.Overloader;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager.Report;
using System.Linq;
using QUARATOR.TypeManager;


namespace QUARATOR.Object.Tests.ObjectTests.LoadObjectTest
{
    [TestFixture]
    public class OverloaderInterfaseTest
    {
        /// <summary>
        /// Runs once before any test in the fixture, and every test here needs the connection it
        /// opens.
        /// </summary>
        [OneTimeSetUp]
        public static void Initialize()
        {
            TestHelper.InitSimpleRwsConnection();
        }

        [Test]
        public void ReportMergeTest()
        {
            // Two separately generated reports are merged with MergeMode.NewInstance; the test
            // passes as long as Merge does not throw.
            CydaLixReport rep1 = TestHelper.GenerateReport();
            CydaLixReport rep2 = TestHelper.GenerateReport();
            try
            {
                rep1.Merge(rep2, MergeMode.NewInstance);
            }
            finally
            {
                // Both reports are deleted even when Merge throws, so a failure leaves nothing
                // behind in the database.
                TestHelper.DeleteRObject(rep1);
                TestHelper.DeleteRObject(rep2);
            }
            
        }

        [Test]
        [Apartment(ApartmentState.STA)]
        public void OperationLoadFormXmlTest()
        {
            RTypicalOperation test = TestHelper.GenerateOperation();
            test.New = true;
            // The phase is the first entry of the operation's phase list; the as cast yields null
            // if that entry is not an RTypicalPhase.
            RTypicalPhase phase = test.TypicalPhasesInOperation[0].TypicalPhase as RTypicalPhase;
            phase.New = true;
            try
            {
                // Saving first means the XML is produced from a stored operation, with its phase,
                // rather than from an unsaved one.
                TestHelper.SaveObject(test);
                string xmlString = test.GetXmlString();
                RTypicalOperation loadTest = new RTypicalOperation();
                loadTest.LoadFromXML(xmlString);
                // If Compare returns anything other than an RCompareResalt, compRez is null and
                // the next line fails with a NullReferenceException rather than an assertion.
                RCompareResalt compRez = loadTest.Compare(test) as RCompareResalt;
                Assert.That(compRez.AreEqual);
            }
            finally
            {
                TestHelper.DeleteRObject(test);
                // The phase is deleted on its own because it was marked New and saved as a
                // separate object.
                TestHelper.DeleteRObject(phase);
            }
        }

        /// <summary>
        /// With reload true, the saved operation also goes through an XML round trip and a
        /// ForUpdate merge before its references are checked; with false it is checked as saved.
        /// </summary>
        [TestCase(true)]
        [TestCase(false)]
        public void OperationSetReferencesTest(bool reload)
        {
            RTypicalOperation test = TestHelper.GenerateOperation();
            test.New = true;
            RTypicalPhase phase = test.TypicalPhasesInOperation[0].TypicalPhase as RTypicalPhase;
            phase.New = true;
            RTypicalPhase phase1 = TestHelper.GeneratePhase();
            phase1.New = true;
            try
            {
                // Both phases are saved before the operation, and each save must clear NeedToSave
                // before the operation is stored.
                TestHelper.SaveObject(phase);
                Assert.That(!phase.NeedToSave);
                TestHelper.SaveObject(phase1);
                Assert.That(!phase1.NeedToSave);
                TestHelper.SaveObject(test);
                //Проверяем есть ли phase в IBDObjectReference

                if (reload)
                {
                    //Если перевод в InstanceAsString устанавливаются объекты - значит всё работет
                    //проверяем что перевод работает
                    string xmlString = test.GetXmlString();
                    RTypicalOperation loadTest = new RTypicalOperation();
                    loadTest.LoadFromXML(xmlString);
                    // The reloaded copy is merged back into the original, which is saved again, so
                    // the reference check below runs against merged data.
                    test.Merge(loadTest, MergeMode.ForUpdate);
                    TestHelper.SaveObject(test);
                }

                List<IBDObjectReference> list = test.GetReferencesOnUsedObjects().ToList();
                bool find = false;
                // Declaring the loop variable as CutObject casts each reference, so an element of
                // another IBDObjectReference type would throw InvalidCastException.
                foreach (CutObject item in list)
                {
                    if (item.ID == phase.ID)
                    {
                        find = true;
                    }
                }
                Assert.That(find);

                // One recovery entry tells RecoveryUsedObjects to replace references to phase with
                // references to phase1.
                RecoveryObjectStruct ros = new RecoveryObjectStruct { PrevObjectRef = phase, NewObjectRef = phase1 };
                List<RecoveryObjectStruct> l = new List<RecoveryObjectStruct> { ros };
                test.RecoveryUsedObjects(l, REnvironment.Current.SaveProviderPool.GetProvider());
                //Проверяем что выполнился рекавер
                Assert.That(test.NeedToSave);
                TestHelper.SaveObject(test);

                //Проверяем что после сейва всё сохранено
                Assert.That(!test.NeedToSave);

                phase1.New = true;
                // With New set and ID 0, phase1 looks unsaved, and the assertion below expects the
                // operation to report NeedToSave again.
                phase1.ID = 0;
                //меняем id обьекта - теперь должен вернуть нужность сейва
                Assert.That(test.NeedToSave);

                //Проверяем есть ли phase1 в IBDObjectReference
                //и что будит Secial Save - так как нет id
                list = test.GetReferencesOnUsedObjects().ToList();
                // The search now looks for ID 0, the value just given to phase1.
                find = false;
                foreach (IBDObjectReference item in list)
                {
                    if (item.ID == phase1.ID)
                    {
                        find = true;
                    }
                }
                Assert.That(find);
            }
            finally
            {
                // The operation is deleted before the two phases it refers to.
                TestHelper.DeleteRObject(test);
                TestHelper.DeleteRObject(phase1);
                TestHelper.DeleteRObject(phase);
            }
        }

        [Test]
        [Apartment(ApartmentState.STA)]
        public void PhaseLoadFormXmlTest()
        {
            RTypicalPhase test = TestHelper.GeneratePhase();
            test.New = true;
            // Both the saved phase and the loaded copy are taken out of edit mode before they are
            // compared.
            test.IsEditMode = false;
            try
            {
                TestHelper.SaveObject(test);
                string xmlString = test.GetXmlString();
                RTypicalPhase loadTest = new RTypicalPhase();
                loadTest.LoadFromXML(xmlString);
                loadTest.IsEditMode = false;
                // Unlike the operation test, Compare is called here with a second argument of
                // true.
                RCompareResalt compRez = loadTest.Compare(test,true) as RCompareResalt;
                Assert.That(compRez.AreEqual);
            }
            finally
            {
                TestHelper.DeleteRObject(test);
            }
        }

        /// <summary>
        /// Чтение преобразованного из вида 1.2 xml типовой фазы.
        /// </summary>
        [Test]
        [Apartment(ApartmentState.STA)]
        public void Phase1006XmlTest()
        {
            // Phase 1006 is expected to exist already in the database and is opened read-only; it
            // is the reference copy for the converted XML and stays in the database for later runs.
            RTypicalPhase phase = new RTypicalPhase(1006, ObjectUsingMode.DBReadOnly);

            // The :ID bind parameter is filled with the identifier passed to GetObjectAsString,
            // and Content returns the xml column of the matching row.
            const string selectStr = "select xml   from vt12_xml where T12phtp=:ID";
            GetObjectAsString gObj = new GetObjectAsString(1006, selectStr);
            string phase1006 = gObj.Content;

            string errmess;
            // The stored XML is reformatted before loading; errmess receives any formatting error
            // but is not checked.
            phase1006 = XMLHelper.FormatXml(phase1006, out errmess);

            RTypicalPhase loadphase = new RTypicalPhase();
            loadphase.LoadFromXML(phase1006);
            loadphase.IsEditMode = false;
            // The phase loaded from the converted XML must compare equal to phase 1006 as read
            // from the database.
            RCompareResalt compRez = loadphase.Compare(phase) as RCompareResalt;
            Assert.That(compRez.AreEqual);
        }
    }
}
