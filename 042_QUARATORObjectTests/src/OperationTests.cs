/*
 * Tests for typical operations (type 102). XML round trips, merges and used-object recovery run
 * for each stored operation through ObjectTestsBase, and one more check requires an object rebuilt
 * from exported XML to compare equal to the stored one. GetAllOperations supplies the ids, and
 * GetAllPhases caches the type 103 phases that the recovery test picks from.
 */
using System;
using System.Collections.Generic;
using NUnit.Framework;

using QUARATOR.Core;
using QUARATOR.Core.DataAccess;
using QUARATOR.Core.OperationEngine;
using System.Activities;
using QUARATOR.Common;
using QUARATOR.Common.Tests.Helpers;
using QUARATOR.Interfaces;
using QUARATOR.TypeManager;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Core;
using QUARATOR.Agree.Activities;

using QUARATOR.BusinessFactory;
using System.Xml;
using QUARATOR.Business.TypeManager.Service;
using REnvironment = QUARATOR.Common.REnvironment;
using QUARATOR.Object.Tests.ObjectTestsForTransfer;

namespace QUARATOR.Object.Tests
{
    public class OperationTests
    {
        static long _objType = 102L;

        [Test]
        [Apartment(System.Threading.ApartmentState.STA)]
        [TestCaseSource(nameof(GetAllOperations))]
        public void OperationXmlTest(decimal id)
        {
            ObjectTestsBase.XmlTest(_objType, id, true);
        }
    
        [TestCase(1500)]
        public void LoadOldXmlTest(decimal id)
        {
            // Loads operation 1500 and puts its exported XML under a new root element, where the
            // loaded object also appends its own XML. A fresh object is then read from the root's
            // first child, and Compare must find no difference.
            RObject loadedAction = (RBusinessObjectFactory.Current.CreateObject(id, _objType) as RTypicalOperation);
            XmlDocument doc = new XmlDocument();
            var xml = TypicalOperationXml.OperationToXmlOb(id, false).Content;
            var node = doc.CreateElement("root");
            node.InnerXml = xml;
            loadedAction.AppendToXML(node);
            RObject action = RBusinessObjectFactory.Current.CreateObject(_objType) as RObject;
            action.LoadFromXML(node.FirstChild);
            REnvironment.Current.Protocol.PutDebugMessage(node.InnerXml);
            var compareResult = loadedAction.Compare(action);
            Assert.IsTrue(compareResult.AreEqual, "Объекты различаются " + compareResult.Differense);
        }

        [Test]
        [TestCaseSource(nameof(GetAllOperations))]
        public void OperationMergeTest(decimal id)
        {
            ObjectTestsBase.MergeTest(_objType, id);
        }

        [Test]
        [TestCaseSource(nameof(GetAllOperations))]
        public void OperationRecoveryUsedObjectsTest(decimal id)
        {
            var phase = new CutObject{TypeID = 103L};
            var op = RBusinessObjectFactory.Current.CreateObject(id, 102L) as RTypicalOperation;
            // The replacement is the first stored phase whose ID differs from the operation's
            // first phase. If the operation has no phases, or no other phase is found, phase.ID
            // keeps its default.
            if (op.TypicalPhasesInOperation.Count > 0)
            {
                foreach (var p in GetAllPhases())
                {
                    if (p.ID != op.TypicalPhasesInOperation[0].TypicalPhase.ID)
                    {
                        phase.ID = p.ID;
                        break;
                    }
                }
            }
            ObjectTestsBase.RecoveryUsedObjectsTest(op, phase);
        } 

        private static List<IBDObjectReference> _allPhases;

        public static List<TestCaseData> GetAllOperations()
        {
            // Only operations whose T11OPTP lies strictly between 1000 and 10000 are used, so 1000
            // and 10000 themselves are excluded.
            return ObjectTestsBase.GetAllObjectsIdByType(_objType, 0, "T11OPTP <10000 and T11OPTP >1000");
        }

        public static List<IBDObjectReference> GetAllPhases()
        {
            // Filled on the first call and reused by every later test case.
            if (_allPhases == null)
                _allPhases = RCutObjectService.GetAllObjects(103L);

            return _allPhases;
        }

    }
}
