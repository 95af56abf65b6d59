/*
 * Holds named values in a dictionary whose keys ignore case and also presents them as an
 * IDataRecord. A new instance can be filled by copying every field of a record by name, by copying
 * an existing dictionary, or left empty. Positional reads first turn an index into a key by
 * walking the entries, then look the value up by that key, so each positional read costs a scan of
 * the entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using QUARATOR.Interfaces;

namespace QUARATOR.Common
{
    public class RDynamicPropertyCollection : Dictionary<string,object>, IDynamicPropertyCollection, IDataRecord
    {
        /// <summary>
        /// Keys are compared with the invariant culture and ignore case, so "Name" and "NAME"
        /// address the same entry.
        /// </summary>
        public RDynamicPropertyCollection() : base( StringComparer.InvariantCultureIgnoreCase )
        {

        }

        /// <summary>
        /// The capacity is set to the field count before copying. Add throws ArgumentException when
        /// two columns differ only by case, for example "Id" and "ID".
        /// </summary>
        public RDynamicPropertyCollection( IDataRecord rec ) : base( rec.FieldCount, StringComparer.InvariantCultureIgnoreCase )
        {
            for( int i=0; i<rec.FieldCount; i++ )
            {
                var val = rec[i];
                var name = rec.GetName(i);
                this.Add(name,val);
            }
        }

        /// <summary>
        /// Keys are copied under the case-insensitive comparer, so a source holding both "a" and
        /// "A" throws ArgumentException.
        /// </summary>
        public RDynamicPropertyCollection(IDictionary<string,object> dict) : base(dict, StringComparer.InvariantCultureIgnoreCase)
        {

        }

        public int FieldCount
        {
            // The field count is the number of entries, so adding or removing keys changes the
            // range of valid indexes.
            get { return this.Count; }
        }

        string System.Data.IDataRecord.GetName(int indx)
        {
            string name = null;
            // The range check makes an index equal to Count throw instead of falling through the
            // loop and returning null.
            if( indx < 0 || indx >= this.Count)
            {
                throw new ArgumentOutOfRangeException();
            }
            int incr = 0;
            // The loop counts entries in enumeration order until the counter reaches the index.
            // For index 2 it skips two entries and returns the third key.
            foreach( var kvp in this )
            {
                if( indx == incr)
                {
                    name = kvp.Key;
                    break;
                }
                incr++;
            }
            return name;
        }

        string System.Data.IDataRecord.GetDataTypeName(int indx)
        {
            return null;
        }

        Type System.Data.IDataRecord.GetFieldType(int indx)
        {
            return null;
        }

        object System.Data.IDataRecord.GetValue(int indx)
        {
            return null;
        }

        int System.Data.IDataRecord.GetValues(object[] obs)
        {
            return 0;
        }

        int System.Data.IDataRecord.GetOrdinal(string name)
        {
            return 0;
        }

        bool System.Data.IDataRecord.GetBoolean(int indx)
        {
            return false;
        }

        byte System.Data.IDataRecord.GetByte(int indx)
        {
            return 0;
        }

        long System.Data.IDataRecord.GetBytes(int indx, long off, byte[] m, int boff, int len)
        {
            return 0;
        }

        char System.Data.IDataRecord.GetChar(int indx)
        {
            return ' ';
        }

        long System.Data.IDataRecord.GetChars(int indx, long off, char[] m, int boff, int len)
        {
            return 0;
        }

        Guid System.Data.IDataRecord.GetGuid(int indx)
        {
            return new Guid();
        }

        int System.Data.IDataRecord.GetInt32(int indx)
        {
            return 0;
        }

        short System.Data.IDataRecord.GetInt16(int indx)
        {
            return 0;
        }

        long System.Data.IDataRecord.GetInt64(int indx)
        {
            return 0;
        }

        float System.Data.IDataRecord.GetFloat(int indx)
        {
            return 0;
        }

        double System.Data.IDataRecord.GetDouble(int indx)
        {
            return 0;
        }

        decimal System.Data.IDataRecord.GetDecimal(int indx)
        {
            return 0;
        }

        string System.Data.IDataRecord.GetString(int indx)
        {
            return null;
        }

        DateTime System.Data.IDataRecord.GetDateTime(int indx)
        {
            return new DateTime();
        }

        IDataReader System.Data.IDataRecord.GetData(int indx)
        {
            return null;
        }

        bool System.Data.IDataRecord.IsDBNull(int indx)
        {
            return false;
        }

        object System.Data.IDataRecord.this[int indx]
        {
            get {
                // The index becomes a key through GetName, so an out-of-range index throws
                // ArgumentOutOfRangeException.
                return this[ ((IDataRecord)this).GetName(indx)];}

        }

        object System.Data.IDataRecord.this[string pname]
        {
            // This resolves to the dictionary's own indexer, not back to this interface member. A
            // missing name throws KeyNotFoundException.
            get { return (this)[pname]; }
        }

    }
}
