/*
 * Base class for name/value collections filled by a stored procedure. Each record becomes a
 * NamedValue built from the two column names given to the constructor. The read adapter is created
 * from the procedure name in the subclass's RReadCollectionAttribute, and it gathers its
 * parameters from this object before execution. FindByName and FindByValue return the first
 * matching pair or null.
 */
using System;
using QUARATOR.Core;
using System.Data;
using QUARATOR.Core.Security;
using System.Linq;

namespace QUARATOR.Common
{
    public abstract class RNamedValueCollection : RCollection<INamedValue>
    {
        private readonly string _colValueName;
        private readonly string _colNameName;
        private string _procName;
        protected RNamedValueCollection(string ColValueName, string ColNameName): base()
        {
            _colValueName= ColValueName;
            _colNameName = ColNameName;
        }
        protected override INamedValue CreateObject(IDataRecord reader)
        {
            // The value column is kept as a raw object. The name goes through Convert.ToString, so
            // a DBNull name becomes an empty string.
            return new NamedValue(reader[_colValueName], Convert.ToString(reader[_colNameName]));
        }

        protected override RBaseCollectionServiceAdapter CreateAdapter()
        {
            return new RBaseCollectionServiceAdapter(this.GetType(), this.ProcName);
        }
        protected override void SetParamBeforeExecute(RBaseCollectionServiceAdapter adapter, IRSaveProvider provider)
        {
            adapter.GetAdapterPropertys(this, provider);
        }
        /// <summary>
        /// The name is resolved once and cached, inherited attributes count, and a missing
        /// attribute throws on every access.
        /// </summary>
        public string ProcName
        {
            get
            {
                if (string.IsNullOrEmpty(this._procName))
                {
                    object[] attrs=this.GetType().GetCustomAttributes(typeof(RReadCollectionAttribute), true);
                    if (attrs.Length > 0)
                    {
                        this._procName = ((RReadCollectionAttribute)attrs[0]).ProcedureName;
                    }
                    else
                        throw new RSavedPropertyException("Отсутствует атрибут имени процедуры чтения");
                }
                return this._procName;
            }
        }

        /// <summary>
        /// Names are compared with ==, which is ordinal and case-sensitive.
        /// </summary>
        public INamedValue FindByName(string name)
        {
            INamedValue val=null;
            if (this.Count > 0)
            {
                val = this.Where(o => o.Name == name)
                    .FirstOrDefault();
            }
            return val;
        }

        /// <summary>
        /// val must not be null, because GetType is called on it. A decimal val compares each
        /// stored value converted to decimal, so 5m matches a stored int 5. A DateTime val compares
        /// converted dates. Anything else compares string forms, so int 5 matches "5". A stored
        /// value that cannot convert makes the search throw.
        /// </summary>
        public INamedValue FindByValue(object val)
        {
            INamedValue valResult = null;
            Type valType = val.GetType();
            if (this.Count > 0)
            {
                if (valType == typeof(decimal))
                    valResult = this.Where(o => Convert.ToDecimal(o.Value).Equals(val))
                    .FirstOrDefault();
                else if (valType == typeof(DateTime))
                    valResult = this.Where(o => Convert.ToDateTime(o.Value).Equals(val))
                    .FirstOrDefault();
                else
                    valResult = this.Where(o => Convert.ToString(o.Value).Equals(Convert.ToString(val)))
                    .FirstOrDefault(); ;
            }
            return valResult;
        }
    }
   
}
