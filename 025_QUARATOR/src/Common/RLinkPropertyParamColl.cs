/*
 * A list of property-linked procedure parameters that is also exposed as ISavedParamCollection,
 * which yields the RSavedParam of each entry. SetErrParam appends two string output parameters,
 * P_ERROR and P_ERROR_PARAM. After the procedure runs, CheckErrParamAfterExecute reads them and
 * either adds warnings to the provider's error collection or throws RDBSavedException. SetErrParam
 * must be called before execution, because otherwise FindByParam returns null and the check fails
 * with a null reference.
 */
using QUARATOR.Core;
using QUARATOR.Core.Security;
using System.Data;
using System.Collections.Generic;

namespace QUARATOR.Common
{
    //Входные параметры процедуры
    public class RLinkPropertyParamColl : List<RLinkPropertyParam>, ISavedParamCollection
    {
        private const string ERROR = "P_ERROR";
        private const string ERROR_PARAM = "P_ERROR_PARAM";

        public RLinkPropertyParamColl()
        { 
        }
        public RLinkPropertyParamColl(int capacity) : base(capacity)
        { 
                    
        }

        /// <summary>
        /// Enumerating through ISavedParam yields the wrapped RSavedParam of each entry, not the
        /// entry itself.
        /// </summary>
        IEnumerator<ISavedParam> IEnumerable<ISavedParam>.GetEnumerator()
        {
            return new RLinkPropertyParamCollEnumerator(this);
        }

        /// <summary>
        /// The name match ignores case and returns the first match, or null if none matches.
        /// FindByParam, by contrast, compares names exactly.
        /// </summary>
        ISavedParam ISavedParamCollection.this[string pname]
        {
            get
            {
                ISavedParam rez = null;
                foreach (RLinkPropertyParam param in this)
                {
                    if (string.Compare(param._Param.Name, pname, true) == 0)
                    {
                        rez = param._Param;
                        break;
                    }
                }
                return rez;
            }
        }

        /// <summary>
        /// True as soon as any entry is marked, and false for an empty list.
        /// </summary>
        public bool IsXmlSave
        {
            get
            {
                bool result = false;
                foreach (RLinkPropertyParam param in this)
                {
                    if (param.IsXmlSave)
                    {
                        result = true;
                        break;
                    }
                }
                return result;
            }
        }

        public bool IsXmlDelete
        {
            get
            {
                bool result = false;
                foreach (RLinkPropertyParam param in this)
                {
                    if (param.IsXmlDelete)
                    {
                        result = true;
                        break;
                    }
                }
                return result;
            }
        }

        public bool IsXml
        { 
            get
            {
                return this.IsXmlSave || this.IsXmlDelete;
            }
        }

        /// <summary>
        /// Appends the two error outputs with sizes 4000 and 32000 and empty initial values.
        /// Calling it twice adds duplicates, and the lookups then find the first pair.
        /// </summary>
        public void SetErrParam()
        {
             ROraParamDefinition outParam = new ROraParamDefinition(ERROR, ParameterDirection.Output, DbParameterType.ORAString);
             outParam.Size = 4000;
             this.Add(new RLinkPropertyParam(new RSavedParam(outParam, string.Empty)));
             outParam = new ROraParamDefinition(ERROR_PARAM, ParameterDirection.Output, DbParameterType.ORAString);
             outParam.Size = 32000;
             this.Add(new RLinkPropertyParam(new RSavedParam(outParam, string.Empty)));
            
        }

        public RLinkPropertyParam FindByParam(string pname)
        {
            RLinkPropertyParam result = null;
            foreach (RLinkPropertyParam param in this)
            {
                if (param._Param.Name == pname)
                {
                    result = param;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// A null or whitespace P_ERROR means success, so nothing happens. Otherwise the error text
        /// and P_ERROR_PARAM build an RErrorCollection. If it holds only warnings they are added to
        /// the provider and the method returns; any real error throws.
        /// </summary>
        public void CheckErrParamAfterExecute(IRSaveProvider provider)
        {
            var val = FindByParam(ERROR)._Param.Value;
            var valstr=QUARATOR.Core.RParamConverter.ToObject(val, typeof(string));
            string err_message = valstr as string;
            if (!string.IsNullOrWhiteSpace(err_message))            
            {
                object errorParamValue = FindByParam(ERROR_PARAM)._Param.Value;               
                var errorParamText=QUARATOR.Core.RParamConverter.ToObject(errorParamValue, typeof(string));
                string param = errorParamText as string;
                RErrorCollection rc = new RErrorCollection(err_message, param);
                if (rc.ContainsOnlyWarnings)
                {
                    provider.ErrorCollection.AddRange(rc);                    
                }
                else 
                    throw new RDBSavedException("Ошибки выполнения процедуры", rc);
            }                   
        }

        /// <summary>
        /// Wraps the list enumerator. Current is null where an entry is null, and modifying the
        /// list while enumerating invalidates it as for any List&lt;T&gt;.
        /// </summary>
        private class RLinkPropertyParamCollEnumerator : IEnumerator<ISavedParam>
        {
            private IEnumerator<RLinkPropertyParam> m_Enumerator;
            internal RLinkPropertyParamCollEnumerator(RLinkPropertyParamColl list)
            {
                m_Enumerator = (list.GetEnumerator());
            }

            public void Dispose()
            {
                m_Enumerator.Dispose();
            }

            public bool MoveNext()
            {
                return m_Enumerator.MoveNext();
            }

            public ISavedParam Current
            {
                get
                {
                    ISavedParam rez = null;
                    RLinkPropertyParam param = m_Enumerator.Current;
                    if (param != null)
                    {
                        rez = param._Param;
                    }
                    return rez;
                }
            }

            object System.Collections.IEnumerator.Current
            {
                get { return Current; }
            }

            void System.Collections.IEnumerator.Reset()
            {
                m_Enumerator.Reset();
            }
        }                
    }
    
}
