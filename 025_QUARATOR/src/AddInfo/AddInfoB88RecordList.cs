/*
 * Holds AddInfoValueRecord rows for one object, selected by object type and object and,
 * optionally, by category, record number and parent record number. The class-level read attribute
 * names ADDINFO.GetB88Cursor, and each of these properties is tied to a p_ parameter name through
 * RServicePropertyAttribute. After loading, the Find overloads filter the rows in memory against a
 * RAddInfoBaseRecord. GetGroup then splits a filtered list into one list per record number.
 */
using System.Collections.Generic;
using System.Linq;

using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.AddInfo
{
    [RReadCollectionAttribute("ADDINFO.GetB88Cursor", Method = RReadMethod.Procedure)]
    public class AddInfoB88RecordList : RBaseObjectCollection<AddInfoValueRecord>
    {
        [RServicePropertyAttribute("p_MBST")]
        public decimal ObjectTypeID { get; set; }
        [RServicePropertyAttribute("p_MBID")]
        public decimal ObjectID { get; set; }
        [RServicePropertyAttribute("p_INCD")]
        public decimal? CategoryID { get; set; }
        [RServicePropertyAttribute("p_RECN")]
        public decimal? RecordNumber { get; set; }
        [RServicePropertyAttribute("p_PRCN")]
        public decimal? ParentRecordNumber { get; set; }

        public AddInfoB88RecordList(decimal objectTypeID, decimal objectID)
        {
            this.ObjectTypeID = objectTypeID;
            this.ObjectID = objectID;
            this.CategoryID = null;
            this.RecordNumber = null;
            this.ParentRecordNumber = null;
           
        }

        /// <summary>
        /// The two-argument constructor leaves all three optional values null; this one sets the
        /// category and starts both the record number and the parent record number at 0.
        /// </summary>
        public AddInfoB88RecordList(decimal objectTypeID, decimal objectID, decimal categoryID)
        {
            this.ObjectTypeID = objectTypeID;
            this.ObjectID = objectID;
            this.CategoryID = categoryID;
            this.RecordNumber = 0;
            this.ParentRecordNumber = 0;
           
        }

        /// <summary>
        /// Returns a new list, in collection order, of rows that match B87Record's category and
        /// object type, this list's ObjectID, and both record numbers. The list is empty when no
        /// row matches.
        /// </summary>
        public List<AddInfoValueRecord> Find(decimal objectID, RAddInfoBaseRecord B87Record, decimal recordNumber, decimal ParentRecordNumber)
        {
            List<AddInfoValueRecord> l_List = new List<AddInfoValueRecord>();

            foreach (AddInfoValueRecord rec in this)
            {
                if (rec.CategoryID == B87Record.CategoryID &&
                    rec.ObjectTypeID == B87Record.ObjectTypeID &&
                    rec.ObjectID == this.ObjectID &&
                    rec.RecordNumber == recordNumber &&
                    rec.ParentRecordNumber==ParentRecordNumber)
                {
                    l_List.Add(rec);
                }
            }

            return l_List;
        }

        /// <summary>
        /// Makes the same match as the four-argument Find but without the record number, so rows of
        /// every record number under the given parent come back together, ready for GetGroup.
        /// </summary>
        public List<AddInfoValueRecord> Find(decimal objectID, RAddInfoBaseRecord B87Record,  decimal ParentRecordNumber)
        {
            List<AddInfoValueRecord> l_List = new List<AddInfoValueRecord>();

            foreach (AddInfoValueRecord rec in this)
            {
                if (rec.CategoryID == B87Record.CategoryID &&
                    rec.ObjectTypeID == B87Record.ObjectTypeID &&
                    rec.ObjectID == this.ObjectID && 
                    rec.ParentRecordNumber == ParentRecordNumber)
                {
                    l_List.Add(rec);
                }
            }

            return l_List;
        }
        /// <summary>
        /// LINQ group by keeps the groups in the order each key first appears and keeps rows in
        /// input order inside a group. Input record numbers 2, 1, 2 give [[first, third],
        /// [second]], and empty input gives an empty list.
        /// </summary>
        internal List<List<AddInfoValueRecord>> GetGroup(List<AddInfoValueRecord> InputColl) {
            List<List<AddInfoValueRecord>> retVal = new List<List<AddInfoValueRecord>>();
            var groupResult = from p in InputColl
                              group p by p.RecordNumber into gr
                              select new {
                                  recnum = gr.Key,
                                  rec = gr
                              };
             foreach (var item in groupResult) {
                 List<AddInfoValueRecord> l = new List<AddInfoValueRecord>();
                 foreach (var record in item.rec) {
                     l.Add(record);
                 }
                 retVal.Add(l);
             }
             return retVal;
        }
    }
}
