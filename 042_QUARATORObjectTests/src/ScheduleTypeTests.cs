/*
 * Object tests grouped by type: schedule types (154), actions (907) and condition trees (700).
 * Actions and condition trees use the shared XML round-trip and merge checks from ObjectTestsBase.
 * Schedule types are checked by creating an object, generating a report for the type, and loading
 * an object from another object's XML and saving it.
 */
using System;
using System.Collections.Generic;
using NUnit.Framework;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Core;
using QUARATOR.Business;
using QUARATOR.Common.Tests.Helpers;
using QUARATOR.BusinessFactory;
using QUARATOR.Object.Tests.ObjectTestsForTransfer;

namespace QUARATOR.Object.Tests
{
    [TestFixture]
    public class ScheduleTypeTests
    {
        static long _objType = 154L;

        [Test]
        public void TestGenerateNetObject()
        {
            // Passes as long as the factory can create an empty object of the type without
            // throwing.
            RBusinessObjectFactory.Current.CreateObject(_objType);
        }

        [Test]
        public void TestGenerateReportByType()
        {
            ObjectTestsBase.TestGenerateReportByType(_objType);
        }

        [Test]
        [TestCaseSource(nameof(GetAllScheduleType))]
        public void XmlActionsTest(decimal id)
        {
            // Exports each stored schedule type with GetXml, loads its first child into a fresh
            // object and saves that under a provider whose transaction starts with
            // TestHelper.GetSS(). The test only checks that no exception is thrown.
            var typicalAction = RBusinessObjectFactory.Current.GetObject(id, _objType) as IOverloadedObject;
            var xmlDoc = typicalAction.GetXml();
            var loadedAction = RBusinessObjectFactory.Current.CreateObject(_objType) as IOverloadedObject;
            loadedAction.LoadFromXML(xmlDoc.FirstChild);
            var prov = REnvironment.Current.SaveProviderPool.GetProvider();
            prov.BeginTransaction(TestHelper.GetSS());
            loadedAction.Save(prov);
        }

        public static List<TestCaseData> GetAllScheduleType()
        {
            return ObjectTestsBase.GetAllObjectsIdByType(_objType);
        }
    }

    [TestFixture]
    public class ActionTests
    {
        static long _objType = 907L;

        [Test]
        [TestCaseSource(nameof(GetAllActions))]
        public void XmlActionsTest(decimal id)
        {
            ObjectTestsBase.XmlTest(_objType, id, false);
        }

        [Test]
        [TestCaseSource(nameof(GetAllActions))]
        public void MergeActionsTest(decimal id)
        {
            ObjectTestsBase.MergeTest(_objType, id);
        }
        public static List<TestCaseData> GetAllActions()
        {
            return ObjectTestsBase.GetAllObjectsIdByType(_objType);
        }


    }

    [TestFixture]
    public class ContitionTreeTests
    {
        static long _objType = 700L;

        /// <summary>
        /// Condition trees run for fixed ids only: 100566 for the XML check, and 130 and 140 for
        /// the merge.
        /// </summary>
        [TestCase(100566)]
        public void XmlContitionTreesTest(decimal id)
        {
            ObjectTestsBase.XmlTest(_objType, id, false);
        }

        [TestCase(130)]
        [TestCase(140)]
        public void MergeContitionTreesTest(decimal id)
        {
            ObjectTestsBase.MergeTest(_objType, id);
        }

        public static List<TestCaseData> GetAllContitionTrees()
        {
            return ObjectTestsBase.GetAllObjectsIdByType(_objType, 100);
        }

    }
}
