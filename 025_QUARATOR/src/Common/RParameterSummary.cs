/*
 * Pairs a saved procedure parameter with the property, and an optional path, that its value is
 * read from or written to. All reflection work is delegated to the RSavedPropertyAttribute
 * helpers. RContextParam additionally carries an RContextParameter. Entries built from a parameter
 * alone have no property info, like the error outputs added by RLinkPropertyParamColl.SetErrParam.
 */
using System;
using System.Reflection;
using QUARATOR.Core;
using System.Data;
using QUARATOR.Core.Security;

namespace QUARATOR.Common
{
    public class RLinkPropertyParam
    {        
        public RSavedParam _Param;
        public PropertyInfo _Pinfo;
        public string _Path;


        internal RLinkPropertyParam(RSavedParam param, PropertyInfo pinfo, string path)
        {
            this._Param = param;
            this._Pinfo = pinfo;
            this._Path = path;
        }

        internal RLinkPropertyParam(RSavedParam param, PropertyInfo pinfo) : this(param, pinfo, string.Empty)
        {

        }

        /// <summary>
        /// The path is null here, while the two-argument constructor passes string.Empty.
        /// </summary>
        internal RLinkPropertyParam(RSavedParam param): this(param, null, null)
        {
        
        }

        public object GetValue(object temp)
        {
            return RSavedPropertyAttribute.GetValue(temp, this._Pinfo, _Path);
        }

        public Type GetPropertyType()
        {
            return RSavedPropertyAttribute.GetPropertyType(_Pinfo, _Path);
        }

        /// <summary>
        /// Any failure is rethrown wrapped, with a message naming the target object and the
        /// property and with the original exception as inner.
        /// </summary>
        public void SetValue(object temp, object val)
        {
            try
            {
                RSavedPropertyAttribute.SetValue(temp, val, _Pinfo, _Path, null);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0} ошибка установки свойства {1}", temp, _Pinfo.Name), ex);
            }
        }

        public bool IsXmlSave
        {
            get;
            set;
        }

        public bool IsXmlDelete
        {
            get;
            set;
        }
    }

    internal class RContextParam : RLinkPropertyParam
    {
        internal RContextParam(RContextParameter param, RSavedParam savedParam)
            : base(savedParam)
        {
            this.ContextParameter = param;
        }

        internal RContextParameter ContextParameter
        {
            get;
            set;
        }        
    }   
}
