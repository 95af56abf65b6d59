/*
 * Holds a lightweight object reference: an ID, a type ID, an optional GUID, a name, a tag string
 * and a tag object. The ID is stored as a long but exposed as decimal to satisfy
 * IBDObjectReference. Equality depends on the ID alone.
 */
using System;
using QUARATOR.Business.Core;
using System.Diagnostics;

namespace QUARATOR.Core
{
    [DebuggerDisplayAttribute("CutObject ID  => {ID}; TypeID => {TypeID}")]
    public class CutObject : IBDObjectReference
    {
        long _id = 0;
        long _typeId = 0;
        string _name = string.Empty;
        string _tag = string.Empty;

        public CutObject()
        {

        }

        public CutObject(long id, long typeId)
        {
            _id = id;
            _typeId = typeId;
        }

        public CutObject(long id, long typeId, string guid) 
        {
            _id = id;
            _typeId = typeId;
            Guid = guid;
        }

        /// <summary>
        /// Convert.ToInt64 rounds to the nearest integer, so 7.6 becomes 8. It throws
        /// OverflowException outside the long range.
        /// </summary>
        public CutObject(decimal id, long typeId, string guid)
        {
            _id = Convert.ToInt64(id);
            _typeId = typeId;
            Guid = guid;
        }

        public  string Guid { get; set; }

        public decimal ID
        {
            get
            {
                return _id;
            }
            // The cast truncates instead of rounding, so assigning 7.6 stores 7.
            set
            {
                _id = (long)value;
            }
        }

        public long TypeID
        {
            get
            {
                return _typeId;
            }
            set
            {
                _typeId = value;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        public string Tag
        {
            get
            {
                return _tag;
            }
            set
            {
                _tag = value;
            }
        }
        public object TagObject { get; set; }

        /// <summary>
        /// Formats the ID, a closing parenthesis and the name, e.g. "42) Orders".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}) {1}", ID, Name);
        }

        /// <summary>
        /// Two references with the same nonzero ID are equal whatever their TypeID. When both IDs
        /// are 0, the check falls back to object.Equals, which compares references.
        /// </summary>
        public override bool Equals(object obj)
        {
            CutObject boj = obj as CutObject;
            if (null != boj)
            {
                if (!(boj.ID == 0 && ID == 0))
                {
                    return boj.ID == ID;
                }
            }
            return base.Equals(obj);
        }
    }
}
