using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using QUARATOR.Business.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Common.Tests.Helpers;

namespace QUARATOR.Object.Tests.ObjectTestsForTransfer
{
    /// <summary>
    /// Test helper for the transfer of objects between databases: lists the ids of the stored
    /// objects of a type, round-trips an object through its XML, merges a copy into the stored
    /// object and points an object's used references at other objects.
    /// </summary>
    public static class ObjectTestsBase
    {
        /// <summary>
        /// One test case a stored object of the type: its id. A count of 0 takes them all.
        /// </summary>
        public static List<TestCaseData> GetAllObjectsIdByType(long typeId, int maxCount = 0, string sqlWhere = null)
        {
            return ObjectHelper.MetaDataObjectService.GetAllObjects(typeId, maxCount, sqlWhere)
                .Select(reference => new TestCaseData(reference.ID))
                .ToList();
        }

        private static RBaseObject Load(long typeId, decimal id)
        {
            return (RBaseObject)RBusinessObjectFactory.Current.CreateObject(id, typeId);
        }

        private static RBaseObject FromXml(long typeId, string xml)
        {
            RBaseObject copy = (RBaseObject)RBusinessObjectFactory.Current.CreateObject(typeId);
            copy.LoadFromXML(xml);
            return copy;
        }

        /// <summary>
        /// The object written to XML and read back into a new object equals the stored one.
        /// </summary>
        public static void XmlTest(long typeId, decimal id, bool full)
        {
            RBaseObject stored = Load(typeId, id);
            RBaseObject copy = FromXml(typeId, stored.GetXmlString());
            ICompareResult result = stored.Compare(copy, full);
            Assert.IsTrue(result.AreEqual, "Объекты различаются " + result.Differense);
        }

        public static void XmlTest(IBDObjectReference reference, bool full)
        {
            XmlTest(reference.TypeID, reference.ID, full);
        }

        /// <summary>
        /// A copy read from the object's XML, merged into the stored object, leaves it equal to the copy.
        /// </summary>
        public static void MergeTest(long typeId, decimal id)
        {
            RBaseObject stored = Load(typeId, id);
            RBaseObject copy = FromXml(typeId, stored.GetXmlString());
            RBaseObject target = Load(typeId, id);
            target.Merge(copy, MergeMode.Replace);
            ICompareResult result = target.Compare(copy);
            Assert.IsTrue(result.AreEqual, "Объекты различаются после слияния " + result.Differense);
        }

        public static void MergeTest(IBDObjectReference reference)
        {
            MergeTest(reference.TypeID, reference.ID);
        }

        public static void FullTest(long typeId, decimal id, bool full, bool merge)
        {
            XmlTest(typeId, id, full);
            if (merge)
            {
                MergeTest(typeId, id);
            }
        }

        /// <summary>
        /// Every used object of the same type as <paramref name="usedObject"/> is replaced by it;
        /// afterwards the object refers to it and to none of the replaced ones.
        /// </summary>
        public static void RecoveryUsedObjectsTest(IBDObjectReference reference, IBDObjectReference usedObject)
        {
            RObject obj = (RObject)Load(reference.TypeID, reference.ID);
            List<RecoveryObjectStruct> recoveries = obj.GetReferencesOnUsedObjects()
                .Where(used => used.TypeID == usedObject.TypeID && used.ID != usedObject.ID)
                .Select(used => new RecoveryObjectStruct { PrevObjectRef = used, NewObjectRef = usedObject })
                .ToList();
            if (recoveries.Count == 0)
            {
                Assert.Ignore("Объект не ссылается на объекты типа " + usedObject.TypeID);
            }
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                provider.BeginTransaction(TestHelper.GetSS());
                try
                {
                    obj.RecoveryUsedObjects(recoveries, provider);
                    IList<IBDObjectReference> after = obj.GetReferencesOnUsedObjects();
                    Assert.IsTrue(after.Any(used => used.TypeID == usedObject.TypeID && used.ID == usedObject.ID));
                    Assert.IsFalse(after.Any(used => recoveries.Any(r => r.PrevObjectRef.TypeID == used.TypeID && r.PrevObjectRef.ID == used.ID)));
                }
                finally
                {
                    provider.Rollback();
                }
            }
        }

        /// <summary>
        /// A new object of the type is created by the factory and written to XML.
        /// </summary>
        public static void TestGenerateReportByType(long typeId)
        {
            RBaseObject obj = (RBaseObject)RBusinessObjectFactory.Current.CreateObject(typeId);
            Assert.IsNotNull(obj);
            Assert.IsFalse(string.IsNullOrEmpty(obj.GetXmlString()));
        }
    }
}
