using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using QUARATOR.Common;

namespace QUARATOR.AddInfo
{
    /// <summary>
    /// Строит дерево доп. информации объекта по кодификатору (B87) и значениям (B88).
    /// </summary>
    public static class AddInfoFactory
    {
        /// <summary>
        /// Builds the tree for the object and sets it as the object's AddInfo. The root is the
        /// codifier record with ItemID 0; each record hangs under the record named by its
        /// ParentItemID, once for every record number stored for it under the parent's record.
        /// </summary>
        public static void MadeTree(RObject bo)
        {
            AddInfoB87RecordList records = new AddInfoB87RecordList(bo.TypeID);
            records.Load();
            AddInfoB88RecordList values = new AddInfoB88RecordList(bo.TypeID, bo.ID);
            values.Load();

            RAddInfoBaseRecord rootRecord = records.FirstOrDefault(r => r.IsRoot) ?? new RAddInfoBaseRecord { ObjectTypeID = bo.TypeID };
            RAddInfo root = new RAddInfo(bo, rootRecord);
            AddChildren(bo, root, records, values, 0);
            bo.AddInfo = root;
        }

        private static void AddChildren(RObject bo, RAddInfo parent, AddInfoB87RecordList records, AddInfoB88RecordList values, decimal parentRecordNumber)
        {
            foreach (RAddInfoBaseRecord record in records.Where(r => !r.IsRoot && r.ParentItemID == parent.BaseRecord.ItemID))
            {
                List<List<AddInfoValueRecord>> groups = values.GetGroup(values.Find(bo.ID, record, parentRecordNumber));
                if (groups.Count == 0)
                {
                    groups.Add(new List<AddInfoValueRecord>());
                }
                foreach (List<AddInfoValueRecord> group in groups)
                {
                    RAddInfo item = new RAddInfo(bo, record);
                    item.ParentRecordNumber = parentRecordNumber;
                    if (group.Count > 0)
                    {
                        item.RecordNumber = group[0].RecordNumber;
                        item.Values = new ObservableCollection<object>(group.Select(v => (object)v.Value));
                    }
                    AddChildren(bo, item, records, values, item.RecordNumber);
                    parent.ChildItems.Add(item);
                }
            }
        }

        /// <summary>
        /// Returns an empty record when the object holds no value in that place.
        /// </summary>
        public static AddInfoValueRecord GetValueRecord(decimal objectID, decimal typeID, decimal categoryID, decimal recordNumber, decimal parentRecordNumber)
        {
            AddInfoB88RecordList values = new AddInfoB88RecordList(typeID, objectID, categoryID);
            values.Load();
            return values.FirstOrDefault(v => v.RecordNumber == recordNumber && v.ParentRecordNumber == parentRecordNumber)
                ?? new AddInfoValueRecord { ObjectID = objectID, ObjectTypeID = typeID, CategoryID = categoryID, RecordNumber = recordNumber, ParentRecordNumber = parentRecordNumber };
        }

        /// <summary>
        /// Re-reads the stored values of the field's place.
        /// </summary>
        public static void ResetValues(RAddInfo addInfo)
        {
            AddInfoB88RecordList values = new AddInfoB88RecordList(addInfo.ObjectTypeID, addInfo.ObjectID, addInfo.BaseRecord.CategoryID);
            values.Load();
            addInfo.Values = new ObservableCollection<object>(values
                .Where(v => v.RecordNumber == addInfo.RecordNumber && v.ParentRecordNumber == addInfo.ParentRecordNumber)
                .Select(v => (object)v.Value));
        }

        public static ObservableCollection<object> GetPossibleValues(RAddInfo addInfo)
        {
            PossibleValues possibleValues = new PossibleValues(addInfo);
            possibleValues.Load();
            return new ObservableCollection<object>(possibleValues.Cast<object>());
        }

        /// <summary>
        /// The values the object holds, in every category.
        /// </summary>
        public static AddInfoB88RecordList GetValuesList(RObject bo)
        {
            AddInfoB88RecordList values = new AddInfoB88RecordList(bo.TypeID, bo.ID);
            values.Load();
            return values;
        }

        /// <summary>
        /// Группы, в которые входят категории кодификатора типа
        /// </summary>
        public static AddInfoCategoryGroup GetGroups(decimal typeID)
        {
            AddInfoB87RecordList records = new AddInfoB87RecordList(typeID);
            records.Load();
            AddInfoCategoryGroup result = new AddInfoCategoryGroup();
            foreach (decimal groupID in records.Where(r => r.GroupID > 0).Select(r => (decimal)r.GroupID).Distinct())
            {
                result.Add(new AddInfoCategoryGroupItem { GroupID = groupID });
            }
            return result;
        }
    }

    /// <summary>
    /// Кодификатор доп. информации типа объекта
    /// </summary>
    [RReadCollection("ADDINFO.GetB87Cursor", Method = RReadMethod.Procedure)]
    public class AddInfoB87RecordList : RBaseObjectCollection<RAddInfoBaseRecord>
    {
        [RServiceProperty("p_MBST")]
        public decimal ObjectTypeID { get; set; }

        public AddInfoB87RecordList(decimal objectTypeID)
        {
            ObjectTypeID = objectTypeID;
        }

        public AddInfoB87RecordList(decimal objectTypeID, bool load)
            : this(objectTypeID)
        {
            if (load)
                Load();
        }

        /// <summary>
        /// The category of the given code, or null.
        /// </summary>
        public RAddInfoBaseRecord Find(decimal categoryID)
        {
            return this.FirstOrDefault(r => r.CategoryID == categoryID);
        }

        public void Sort(System.Comparison<RAddInfoBaseRecord> comparison)
        {
            List<RAddInfoBaseRecord> sorted = this.ToList();
            sorted.Sort(comparison);
            for (int i = 0; i < sorted.Count; i++)
                Move(IndexOf(sorted[i]), i);
        }
    }

    /// <summary>
    /// Сохранение бинарного значения доп. информации; returns the code of the stored data.
    /// </summary>
    [RServiceName(@"ADDINFO.SaveBinaryData", AutoAddErrorParam = false)]
    internal class SaveAddInfoBinaryDataAdaprter : RExecServiceAdapter
    {
        [RServiceProperty(@"PDATA", OutDbType = DbParameterType.Blob)]
        private byte[] PDATA { get; set; }

        [RServiceProperty(@"PMCOD", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Decimal)]
        private decimal? PMCOD { get; set; }

        [RServiceProperty(@"PDROP")]
        private decimal PDROP { get; set; }

        public SaveAddInfoBinaryDataAdaprter(byte[] data, decimal? valueCode, bool dropOld)
        {
            PDATA = data;
            PMCOD = valueCode;
            PDROP = dropOld ? 1 : 0;
        }

        public decimal? ValueCode
        {
            get { return PMCOD; }
        }
    }
}
