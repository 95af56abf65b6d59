/*
 * Tests for type 610 restrictions: a save-and-reload check inside a transaction, plus XML
 * round-trip and merge checks handed to ObjectTestsBase for every stored id.
 */
using System;
using System.Collections.Generic;
using NUnit.Framework;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.Common.Tests.Helpers;
using QUARATOR.BusinessFactory;
using QUARATOR.Object.Tests.ObjectTestsForTransfer;

namespace QUARATOR.Object.Tests
{
    [TestFixture]
    public class RestructionTests
    {
        static long _objType = 610L;

        public void RestructionSaveTest()
        {
            TestHelper.InitSimpleRwsConnection();

            // Created through the factory and flagged New; NeedUserValidate is switched off before
            // the save.
            var restr = RBusinessObjectFactory.Current.CreateObject(_objType) as RTypicalRestrict;
            restr.New = true;

            // The save goes through this provider's transaction, and Rollback at the end undoes it
            // after the read-back assertions.
            IRSaveProvider prov = REnvironment.Current.SaveProviderPool.GetProvider();
            prov.BeginTransaction(null);
            restr.NeedUserValidate = false;

            restr.Name = Guid.NewGuid().ToString();
            var members = restr.Members;
            // One new member is attached so that the reload check covers members: the object from
            // GetObject must match the saved one in name and in member count.
            var member1 = new RTypicalRestrictMember(restr, true);
            member1.New = true;
           
            members.Add(member1);

            restr.Save(prov);

            var restr2 = RBusinessObjectFactory.Current.GetObject(restr.ID,_objType) as RTypicalRestrict;
            Assert.That(restr2.Name == restr.Name);
            Assert.That(restr2.Members.Count == restr.Members.Count);

            prov.Rollback();
        }

        [Test]
        [TestCaseSource(nameof(GetAllRestructions))]
        public void RestructionXmlTest(decimal id)
        {
            ObjectTestsBase.XmlTest(_objType, id, true);
        }

        [Test]
        [TestCaseSource(nameof(GetAllRestructions))]
        public void RestructionMergeTest(decimal id)
        {
            ObjectTestsBase.MergeTest(_objType, id);
        }

        private static List<TestCaseData> GetAllRestructions()
        {
            return ObjectTestsBase.GetAllObjectsIdByType(_objType);
        }
    }
}
