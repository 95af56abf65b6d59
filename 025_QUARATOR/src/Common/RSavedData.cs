/*
 * Maps a class's properties onto stored-procedure parameters, using attributes, and runs those
 * procedures to save, insert, load and delete objects. RSavedData builds one RSavedPropertyClass
 * per type. It also caches, for each concrete type, an RSavedPropertyClassCollection that holds
 * the type and its ancestors, most-derived first. Each RSavedPropertyClass collects its property
 * attributes once. It builds an adapter for each service on first use, reuses it, and locks it for
 * every call. The collection picks which classes in the chain run, and in what order, and keeps a
 * snapshot of saved values in the object's DynamicProperties for change checks.
 */
using System;
using System.Data;
using System.IO;
using System.Reflection;

using QUARATOR.Core;
using System.Collections.Generic;
using QUARATOR.Common;

namespace QUARATOR.Common
{
    public class RSavedPropertyClass
    {
        /// <summary>
        /// The type this descriptor covers. Every attribute lookup below reads from it with
        /// inheritance switched off.
        /// </summary>
        private Type _ClassType;

        /// <summary>
        /// Context parameter attributes declared on the class. It stays null when the class
        /// declares none, and GenerateParams checks for that.
        /// </summary>
        private List<RContextParameterAttribute> m_ContextParameters;
        /// <summary>
        /// The class's saved properties, sorted by path in the constructor. Parameter generation,
        /// record reading, snapshots and change checks all walk this list.
        /// </summary>
        private RSavedPropertyCollection _SPCollection;
        /// <summary>
        /// One cached adapter per service. Each stays null until GetAdapter first builds it for a
        /// class that carries the matching procedure attribute.
        /// </summary>
        private RServiceAdapter _SavedAdapter;
        private RServiceAdapter _SavedNewAdapter;
        private RServiceAdapter _ReadAdapter;
        private RServiceAdapter _DeleteAdapter;

