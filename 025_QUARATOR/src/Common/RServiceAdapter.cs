/*
 * Turns the properties of an adapter subclass into parameters of a server procedure. Reflection
 * results are cached per type in a static dictionary guarded by a lock on typeof(RServiceAdapter).
 * Construction resolves the procedure name and whether an error parameter is added, builds one
 * parameter per mapped property plus any declared context parameters, and sorts them into ordinary
 * and ref-cursor lists. Before a call, GetAdapterPropertys fills input values from an object's
 * properties or from the provider's script state. After the call, SetAdapterPropertys writes
 * output values back, and SetRefCursorPropertys copies a cursor row into properties by parameter
 * name. Static helpers convert between the parameter and dynamic-property collections.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace QUARATOR.Common
{
    public abstract class RServiceAdapter
    {
        /// <summary>
        /// Holds the reflection result for one type; every instance of that adapter type reuses it.
        /// </summary>
        private class RServiceAdapterInfo
        {
            public List<PropertyInfoMap2ServiceAttribute> ListPropertyInfoMap2ServiceAttribute;
            public object[] ContextAttributes;
            public string ProcedureName;
            public bool AutoError;
        }

        private class PropertyInfoMap2ServiceAttribute
        {
            public RServicePropertyAttribute ServicePropertyAttribute;
            public PropertyInfo PropertyInfo;
            /// <summary>
            /// The name sent to the server is the attribute's Name when it is not blank, otherwise
            /// the property name.
            /// </summary>
            public string ParameterName; 
        }


        /// <summary>
        /// Конструктор
        /// </summary>
        protected RServiceAdapter()
        {
            // Ensures the cache entry exists, then reads it under the same lock; init runs before
            // the mapped parameters are split into the two lists.
            Type this_type = this.GetType();
            PrepareProxyInfo(this_type);
            RServiceAdapterInfo adapter_info;
            lock (typeof(RServiceAdapter))
                adapter_info = m_ServiceAdapterInfoCache[this_type];
            init(adapter_info.ProcedureName, adapter_info.AutoError);
            SplitParam(CreateDefParams(this_type));
        }

        private static void PrepareProxyInfo(Type proxyType)
        {
            List<PropertyInfoMap2ServiceAttribute> propmap = null;
            RServiceAdapterInfo info = null;
            // The check and the insert happen inside one lock, so each type is analysed only once
            // even when it is constructed from several threads.
            lock (typeof(RServiceAdapter))
            {
                if (m_ServiceAdapterInfoCache == null)
                    m_ServiceAdapterInfoCache = new Dictionary<Type, RServiceAdapterInfo>();
                if (!m_ServiceAdapterInfoCache.TryGetValue(proxyType, out info))
                {
                    info = new RServiceAdapterInfo();

                    // The default procedure name comes from the class name with each "__" turned
                    // into a dot, so a class PKG__LOAD gives "PKG.LOAD".
                    string strservname = proxyType.Name.Replace("__", ".");
                    bool iscollection = proxyType.IsSubclassOf(typeof(RBaseCollectionServiceAdapter));
                    // Plain adapters add the error parameter unless RServiceNameAttribute says
                    // otherwise. Collection adapters take the flag from RReadCollectionAttribute,
                    // or from one built from the class-derived name when none is declared.
                    bool autoError = !iscollection;

                    string procedureName;
                    if (!iscollection)
                    {
                        object[] attrs = proxyType.GetCustomAttributes(typeof(RServiceNameAttribute), false);
                        if (attrs.Length == 0)
                            procedureName = strservname;
                        else
                        {
                            procedureName = (attrs[0] as RServiceNameAttribute).ProcedureName;
                            autoError = (attrs[0] as RServiceNameAttribute).AutoAddErrorParam;
                        }
                    }
                    else
                    {
                        object[] attrs = proxyType.GetCustomAttributes(typeof(RReadCollectionAttribute), false);
                        RReadCollectionAttribute attr;
                        if (attrs.Length == 0)
                            attr = new RReadCollectionAttribute(strservname);
                        else
                            attr = (RReadCollectionAttribute)attrs[0];
                        procedureName = attr.ProcedureName;
                        autoError = attr.AutoAddErrorParam;
                    }
                    info.ProcedureName = procedureName;
                    info.AutoError = autoError;

                    // Context attributes are looked up including inherited ones, and an empty
                    // result is stored as null.
                    info.ContextAttributes = proxyType.GetCustomAttributes(typeof(RContextParameterAttribute), true);
                    if (info.ContextAttributes.Length == 0)
                        info.ContextAttributes = null;

                    // Public and non-public instance properties are scanned. A property is mapped
                    // by its RServicePropertyAttribute, skipped when it is marked
                    // RNonServicePropertyAttribute, and otherwise mapped with a default attribute
                    // built with true. The base class's own public properties carry
                    // RNonServicePropertyAttribute, which keeps them out of the map.
                    PropertyInfo[] infos = proxyType.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    propmap = new List<PropertyInfoMap2ServiceAttribute>();
                    foreach (PropertyInfo def in infos)
                    {
                        RServicePropertyAttribute mapatr = null;
                        Attribute a = Attribute.GetCustomAttribute(def, typeof(RServicePropertyAttribute));
                        if (a == null)
                        {
                            a = Attribute.GetCustomAttribute(def, typeof(RNonServicePropertyAttribute));
                            if (a == null) mapatr = new RServicePropertyAttribute(true);
                        }
                        else
                            mapatr = (RServicePropertyAttribute)a;
                        if (mapatr != null)
                        {
                            PropertyInfoMap2ServiceAttribute pia = new PropertyInfoMap2ServiceAttribute();
                            pia.PropertyInfo = def;
                            pia.ServicePropertyAttribute = mapatr;
                            pia.ParameterName = string.IsNullOrWhiteSpace(mapatr.Name) ? def.Name : mapatr.Name;
                            propmap.Add(pia);
                        }
                    }

                    var arROSPROCADAPT1_PROPERTIES = new List<PropertyInfoMap2ServiceAttribute>(propmap.Count);
                    foreach (var item in propmap)
                    {
                        arROSPROCADAPT1_PROPERTIES.Add(item);
                    }

                    info.ListPropertyInfoMap2ServiceAttribute = arROSPROCADAPT1_PROPERTIES;

                    
                    m_ServiceAdapterInfoCache.Add(proxyType, info);
                }
            }
        }
        
        #region REGION адаптер влияющий на прцедуру, но служебный

        /// <summary>
        /// Конструктор
        /// </summary>
        protected RServiceAdapter(string servicename, bool autoadderr)
            : this(null, servicename, autoadderr)
        {
        }
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="proxy"></param>
        /// <param name="servicename">Имя сервиса</param>
        /// <param name="autoadderr">Нужно-ли автоматически добавлять добавлять параметр ошибок</param>
        protected RServiceAdapter(Type proxy, string servicename, bool autoadderr)
        {
            // The explicit name and error flag bypass the name resolution. Parameters are built
            // only when a proxy type is given; otherwise the adapter starts with none.
            init(servicename, autoadderr);
            if (proxy != null) SplitParam(CreateDefParams(proxy));
        }

        #endregion

        /// <summary>
        /// Автоматепески добавлять параметры ошибок
        /// </summary>
        private bool _AutoErr;

        [RNonServicePropertyAttribute]
        public bool IsAutoError
        {
            get { return _AutoErr; }
            protected internal set { _AutoErr = value; }
        }

        /// <summary>
        /// Sets the procedure name and error flag; when the flag is on, the error parameter is
        /// requested from Parameters at once, before any mapped parameter is added.
        /// </summary>
        private void init(string servicename, bool autoadderr)
        {
            ServiceName = servicename;
            IsAutoError = autoadderr;
            if (IsAutoError)
            {
                Parameters.SetErrParam();
            }
        }

        /// <summary>
        /// Имя процедуры или функции на сервере
        /// </summary>
        private string _NamedService;

        [RNonServicePropertyAttribute]
        public string ServiceName
        {
            get
            {
                return _NamedService;
            }
            set
            {
                _NamedService = value;
            }
        }

        internal void SetParameters(RLinkPropertyParamColl val)
        {
            _ParamCollection = val;
        }

        private RLinkPropertyParamColl _ParamCollection;
        /// <summary>
        /// Коллекция параметров вылечивается через рефлексию
        /// </summary>
        [RNonServicePropertyAttribute]
        public RLinkPropertyParamColl Parameters
        {
            get
            {
                // Created on first access, so both lists exist even for an adapter built without a
                // proxy type.
                if (_ParamCollection == null)
                {
                    _ParamCollection = new RLinkPropertyParamColl();
                }
                return _ParamCollection;
            }
        }
        private RLinkPropertyParamColl _RefParamCollection;
        /// <summary>
        /// Параметры курсоров
        /// Коллекция параметров вылечивается через рефлексию
        /// </summary>
        [RNonServicePropertyAttribute]
        public RLinkPropertyParamColl RefCursorParameters
        {
            get
            {
                if (_RefParamCollection == null)
                {
                    _RefParamCollection = new RLinkPropertyParamColl();
                }
                return _RefParamCollection;
            }
        }

        internal void GetAdapterPropertys(object pitem, IRSaveProvider provider)
        {
            foreach (RLinkPropertyParam tmp in Parameters)
            {
                // Parameters bound to a property, or flagged for XML save or delete, are filled
                // from the item. XML parameters receive the whole item. The others receive the
                // property value only when their direction is Input, InputOutput or ReturnValue,
                // so pure Output parameters keep whatever they hold.
                if (tmp._Pinfo != null || tmp.IsXmlSave || tmp.IsXmlDelete)
                {
                    if (tmp.IsXmlSave || tmp.IsXmlDelete)
                    {
                        tmp._Param.Value = pitem;
                    }
                    else
                        if (tmp._Param.Direct == System.Data.ParameterDirection.Input ||
                            tmp._Param.Direct == System.Data.ParameterDirection.InputOutput ||
                            tmp._Param.Direct == System.Data.ParameterDirection.ReturnValue)
                        {
                            tmp._Param.Value = tmp.GetValue(pitem);
                        }
                }
                else
                {
                    // Unbound parameters are filled from the provider's script state only inside
                    // an active transaction that has a script state, and only when they are
                    // context parameters. Otherwise their values are left unchanged.
                    if (provider.IsTransactionActive && provider.ScriptState != null)
                    {
                        RContextParam rcp = tmp as RContextParam;
                        if (rcp != null)
                        {
                            switch (rcp.ContextParameter)
                            {
                                case RContextParameter.EMID:
                                    tmp._Param.Value = provider.ScriptState.EMID;
                                    break;
                                case RContextParameter.ODDT:
                                    tmp._Param.Value = provider.ScriptState.ODDT;
                                    break;
                                case RContextParameter.OFID:
                                    tmp._Param.Value = provider.ScriptState.OFID;
                                    break;
                                case RContextParameter.OPID:
                                    tmp._Param.Value = provider.ScriptState.OPID;
                                    break;
                                case RContextParameter.OWID:
                                    tmp._Param.Value = provider.ScriptState.OWID;
                                    break;
                                case RContextParameter.PHID:
                                    tmp._Param.Value = provider.ScriptState.PHID;
                                    break;
                                case RContextParameter.SEID:
                                    tmp._Param.Value = provider.ScriptState.SEID;
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The overloads without an item use the adapter itself as the source and target of
        /// property values.
        /// </summary>
        internal void GetAdapterPropertys(IRSaveProvider provider)
        {
            GetAdapterPropertys(this, provider);
        }

        internal void SetAdapterPropertys(object pitem)
        {
            foreach (RLinkPropertyParam tmp in Parameters)
            {
                RSavedParam sp = tmp._Param;
                // Only output parameters that are bound to a property are copied back to the item
                // after the call.
                if (sp.IsOutput && tmp._Pinfo != null)
                {
                    tmp.SetValue(pitem, sp.Value);
                }
            }
        }

        internal void SetAdapterPropertys()
        {
            SetAdapterPropertys(this);
        }

        internal void SetRefCursorPropertys(RDynamicPropertyCollection dpc, object pitem)
        {
            foreach (var tmp in RefCursorParameters)
            {
                // Cursor parameters without a property are skipped. A bound parameter whose name
                // is missing from the row throws, so every bound column must be present.
                if (tmp._Pinfo != null)
                {
                    RSavedParam sp = tmp._Param;
                    object tmpobj = null;
                    if (dpc.TryGetValue(sp.Name, out tmpobj))
                    {
                        tmp.SetValue(pitem, tmpobj);
                    }
                    else
                    {
                        throw new RDBSavedException("Свойство " + tmp._Pinfo.Name + " не считано по имени " + sp.Name);
                    }
                }
            }
        }

        internal void SetRefCursorPropertys(RDynamicPropertyCollection dpc)
        {
            SetRefCursorPropertys(dpc, this);
        }

        internal void SetRefCursorParameters(RDynamicPropertyCollection dpc)
        {
            // Unlike SetRefCursorPropertys, this fills every cursor parameter, bound or not, and a
            // missing name throws.
            foreach (RLinkPropertyParam tmp in RefCursorParameters)
            {
                {
                    RSavedParam sp = tmp._Param;
                    object tmpobj = null;
                    if (dpc.TryGetValue(sp.Name, out tmpobj))
                    {
                        sp.Value = tmpobj;
                    }
                    else
                    {
                        throw new RDBSavedException("Параметр " + sp.Name + " отсутствует в записи");
                    }
                }
            }
        }

        internal static RLinkPropertyParamColl CreateDefParams(Type ptype, bool pdef)
        {
            // Calls PrepareProxyInfo itself, so it also works for a type that no instance has been
            // built for yet.
            PrepareProxyInfo(ptype);
            List<PropertyInfoMap2ServiceAttribute> propmap = null;
            RServiceAdapterInfo info = null;

            lock (typeof(RServiceAdapter))
                info = m_ServiceAdapterInfoCache[ptype];
            propmap = info.ListPropertyInfoMap2ServiceAttribute;
            RLinkPropertyParamColl rez = new RLinkPropertyParamColl(propmap.Count);
            foreach (PropertyInfoMap2ServiceAttribute pair in propmap)
            {
                RServicePropertyAttribute mapatr = pair.ServicePropertyAttribute;
                // With pdef true every mapped property becomes a parameter; with pdef false,
                // properties whose attribute has IsDefault set are left out.
                if (pdef|| !pdef && !mapatr.IsDefault)
                {

                    PropertyInfo def = pair.PropertyInfo;
                    RSavedParam sp = new RSavedParam();
                    sp.Name = pair.ParameterName;
                    sp.TypeVal = def.PropertyType;
                    sp.Direct = mapatr.Direction;
                    sp.OraType = mapatr.OutDbType;
                    sp.Size = mapatr.Size;
                    rez.Add(new RLinkPropertyParam(sp, def));
                }
            }
            object[] arrcontext = info.ContextAttributes;
            if (arrcontext != null && arrcontext.Length > 0)
            {
                HashSet<RContextParameter> hsnew = new HashSet<RContextParameter>();
                foreach (RContextParameterAttribute tmp in arrcontext)
                {
                    // The first attribute for a given context parameter decides it. It is marked
                    // as seen before its save name is checked, so when that first attribute has an
                    // empty SaveParameterName, later attributes for the same context parameter are
                    // ignored too.
                    if (!hsnew.Contains(tmp.ContextParameter)) 
                    {
                    hsnew.Add(tmp.ContextParameter);
                    if (!string.IsNullOrEmpty(tmp.SaveParameterName))
                    {
                        RSavedParam sp = null;
                        RContextParam cp = null;
                        DbParameterType dbptype = DbParameterType.Number;
                        // ODDT is sent as a date and every other context parameter as a number,
                        // all as input with size 0.
                        if (tmp.ContextParameter == RContextParameter.ODDT)
                        {
                            dbptype = DbParameterType.Date;
                        }

                        sp = new RSavedParam(tmp.SaveParameterName, dbptype, 0, System.Data.ParameterDirection.Input);
                        cp = new RContextParam(tmp.ContextParameter, sp);
                        rez.Add(cp);
                    }
                    }
                }
            }
            return rez;
        }

        internal static RLinkPropertyParamColl CreateDefParams(Type ptype)
        {
            return CreateDefParams(ptype, true);
        }

        internal void SplitParam(RLinkPropertyParamColl parcoll)
        {
            foreach (RLinkPropertyParam tmp in parcoll)
            {
                RSavedParam sp = tmp._Param;
                // Ref-cursor parameters go to their own list and are never checked for OraType.
                // Any other output parameter must declare an OraType other than None, or
                // construction fails.
                if (sp.OraType == DbParameterType.RefCursor)
                {
                    RefCursorParameters.Add(tmp);
                }
                else
                {
                    if (sp.IsOutput)
                    {
                        if (sp.OraType == DbParameterType.None)
                        {
                            throw new RSavedPropertyException("Для возвращаемого свойства " + sp.Name + " не установлено свойство OraType)");
                        }
                    }
                    Parameters.Add(tmp);
                }
            }
        }

        public static ISavedParamCollection ConvertToSP(RLinkPropertyParamColl lpp)
        {
            // Returns the same collection seen through the interface; nothing is copied.
            return lpp;
        }

        public static RSavedParamCollection ConvertToSP(RDynamicPropertyCollection dpc)
        {
            RSavedParamCollection spc = new RSavedParamCollection();
            // A null source gives an empty collection, here and in the two converters below.
            if (dpc != null)
            {
                foreach (var item in dpc)
                {
                    spc.Add(new RSavedParam(item.Key, item.Value));
                }
            }
            return spc;
        }

        public static RDynamicPropertyCollection ConvertToDP(RLinkPropertyParamColl lpp)
        {
            RDynamicPropertyCollection dpc = new RDynamicPropertyCollection();
            if (lpp != null)
            {
                foreach (var item in lpp)
                {
                    dpc.Add(item._Param.Name, item._Param.Value);
                }
            }
            return dpc;
        }

        public static RLinkPropertyParamColl ConvertToLP(RDynamicPropertyCollection dpc)
        {
            RLinkPropertyParamColl lpc = new RLinkPropertyParamColl();
            if (dpc != null)
            {
                foreach (var item in dpc)
                {
                    // Each entry becomes a parameter that carries only a name and a value, created
                    // without a PropertyInfo.
                    lpc.Add(new RLinkPropertyParam(new RSavedParam(item.Key, item.Value)));
                }
            }
            return lpc;
        }

        /// <summary>
        /// Shared by all adapter types. It is created lazily in PrepareProxyInfo and read or
        /// written only inside lock (typeof(RServiceAdapter)).
        /// </summary>
        private static IDictionary<Type, RServiceAdapterInfo> m_ServiceAdapterInfoCache;

    }
}