        public RSavedPropertyClass(Type classtype)
        {
            _ClassType = classtype;
            // Builds the base class's descriptor first. When this constructor runs inside
            // GetSavedPropertyClass, the nested call re-enters the same lock on the same thread,
            // which a C# lock allows, so the base is registered before this type.
            if (BaseClassType != null)
            {
                RSavedData.GetSavedPropertyClass(BaseClassType);
            }

            RSavedClassPropertyCollection coll = new RSavedClassPropertyCollection();

            // Class-level attributes name a property by PropName instead of sitting on it. Below
            // they are matched against the properties and take priority over attributes placed on
            // the property itself.
            foreach (RSavedClassPropertyAttribute mainProp in ClassType.GetCustomAttributes(typeof(RSavedClassPropertyAttribute), false))
            {
                coll.Add(mainProp);
            }

            foreach (RContextParameterAttribute prop in ClassType.GetCustomAttributes(typeof(RContextParameterAttribute), false))
            {
                if (m_ContextParameters == null)
                {
                    m_ContextParameters = new List<RContextParameterAttribute>();
                }
                m_ContextParameters.Add(prop);
            }


            _SPCollection = new RSavedPropertyCollection();
             
            // Takes instance properties of any visibility, both declared and inherited, so a
            // property from a base class also appears here and is tagged Prev below.
            foreach (PropertyInfo pinfo in ClassType.GetProperties(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
            {
                bool findPr = true;
                for (int ic = 0; ic < coll.Count; ic++)
                {
                    RSavedClassPropertyAttribute savedProp = coll[ic];
                    if (savedProp.PropName == pinfo.Name)
                    {
                        _SPCollection.Add(savedProp.init(pinfo, DeclareType.Class));
                        // Each class-level attribute is used once. Removing it and stepping ic
                        // back keeps the loop on the element that slid into its slot. Example:
                        // with [X, Y] and X matching at 0, X is removed, ic goes to -1 and back to
                        // 0, and Y is still checked.
                        coll.Remove(savedProp);
                        ic--;
                        findPr = false;
                    }
                }

                // With no class-level match, the property's own attributes apply. They are tagged
                // Current when this class declares the property and Prev when it is inherited.
                if (findPr)
                {
                    DeclareType kd = pinfo.DeclaringType == _ClassType ? DeclareType.Current : DeclareType.Prev;
                    // For RObject-typed properties a single reference attribute wins:
                    // RRefIDPropertyAttribute if present, otherwise RRefTypeIDPropertyAttribute.
                    // Only that one is added.
                    if (pinfo.PropertyType.IsSubclassOf(typeof(RObject)))
                    {
                        Attribute retypeatt = Attribute.GetCustomAttribute(pinfo, typeof(RRefIDPropertyAttribute));
                        if (retypeatt == null)
                            retypeatt = Attribute.GetCustomAttribute(pinfo, typeof(RRefTypeIDPropertyAttribute));

                        if (retypeatt != null)
                        {
                            _SPCollection.Add(((RSavedPropertyAttribute)retypeatt).init(pinfo, kd));
                            findPr = false;
                        }
                    }
                    if (findPr)
                    {
                        // Otherwise every RSavedPropertyAttribute on the property is added, so one
                        // property can produce several entries.
                        foreach (Attribute att in Attribute.GetCustomAttributes(pinfo, typeof(RSavedPropertyAttribute)))
                        {
                            _SPCollection.Add(((RSavedPropertyAttribute)att).init(pinfo, kd));
                        }
                    }
                }
            }

            // GenerateParams and ReadClassItem walk the list in this path order, so it sets the
            // order of generated parameters.
            _SPCollection.Sort(RSavedPropertyAttribute.CompareByPath);
        }

        /// <summary>
        /// Returns the first attribute of type t declared on this class itself, or null. The
        /// procedure properties below call it on every read, so nothing is cached.
        /// </summary>
        private object initproc(Type t)
        {
            object ret = null;
            object[] ats = ClassType.GetCustomAttributes(t, false);
            if (ats.Length != 0)
            {
                ret = ats[0];
            }
            return ret;
        }

        public Type ClassType
        {
            get { return _ClassType; }
        }

        /// <summary>
        /// The ancestor whose descriptor comes next in the chain. It is null when the base is
        /// RBaseObject, and that null ends both the constructor's registration and the walk in
        /// GetInheritanceClasses.
        /// </summary>
        public Type BaseClassType
        {
            get
            {
                Type BaseClass = ClassType.BaseType;
                if (BaseClass == typeof(RBaseObject))
                {
                    BaseClass = null;
                }
                return BaseClass;
            }
        }

        public RSavedProcedureAttribute SaveProcedure
        {
            get { return (RSavedProcedureAttribute)initproc(typeof(RSavedProcedureAttribute)); }
        }

        /// <summary>
        /// Reads RSavedNewObjectProcedureAttribute. A non-null value makes SaveClassItem use Insert
        /// for new objects.
        /// </summary>
        public RSavedProcedureAttribute SaveNewObjectProcedure
        {
            get {  return (RSavedNewObjectProcedureAttribute)initproc(typeof(RSavedNewObjectProcedureAttribute));}
        }
        
        public RLoadProcedureAttribute ReadProcedure
        {
            get { return (RLoadProcedureAttribute)initproc(typeof(RLoadProcedureAttribute)); }
        }

        public RDeleteProcedureAttribute DeleteProcedure
        {
            get {  return (RDeleteProcedureAttribute)initproc(typeof(RDeleteProcedureAttribute));}
        }

        /// <summary>
        /// Builds the parameter list for an adapter that has no proxy type. XML mode covers Save
        /// with an RXmlSavedProcedureAttribute and Delete with an RXmlDeleteProcedureAttribute.
        /// Plain mode covers everything else.
        /// </summary>
        private RLinkPropertyParamColl GenerateParams(RProcedureAttribute proc, RObjectService serv)
        {
            RLinkPropertyParamColl coll = new RLinkPropertyParamColl();
            RSavedParam pr = null;

            // XML mode starts with one parameter built from a fresh RXmlSavedPropertyAttribute.
            // UseCLOB switches its type to SmallXml for the service in use. The two flags tell the
            // adapter whether the XML serves a save or a delete.
            if ((serv == RObjectService.Save && proc is RXmlSavedProcedureAttribute) || (serv == RObjectService.Delete && proc is RXmlDeleteProcedureAttribute))
            {
                RXmlSavedPropertyAttribute pat = new RXmlSavedPropertyAttribute();
                if (serv == RObjectService.Save && proc is RXmlSavedProcedureAttribute && ((RXmlSavedProcedureAttribute)proc).UseCLOB)
                    pat.SavedOraType = DbParameterType.SmallXml;
                if (serv == RObjectService.Delete && proc is RXmlDeleteProcedureAttribute && ((RXmlDeleteProcedureAttribute)proc).UseCLOB)
                    pat.DeleteOraType = DbParameterType.SmallXml;

                pr = pat.ChoiceParam(serv);
                RLinkPropertyParam at = new RLinkPropertyParam(pr);
                at.IsXmlSave = serv == RObjectService.Save;
                at.IsXmlDelete = serv == RObjectService.Delete;
                coll.Add(at);
            }

            foreach (RSavedPropertyAttribute sat in _SPCollection)
            {
                // In XML mode the property values travel inside the XML. The only property
                // parameters added are named Output or InputOutput ones on non-inherited
                // properties, which carry values back into the object.
                if ((serv == RObjectService.Save && proc is RXmlSavedProcedureAttribute) || (serv == RObjectService.Delete && proc is RXmlDeleteProcedureAttribute))
                {
                    
                    pr = sat.ChoiceParam(serv);

                    if (pr != null && pr.Name != string.Empty && (pr.Direct == System.Data.ParameterDirection.InputOutput || pr.Direct == System.Data.ParameterDirection.Output) && sat.DeclareTyp != DeclareType.Prev)
                    {
                        pr.TypeVal = sat.GetPropertyType();

                        RLinkPropertyParam pr2 = new RLinkPropertyParam(pr, sat.ParInfo, sat.Path);
                        coll.Add(pr2);
                    }
                }
                else
                {
                    // Plain mode skips inherited (Prev) properties unless the procedure is
                    // ThisOnly, in which case it covers the whole chain. XML properties never
                    // become plain parameters.
                    if ((sat.DeclareTyp == DeclareType.Prev && !proc.ThisOnly) || sat is RXmlSavedPropertyAttribute)
                        pr = null;
                    else
                        pr = sat.ChoiceParam(serv);


                    // A missing or unnamed parameter means the property takes no part in this
                    // service.
                    if (pr != null && pr.Name != string.Empty)
                    {
                        pr.TypeVal = sat.GetPropertyType();

                        RLinkPropertyParam pr2 = new RLinkPropertyParam(pr, sat.ParInfo, sat.Path);
                        coll.Add(pr2);
                    }
                }
            }
            // Context parameters join only plain Save and Delete calls, never Load or Insert. ODDT
            // is passed as a date and every other context value as a long, all as inputs. A
            // context attribute with no parameter name for the service is skipped.
            if (m_ContextParameters != null)
            {
                if ((serv == RObjectService.Save && !(proc is RXmlSavedProcedureAttribute)) ||
                    (serv == RObjectService.Delete && !(proc is RXmlDeleteProcedureAttribute)))
                {
                    foreach (RContextParameterAttribute sat in m_ContextParameters)
                    {
                        RContextParam RC_Result = null;
                        pr = null;
                        DbParameterType pType = DbParameterType.OLong;
                        if (sat.ContextParameter == RContextParameter.ODDT)
                            pType = DbParameterType.ODate;

                        if (serv == RObjectService.Save && !string.IsNullOrEmpty(sat.SaveParameterName))
                        {
                            pr = new RSavedParam(sat.SaveParameterName, pType, 0, System.Data.ParameterDirection.Input);
                        }
                        else if (serv == RObjectService.Delete && !string.IsNullOrEmpty(sat.DeleteParameterName))
                        {
                            pr = new RSavedParam(sat.DeleteParameterName, pType, 0, System.Data.ParameterDirection.Input);
                        }
                        if (pr != null)
                        {
                            RC_Result = new RContextParam(sat.ContextParameter, pr);
                            coll.Add(RC_Result);
                        } 
                        
                    }
                }
            }
            return coll;
        }
        /// <summary>
        /// Proxy adapters come with their own parameters. This rebinds each parameter that names a
        /// property to the matching _SPCollection entry for the service, then overrides its
        /// direction and type from that entry. Parameters with no property, or with no match, keep
        /// what the proxy set.
        /// </summary>
        private void LinkAdapterProperty(RServiceAdapter pad, RObjectService serv)
        {
            foreach (RLinkPropertyParam lpi in pad.Parameters)
            {
                if (lpi._Pinfo != null)
                {
                    RSavedPropertyAttribute spat = _SPCollection.FindByProperty(lpi._Pinfo.Name, serv);
                    if (spat != null)
                    {
                        lpi._Pinfo = spat.ParInfo;
                        lpi._Path = spat.Path;
                        switch (serv)
                        {
                            case RObjectService.Save:
                                lpi._Param.Direct = spat.SavedDirection;
                                lpi._Param.OraType = spat.SavedOraType;
                                break;
                            case RObjectService.Load:
                                lpi._Param.Direct = spat.LoadDirection;
                                // For Load, the proxy's database type is kept when the attribute
                                // leaves it Unknown, and the size always comes from the attribute.
                                lpi._Param.OraType = (spat.LoadOraType == DbParameterType.Unknown ? lpi._Param.OraType : spat.LoadOraType);
                                lpi._Param.Size = spat.LoadSize;
                                break;
                            // Delete takes its direction and type from the same Save settings.
                            case RObjectService.Delete:
                                lpi._Param.Direct = spat.SavedDirection;
                                lpi._Param.OraType = spat.SavedOraType;
                                break;
                            case RObjectService.Insert:
                                lpi._Param.Direct = spat.SavedNewObjectDirection;
                                lpi._Param.OraType = spat.SavedNewObjectOraType;
                                break;
                            default:
                                break;
                        }

                    }
                }
            }
        }


        /// <summary>
        /// Returns the cached adapter for the service, or builds one on first use from the matching
        /// procedure attribute. With no attribute, or for an unlisted service, it returns null and
        /// caches nothing, so the attributes are read again on the next call.
        /// </summary>
        private RServiceAdapter GetAdapter(RObjectService serv)
        {
            RServiceAdapter ret = null;
            RProcedureAttribute proc = null;

            switch (serv)
            {
                case RObjectService.Save:
                    ret = this._SavedAdapter;
                    if (ret == null)
                        proc = SaveProcedure;
                    break;
                case RObjectService.Insert:
                    ret = this._SavedNewAdapter;
                    if (ret == null)
                        proc = SaveNewObjectProcedure;
                    break;
                case RObjectService.Load:
                    ret = this._ReadAdapter;
                    if (ret == null)
                        proc = ReadProcedure;
                    break;
                case RObjectService.Delete:
                    ret = this._DeleteAdapter;
                    if (ret == null)
                        proc = DeleteProcedure;
                    break;
                default:
                    proc = null;
                    break;
            }
            if (ret == null)
            {
                if (proc != null)
                {
                    // A proxy type needs a public parameterless constructor and must derive from
                    // RServiceAdapter. Its parameters are relinked, not generated.
                    Type pt = proc.GetProxy();
                    if (pt != null)
                    {
                        ConstructorInfo ppci = pt.GetConstructor(new System.Type[] { });
                        ret = (RServiceAdapter)ppci.Invoke(null);
                        LinkAdapterProperty(ret, serv);
                    }
                    else
                    {
                        // Without a proxy, Load gets a read adapter and every other service gets
                        // an exec adapter. SplitParam then receives the list from GenerateParams.
                        switch (serv)
                        {
                            case RObjectService.Load:
                                ret = new RBaseReadServiceAdapter(proc.ProcedureName);
                                break;
                            default:
                                ret = new RBaseExecServiceAdapter(proc.ProcedureName, proc.AutoAddErrorParam);
                                break;
                        }
                        RLinkPropertyParamColl coll = GenerateParams(proc, serv);
                        ret.SplitParam(coll);
                    }
                    switch (serv)
                    {
                        case RObjectService.Save:
                            this._SavedAdapter = ret;
                            break;
                        case RObjectService.Insert:
                            this._SavedNewAdapter = ret;
                            break;
                        case RObjectService.Load:
                            this._ReadAdapter = ret;
                            break;
                        case RObjectService.Delete:
                            this._DeleteAdapter = ret;
                            break;
                        default:
                            break;
                    }
                }

            }

            return ret;
        }

        /// <summary>
        /// Runs the adapter for one service against one object and returns the dynamic properties
        /// the call produces.
        /// </summary>
        private RDynamicPropertyCollection RunAdapter(object pitem, IRSaveProvider provider, RObjectService serv)
        {
            RServiceAdapter adapter = GetAdapter( serv);
            // A null adapter means the class has no procedure attribute for this service. The call
            // fails rather than silently doing nothing.
            if (adapter == null)
            {
                throw new RSavedPropertyException("Не удалось создать адаптер для сервиса " + serv.ToString() + " для объекта " + pitem.ToString());
            }


            RDynamicPropertyCollection retDin = null;
            // The cached adapter is shared by every object of this class, and its parameters hold
            // per-call values. Filling, running and reading back therefore all happen inside one
            // lock.
            lock (adapter)
            {
            // Copies the object's property values into the adapter's parameters before any context
            // values are applied.
            adapter.GetAdapterPropertys(pitem, provider);
            // Context values come from the provider's script state only during an active
            // transaction with a script state. Otherwise this method does not set the context
            // parameters.
            if (provider.IsTransactionActive && provider.ScriptState != null)
            {
                foreach (RLinkPropertyParam coll in adapter.Parameters)
                {
                    if (coll is RContextParam)
                    {
                        RContextParam pc = (RContextParam)coll;
                        switch (pc.ContextParameter)
                        {
                            case RContextParameter.EMID:
                                pc._Param.Value = provider.ScriptState.EMID;
                                break;
                            case RContextParameter.ODDT:
                                pc._Param.Value = provider.ScriptState.ODDT;
                                break;
                            case RContextParameter.OFID:
                                pc._Param.Value = provider.ScriptState.OFID;
                                break;
                            case RContextParameter.OPID:
                                pc._Param.Value = provider.ScriptState.OPID;
                                break;
                            case RContextParameter.OWID:
                                pc._Param.Value = provider.ScriptState.OWID;
                                break;
                            case RContextParameter.PHID:
                                pc._Param.Value = provider.ScriptState.PHID;
                                break;
                            case RContextParameter.SEID:
                                pc._Param.Value = provider.ScriptState.SEID;
                                break;
                            default:
                                break;
                        }
                    }
                }
            }

            // Load without a proxy runs BaseRead. A proxy read adapter runs through BaseExecute,
            // so it must derive from RBaseExecServiceAdapter or the cast throws.
            if (serv == RObjectService.Load)
            {
                if (ReadProcedure.GetProxy() == null)
                {
                    retDin = ((RBaseReadServiceAdapter)adapter).BaseRead(provider);
                }
                else
                {
                    retDin = ((RBaseExecServiceAdapter)adapter).BaseExecute(provider);
                }
            }
            else
                retDin = ((RBaseExecServiceAdapter)adapter).BaseExecute(provider);

            // After every service except Load, output parameter values are copied back into the
            // object.
            if (serv != RObjectService.Load)
            {
                adapter.SetAdapterPropertys(pitem);
            }
            }

            return retDin;
        }

        /// <summary>
        /// Picks Insert only when the object is flagged New and the class has a new-object
        /// procedure. Otherwise Save runs, new objects included. pitem must be an RBaseObject or
        /// the cast throws.
        /// </summary>
        public void SaveClassItem(object pitem, IRSaveProvider provider)
        {
            RBaseObject bo = (RBaseObject)pitem;
            RObjectService serv;
            if(bo.New && SaveNewObjectProcedure!=null)
                serv = RObjectService.Insert;
            else
                serv= RObjectService.Save;

            RunAdapter(pitem, provider, serv);
        }

        public void DeleteClassItem(object pitem, IRSaveProvider provider)
        {
            RunAdapter(pitem, provider, RObjectService.Delete);
        }

        internal RDynamicPropertyCollection ExecReadClassItem(object pitem, IRSaveProvider provider)
        {
            return RunAdapter(pitem, provider, RObjectService.Load);
        }

        /// <summary>
        /// Copies record columns into this class's own properties. A property is read when its load
        /// parameter has Unknown type, or when a proxy read procedure marks it as output. Inherited
        /// properties are left to their own class in the chain.
        /// </summary>
        public void ReadClassItem(RBaseObject pitem, IDataRecord rec)
        {


            foreach (RSavedPropertyAttribute prop in _SPCollection)
            {
                ROraParamDefinition odd = prop.LoadName;
                
                if (odd != null)
                {
                    if (odd.OraType == DbParameterType.Unknown || (this.ReadProcedure != null && this.ReadProcedure.GetProxy() != null && odd.IsOutput))
                    {
                        
                        if (prop.DeclareTyp != DeclareType.Prev)
                        {
                            // When a lookup throws KeyNotFoundException or ArgumentException, the
                            // property keeps its value and the rest of the record is still read.
                            try
                            {
                                Object dblValue = rec[odd.Name];
                                // Type-ID properties are looked up but never assigned.
                                if(!prop.IsTypeIDProp)
                                    prop.SetValue(pitem, dblValue);
                            }
                            catch(KeyNotFoundException)
                            {    
                                
                            }
                            catch(ArgumentException)
                            {
                            }

                        }
                    }
                }

            }


        }

        /// <summary>
        /// Stores the current value of every property that has a SavedName in DynamicProperties,
        /// under its full name. IsChanged compares against this snapshot, and SetLoadValues
        /// restores from it.
        /// </summary>
        public void SetDinProp(RBaseObject pitem)
        {
            foreach (RSavedPropertyAttribute prop in _SPCollection)
            {
                if (prop.SavedName != null)
                    pitem.DynamicProperties[prop.FullPropName] = prop.GetValue(pitem);
            }

        }

        /// <summary>
        /// Returns the snapshot value. It returns null both when the name is absent and when the
        /// stored value is null.
        /// </summary>
        public object GetLoadValue(RBaseObject pitem, string fullpropname)
        {
            if (pitem.DynamicProperties.ContainsKey(fullpropname))
            {
                return pitem.DynamicProperties[fullpropname];
            }
            return null;
        }

        private bool IsChanged_Old(RBaseObject pitem, RSavedPropertyAttribute at)
        {
            bool findPr = true;
            object loadValue = null;
            if (at.SavedName != null)
            {
                object val = at.GetValue(pitem);
                if (!pitem.DynamicProperties.TryGetValue(at.FullPropName, out loadValue))
                {
                    loadValue = null;
                    findPr = false;
                }

                if (val == null)
                {
                    if (loadValue == null)
                    {
                        findPr = false;
                    }
                }
                else if (loadValue != null)
                    findPr = !val.Equals(loadValue);
            }
            else
                findPr = false;

            return findPr;
        }

        /// <summary>
        /// Compares the current value with the snapshot. It is false when the property has no
        /// SavedName or no snapshot entry, true when exactly one side is null, and otherwise Equals
        /// decides. Example: snapshot 5 and current 5 give false; snapshot null and current 5 give
        /// true.
        /// </summary>
        private bool IsChanged(RBaseObject pitem, RSavedPropertyAttribute at)
        {
            bool findPr = false;
            object loadValue = null;
            object val = null;
            if (at.SavedName != null && pitem.DynamicProperties.TryGetValue(at.FullPropName, out loadValue))
            {
                val = at.GetValue(pitem);
                if (val != null && loadValue == null)
                {
                    findPr = true;
                }
                else if (val == null && loadValue != null)
                {
                    findPr = true;
                }
                else if (val != null && loadValue != null)
                {
                    findPr = !val.Equals(loadValue);
                }
            }
            return findPr;
        }

        /// <summary>
        /// An unknown property name counts as unchanged.
        /// </summary>
        public bool IsChanged(RBaseObject pitem, string fullpropname)
        {
            RSavedPropertyAttribute refObj = _SPCollection.FindByPropName(fullpropname);

            if (refObj == null)
                return false;

            return IsChanged(pitem, refObj);
        }

        /// <summary>
        /// Stops at the first changed property.
        /// </summary>
        public bool IsChanged(RBaseObject pitem)
        {
            bool findPr = false;

            foreach (RSavedPropertyAttribute at in _SPCollection)
            {
                if (at.SavedName != null && IsChanged(pitem, at))
                {
                    findPr = true;
                    break;
                }
            }
            return findPr;
        }

        /// <summary>
        /// Fully loaded means no property with a Load parameter is still null, as NoLoadedProperty
        /// reports.
        /// </summary>
        public bool IsFullLoaded(RBaseObject pitem)
        {
            return NoLoadedProperty(pitem, RObjectService.Load) == string.Empty;
        }

        /// <summary>
        /// Same test against the Save parameters: every value the save reads is set.
        /// </summary>
        public bool IsFullSetting(RBaseObject pitem)
        {
            bool ret = NoLoadedProperty(pitem, RObjectService.Save) == string.Empty;
            return ret;
        }

        /// <summary>
        /// Returns the full name of the first property that has a non-Output parameter for the
        /// service yet holds null, or an empty string if there is none. Generic property types are
        /// exempt, so a null Nullable&lt;int&gt; does not count as missing.
        /// </summary>
        private string NoLoadedProperty(RBaseObject pitem, RObjectService serv)
        {
            string ret = string.Empty;

            foreach (RSavedPropertyAttribute at in _SPCollection)
            {
                ROraParamDefinition odd = at.ChoiceParam(serv);
                if (odd != null && odd.Direct != System.Data.ParameterDirection.Output && at.GetValue(pitem) == null)
                {
                    Type Ptype = at.GetPropertyType();
                    if (!Ptype.IsGenericType)
                    {
                        ret = at.FullPropName;
                        break;
                    }

                }
            }


            return ret;
        }

        /// <summary>
        /// Writes snapshot values back into this class's own properties, undoing edits made since
        /// SetDinProp. Properties with no snapshot entry keep their value.
        /// </summary>
        public void SetLoadValues(RBaseObject pitem)
        {
            foreach (RSavedPropertyAttribute prop in _SPCollection)
            {
                if (prop.DeclareTyp != DeclareType.Prev)
                {
                    object va;
                    if (pitem.DynamicProperties.TryGetValue(prop.FullPropName, out va))
                    {
                        prop.SetValue(pitem, va);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Chain of descriptors for one concrete type: index 0 is the type itself and each later index
    /// is its base. init must run before the sequence-based members are used.
    /// </summary>
    public class RSavedPropertyClassCollection : List<RSavedPropertyClass>
    {
        /// <summary>
        /// Indexes of the classes whose save procedure runs, in execution order. Filled by init.
        /// </summary>
        private List<int> _SavedSeq;
        /// <summary>
        /// Indexes of the classes whose read procedure runs, in execution order. Filled by init.
        /// </summary>
        private List<int> _LoadSeq;
        /// <summary>
        /// Set to false by GetInheritanceClasses when any class in the chain has a save procedure
        /// with CallLoad false.
        /// </summary>
        private bool _CallLoad = true;

        /// <summary>
        /// Builds both sequences the same way. It scans from the most-derived class to the first
        /// ThisOnly procedure, adds that class first and ignores the classes above it, since its
        /// procedure covers them. It then adds the more-derived classes that have procedures,
        /// nearest first. Example: for [C, B, A] with B ThisOnly and C having a procedure, the
        /// result is [1, 0]. With no ThisOnly and all three having procedures, it is [2, 1, 0],
        /// base first.
        /// </summary>
        internal void init()
        {
            _SavedSeq = new List<int>();
            int ic;
            for (ic = 0; ic < this.Count; ic++)
            {
                RSavedPropertyClass prcc = this[ic];

                if (prcc.SaveProcedure != null && prcc.SaveProcedure.ThisOnly)
                {
                    _SavedSeq.Add(ic);
                    break;
                }
            }
            // After a break, ic points at the ThisOnly class; after a full scan, it equals Count.
            // Decrementing first starts the backward pass at the next more-derived class, or at
            // the last class.
            for (ic--; ic > -1; ic--)
            {
                RSavedPropertyClass prcc = this[ic];

                if (prcc.SaveProcedure != null)
                {
                    _SavedSeq.Add(ic);
                }
            }


            _LoadSeq = new List<int>();

            for (ic = 0; ic < this.Count; ic++)
            {
                RSavedPropertyClass prcc = this[ic];

                if (prcc.ReadProcedure != null && prcc.ReadProcedure.ThisOnly)
                {
                    _LoadSeq.Add(ic);
                    break;
                }
            }
            for (ic--; ic > -1; ic--)
            {
                RSavedPropertyClass prcc = this[ic];

                if (prcc.ReadProcedure != null)
                {
                    _LoadSeq.Add(ic);
                }
            }

        }

        public bool CallLoad
        {
            get { return _CallLoad; }
            set { _CallLoad = value; }
        }

        /// <summary>
        /// Linear search by exact type. Returns null when the type is not in the chain. The
        /// inherited int indexer is a separate overload.
        /// </summary>
        public RSavedPropertyClass this[Type pclass]
        {
            get 
            {
                RSavedPropertyClass ret = null;
                foreach (RSavedPropertyClass cls in this)
                {
                    if (cls.ClassType == pclass)
                    {
                        ret = cls;
                        break;
                    }
                }

                return ret;
            }
        }

        /// <summary>
        /// The first class in the save sequence decides whether the object is saved as XML.
        /// </summary>
        public bool IsXmlSave
        {
            get 
            {
                bool ret = false;
                if (this.Count > 0 && this._SavedSeq.Count > 0)
                {
                    ret = (this[this._SavedSeq[0]].SaveProcedure is RXmlSavedProcedureAttribute);
                }
                return ret;
            }
        }

        /// <summary>
        /// Also uses the save sequence, but checks that class's delete procedure.
        /// </summary>
        public bool IsXmlDelete
        {
            get
            {
                bool ret = false;
                if (this.Count > 0 && this._SavedSeq.Count > 0)
                {
                    ret = (this[this._SavedSeq[0]].DeleteProcedure is RXmlDeleteProcedureAttribute);
                }
                return ret;
            }
        }


        /// <summary>
        /// Runs saves in sequence order, so the base-most class saves first.
        /// </summary>
        public void Save(object temp, IRSaveProvider conn)
        {
            foreach (int ic in _SavedSeq)
            {
                this[ic].SaveClassItem(temp, conn);
            }
        }


        /// <summary>
        /// Reads the record into every class in the chain, not just those with read procedures. The
        /// snapshot is taken after each class.
        /// </summary>
        public void Load(RBaseObject temp, IDataRecord rec)
        {

            foreach (RSavedPropertyClass prop in this)
            {
                prop.ReadClassItem(temp, rec);
                prop.SetDinProp(temp);
            }
        }

        /// <summary>
        /// Runs the read procedures in load-sequence order and merges their results into one set,
        /// which the object then loads.
        /// </summary>
        public void Load(RBaseObject temp, IRSaveProvider conn)
        {
            RDynamicPropertyCollection LoadDinProps = new RDynamicPropertyCollection();
            foreach (int ic in _LoadSeq)
            {
                RDynamicPropertyCollection retDin = this[ic].ExecReadClassItem(temp, conn);
                if (retDin != null)
                {
                    foreach (KeyValuePair<string, object> kv in retDin)
                    {
                        LoadDinProps.Add(kv.Key, kv.Value);
                    }
                }
            }
            // An empty merge is reported as a missing read procedure. That happens when no class
            // has one, or when every call returned nothing.
            if (LoadDinProps.Count == 0)
            {
                throw new RSavedPropertyException("Не описана процедура чтения для класса " + temp.GetType().Name);
            }
            temp.Load(LoadDinProps);
        }

        /// <summary>
        /// Deletes run opposite to saves: most-derived first. The loop stops after the first
        /// ThisOnly delete procedure, whose call covers the classes above it.
        /// </summary>
        public void Delete(object temp, IRSaveProvider conn)
        {
            
            for (int ic = 0; ic < this.Count; ic++)
            {
                RSavedPropertyClass prcc = this[ic];

                if (prcc.DeleteProcedure != null)
                {
                    prcc.DeleteClassItem(temp, conn);
                    if (prcc.DeleteProcedure.ThisOnly)
                        break;
                }
            }
        }

        /// <summary>
        /// True only if every class is fully loaded. An empty chain counts as loaded.
        /// </summary>
        public bool IsFullLoaded(RBaseObject temp)
        {
            bool ret = true;

            foreach (RSavedPropertyClass prop in this)
            {
                ret = prop.IsFullLoaded(temp);
                if (!ret)
                    break;
            }
            return ret;
        }

        public bool IsChanged(RBaseObject temp)
        {
            bool ret = false;
            foreach (RSavedPropertyClass prop in this)
            {
                ret = prop.IsChanged(temp);
                if (ret)
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Unlike the other overload, this checks only the classes in the save sequence.
        /// </summary>
        public bool IsChanged(RBaseObject temp, string fullpropname)
        {
            bool ret = false;
            foreach (int ic in this._SavedSeq)
            {
                ret = this[ic].IsChanged(temp, fullpropname);
                if (ret)
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Every class reads the same DynamicProperties, so the first class answers for the whole
        /// chain. An empty chain throws.
        /// </summary>
        public object GetLoadValue(RBaseObject temp, string fullpropname)
        {
            return this[0].GetLoadValue(temp, fullpropname);
        }



        /// <summary>
        /// Each class restores only its own non-inherited properties, so every class in the chain
        /// must take part.
        /// </summary>
        public void SetLoadValues(RBaseObject temp)
        {

            foreach (RSavedPropertyClass prop in this)
            {
                prop.SetLoadValues(temp);
            }
        }

        public void SetDinProp(RBaseObject obj)
        {
            foreach (RSavedPropertyClass prop in this)
            {
                prop.SetDinProp(obj);
            }
        }
    }

    /// <summary>
    /// Process-wide descriptor caches, all guarded by one lock object.
    /// </summary>
    internal static class RSavedData
    {
        static private object _LockObject = new object();
        /// <summary>
        /// One descriptor per type, shared by every chain that contains that type.
        /// </summary>
        static private RSavedPropertyClassCollection GL_SPCC = new RSavedPropertyClassCollection();
        /// <summary>
        /// Finished chains per concrete type. A chain is stored only after init, so a reader never
        /// sees one with empty sequences.
        /// </summary>
        static private Dictionary<Type, RSavedPropertyClassCollection> g_FullTypeInheritance = new Dictionary<Type, RSavedPropertyClassCollection>();


        internal static RSavedPropertyClass GetSavedPropertyClass(Type pclass)
        {
            // First look, then a second look under the lock so each type is built only
            // once. Both looks are made under the lock.
            RSavedPropertyClass ret;
            lock (_LockObject)
            {
                ret = GL_SPCC[pclass];
            }

            if (ret == null)
            {
                lock (_LockObject)
                {
                    ret = GL_SPCC[pclass];
                    if (ret == null)
                    {
                        // Constructing the descriptor registers its base types first, through
                        // nested calls that re-enter this lock on the same thread.
                        ret = new RSavedPropertyClass(pclass);
                        GL_SPCC.Add(ret);
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns the cached chain for t, or builds it. The chain runs from t up through
        /// BaseClassType until that is null, then init runs and the chain is stored. Its CallLoad
        /// is false if any class's save procedure has CallLoad false.
        /// </summary>
        public static RSavedPropertyClassCollection GetInheritanceClasses(Type t)
        {
            RSavedPropertyClassCollection RV = null;
           
            bool found;
            lock (_LockObject)
            {
                found = g_FullTypeInheritance.TryGetValue(t, out RV);
            }
            if (!found)
            {
                lock (_LockObject)
                {
                    // Checked again under the lock, so concurrent callers build and store a type's
                    // chain only once.
                    if (!g_FullTypeInheritance.TryGetValue(t, out RV))
                    {
                        RV = new RSavedPropertyClassCollection();
                        Type cType = t;
                        while (cType != null)
                        {
                            RSavedPropertyClass scc = GetSavedPropertyClass(cType);
                            RV.Add(scc);
                            if (scc.SaveProcedure != null && !scc.SaveProcedure.CallLoad)
                            {
                                RV.CallLoad = false;
                            }
                            cType = scc.BaseClassType;
                        }

                        RV.init();
                        g_FullTypeInheritance.Add(t, RV);
                    }
                }
            }

            return RV;
        }

    }
}
