/*
 * Declares the attributes that bind a business object's properties to stored-procedure parameters,
 * and the reflection code that moves values along those bindings. The constructors build load and
 * save parameter definitions from names. Setting ParInfo, usually through init, splits the
 * property name plus Path into the derived names that IsIDProp, PropName and CompareByPath use.
 * ChoiceParam picks the parameter definition for a service, which RSavedPropertyCollection
 * searches by name. GetValue and SetValue walk the same dotted path by reflection. SetValue
 * creates missing intermediate objects, and for a referenced object's ID it replaces the whole
 * reference instead of assigning the ID.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Data;

using QUARATOR.Business.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Core;
using QUARATOR.Unity.Core;

namespace QUARATOR.Common
{
    /// <summary>
    /// Can be placed several times on one property, each time with a different path or parameter
    /// names.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class RSavedPropertyAttribute : Attribute
    {
        /// <summary>
        /// A load parameter exists only for a non-empty load name and a save parameter only for a
        /// non-empty save name; either may stay null.
        /// </summary>
        public RSavedPropertyAttribute(string loadname, string savedname, string path)
        {
            // Path is never null after construction, so the instance GetValue can read Path.Length
            // without a check.
            _Path = (path == null ? string.Empty : path);
            if (!string.IsNullOrEmpty(loadname))
            {
                // Loading defaults to an output cursor; LoadDirection and LoadOraType can change
                // this later.
                _LoadPar = new ROraParamDefinition(loadname, ParameterDirection.Output, DbParameterType.OraCursor);
            }
            if (!string.IsNullOrEmpty(savedname))
            {
                _SavedPar = new ROraParamDefinition(savedname, ParameterDirection.Input, DbParameterType.OraNone);
            }
        }

        /// <summary>
        /// Builds an attribute with no path, so it binds the property itself.
        /// </summary>
        public RSavedPropertyAttribute(string loadname, string savedname)
            : this(loadname, savedname, null)
        {
        }

        /// <summary>
        /// Uses the same parameter name for loading and saving.
        /// </summary>
        public RSavedPropertyAttribute(string loadname)
            : this(loadname, loadname)
        {
        }

        /// <summary>
        /// A property marked without names: neither loaded nor saved through a parameter.
        /// </summary>
        public RSavedPropertyAttribute()
            : this(null, null, null)
        {
        }

        #region property
        /// <summary>
        /// Null when no save name was given; ChoiceParam treats null as no parameter for the
        /// service.
        /// </summary>
        internal ROraParamDefinition SavedName
        { get { return _SavedPar; } }

        internal ROraParamDefinition LoadName
        { get { return _LoadPar; } }

        /// <summary>
        /// Created only by the DeleteName setter; stays null otherwise.
        /// </summary>
        internal ROraParamDefinition DelName
        { get { return _DeletePar; } }

        /// <summary>
        /// Параметры для сохранения нового сохраняемого свойства. Таблица - новый объект.
        /// </summary>
        internal ROraParamDefinition SavedNewName
        { get { return _SavedNewPar; } }

        /// <summary>
        /// Setting this derives every name field from the property name plus Path, so it must be
        /// set before IsIDProp, RefPath, PropName, FullPropName or the instance GetValue and
        /// SetValue are used.
        /// </summary>
        internal PropertyInfo ParInfo
        {
            get { return _ParInfo; }
            set
            {
                _ParInfo = value;
                // For property Owner with Path "ID", FullPropName is "Owner.ID".
                _FullPropName = (_Path == string.Empty ? _ParInfo.Name : _ParInfo.Name + "." + _Path);

                string[] propsplit = PathSplit(_FullPropName);
                _Pathlen = propsplit.Length;

                _RefName = propsplit[_Pathlen - 1]; //последнее имя в пути
                if (propsplit.Length > 0)
                {
                    // With "Owner.ID" (two segments) PropName is "Owner". With "A.B.ID" it is
                    // "A.B", all but the last segment. With a single segment "Name" it is "Name"
                    // itself.
                    _PropName = (propsplit.Length < 3 ?
                                 propsplit[0] :
                                 string.Join(".", propsplit, 0, propsplit.Length - 1));
                }
                // For "Owner.ID": Pathlen 2, RefPath "Owner", RefName "ID"; a one-segment name
                // gives an empty RefPath.
                if (_Pathlen > 1)
                {
                    // RefPath is the path without its last name.
                    Array.Copy(propsplit, propsplit, _Pathlen - 1);
                    _RefPath = string.Join(".", propsplit, 0, _Pathlen - 1);
                }
                else _RefPath = string.Empty;
            }
        }

        /// <summary>
        /// Set together with ParInfo by init.
        /// </summary>
        internal DeclareType DeclareTyp
        {
            get { return _DeclareTyp; }
            set { _DeclareTyp = value; }
        }

        /// <summary>
        /// Путь к сохраняемому свойству
        /// </summary>
        internal string Path
        {
            get { return _Path; }
        }

        /// <summary>
        /// Длина пути к свойству
        /// </summary>
        public int Pathlen
        { get { return _Pathlen; } }

        public string RefName
        { get { return _RefName; } }

        public string RefPath
        { get { return _RefPath; } }

        /// <summary>
        /// True only for a bound path that ends in ID, such as "Owner.ID"; a property named ID with
        /// no path has Pathlen 1 and does not count.
        /// </summary>
        public bool IsIDProp
        { get { return _RefName == IDNAME && _Pathlen > 1; } }

        public bool IsTypeIDProp
        { get { return _RefName == TYPEIDNAME && _Pathlen > 1; } }

        /// <summary>
        /// Требуемый тип компонента для ADO загрузки данных
        /// </summary>
        public DbParameterType LoadOraType
        {
            // Goes through the load parameter, so it needs a load name to have been given.
            get { return _LoadPar.OraType; }
            set { _LoadPar.OraType = value; }
        }

        public int LoadSize
        {
            get { return _LoadPar.Size; }
            set { _LoadPar.Size = value; }
        }

        /// <summary>
        /// Направление использования параметра при вызове хранимой процедуры для загрузки БО
        /// </summary>
        public ParameterDirection LoadDirection
        {
            get
            {
                return _LoadPar.Direct;
            }

            // Switching to Input replaces the default cursor type with OraNone; any other
            // explicitly set type is kept.
            set
            {
                _LoadPar.Direct = value;
                if (value == ParameterDirection.Input &&
                    _LoadPar.OraType == DbParameterType.OraCursor)
                {
                    _LoadPar.OraType = DbParameterType.OraNone;
                }
            }
        }

        /// <summary>
        /// Направление использования параметра при вызове хранимой процедуры для сохранения БО
        /// </summary>
        public ParameterDirection SavedDirection
        {
            get
            {
                return _SavedPar.Direct;
            }

            set { _SavedPar.Direct = value; }
        }

        /// <summary>
        /// Требуемый тип компонента для ADO сохранения данных
        /// </summary>
        public DbParameterType SavedOraType
        {
            get { return _SavedPar.OraType; }
            set { _SavedPar.OraType = value; }
        }

        public DbParameterType DeleteOraType
        {
            get { return _DeletePar.OraType; }
            set { _DeletePar.OraType = value; }
        }

        public int SavedSize
        {
            get { return _SavedPar.Size; }
            set { _SavedPar.Size = value; }
        }

        /// <summary>
        /// Returns an empty string rather than null when no delete parameter exists.
        /// </summary>
        public string DeleteName
        {
            get
            {
                if (_DeletePar == null)
                    return string.Empty;
                else
                    return _DeletePar.Name;
            }

            // The first assignment creates the delete parameter as Input/OraNone, so DeleteOraType
            // works only after DeleteName has been set.
            set
            {
                if (_DeletePar == null)
                {
                    _DeletePar = new ROraParamDefinition(value, ParameterDirection.Input, DbParameterType.OraNone);
                }
                else _DeletePar.Name = value;
            }
        }

        /// <summary>
        /// Параметр хранимой процедуры для указания сохранения нового объекта
        /// </summary>
        public string SaveNewObjectName
        {
            get
            {
                if (_SavedNewPar == null)
                    return string.Empty;
                else return _SavedNewPar.Name;
            }
            // The first assignment creates the new-object parameter as Input/OraNone; the
            // SavedNewObject direction, type and size accessors need it to exist.
            set
            {
                if (_SavedNewPar == null)
                {
                    _SavedNewPar = new ROraParamDefinition(value, ParameterDirection.Input, DbParameterType.OraNone);
                }
                else _SavedNewPar.Name = value;
            }
        }

        /// <summary>
        /// Направление использования параметра при вызове хранимой процедуры для сохранения БО
        /// </summary>
        public ParameterDirection SavedNewObjectDirection
        {
            get { return _SavedNewPar.Direct; }
            set { _SavedNewPar.Direct = value; }
        }

        /// <summary>
        /// Требуемый тип компонента для ADO сохранения данных
        /// </summary>
        public DbParameterType SavedNewObjectOraType
        {
            get { return _SavedNewPar.OraType; }
            set { _SavedNewPar.OraType = value; }
        }

        public int SavedNewObjectSize
        {
            get { return _SavedNewPar.Size; }
            set { _SavedNewPar.Size = value; }
        }
        #endregion

        #region object
        /// <summary>
        /// Binds the attribute to its property and declaring type and returns itself, so it can be
        /// called inline while attributes are collected.
        /// </summary>
        internal RSavedPropertyAttribute init(PropertyInfo pinfo, DeclareType pdtyp)
        {
            ParInfo = pinfo;
            DeclareTyp = pdtyp;
            return this;
        }

        /// <summary>
        /// из набора параметров хранимой процедуры по имеющемуся провайдеру 
        /// выбирает параметр (имя выходного параметра) для вызова хранимой процедуры
        /// </summary>
        internal RSavedParam ChoiceParam(RObjectService serv)
        {
            RSavedParam retp = null;
            ROraParamDefinition def = null;

            // Each service maps to one parameter definition; a null result means the property
            // takes no part in that call.
            switch (serv)
            {
                case RObjectService.Save:
                    def = SavedName;
                    break;
                case RObjectService.Load:
                    def = LoadName;
                    break;
                // Without an explicit delete parameter, only properties literally named ID or
                // TypeID fall back to their save parameter; an ID property with no save name uses
                // its load parameter. Any other property gets no delete parameter.
                case RObjectService.Delete:
                    def = DelName;
                    if (def == null)
                    {
                        switch (ParInfo.Name)
                        {
                            case IDNAME:
                                def = SavedName == null ? LoadName : SavedName;
                                break;
                            case TYPEIDNAME:
                                def = SavedName;
                                break;
                        }
                    }
                    break;
                // A definition with an empty name counts as no insert parameter.
                case RObjectService.Insert:
                    def = SavedNewName;
                    // Insert uses the save parameter unless a separate new-object parameter is
                    // set. If both are null, there is no insert parameter.
                    if (def == null) def = SavedName;
                    if (def != null && def.Name == string.Empty) def = null;
                    break;
                default:
                    def = null;
                    break;
            }

            if (def != null)
            {
                // A fresh RSavedParam is built on each call from the chosen definition.
                retp = new RSavedParam(def, null);
            }

            return retp;
        }

        public string FullPropName { get { return _FullPropName; } }
        #endregion

        /// <summary>
        /// An empty path gives a zero-length array, so callers' loops run zero times; otherwise the
        /// path is split on each dot.
        /// </summary>
        private static string[] PathSplit(string path)
        {
            char[] separ = { '.' };
            string[] propsplit;
            if (path == string.Empty)
                propsplit = new string[0];
            else propsplit = path.Split(separ);
            return propsplit;
        }

        /// <summary>
        /// Reads firstpinfo on temp, then follows each dotted segment of path on the runtime type
        /// of the value reached so far; public and non-public instance properties are both found.
        /// </summary>
        public static object GetValue(object temp, PropertyInfo firstpinfo, string path)
        {
            PropertyInfo tpi = firstpinfo;
            object val = null;
            try
            {
                val = tpi.GetValue(temp, null);
            }
            catch (System.Threading.ThreadAbortException) { }
            catch (Exception ex)
            {
                // Any failure of the first read is rethrown with the property name, its type and
                // the object's text in the message, keeping the original as the inner exception.
                string mess = "ошибка чтения свойства \"" + tpi.Name
                    + "\"  type=\"" + tpi.PropertyType + "\" для объекта \"" + temp.ToString() + "\"";
                throw new Exception(mess, ex);
            }

            // A null anywhere along the path ends the walk and returns null, without an error.
            if (val == null) return val;

            Type typObj = val.GetType();

            if (path.Length > 0)
            {
                string[] propsplit = PathSplit(path);
                foreach (string subprop in propsplit)
                {
                    // The lookup uses the runtime type of the current value, so a property
                    // declared only on a subclass is still found; an unknown segment throws
                    // RSavedPropertyException.
                    tpi = typObj.GetProperty(subprop, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy);
                    if (tpi == null) throw new RSavedPropertyException("Неизвестный параметр " + subprop);
                    val = tpi.GetValue(val, null);
                    if (val == null) return val;
                    typObj = val.GetType();
                }
            }

            // Booleans are returned as the integers 1 or 0 (true gives 1), so the value can be
            // passed to a stored-procedure parameter; SetValue converts them back with
            // Convert.ToBoolean.
            if (typObj == typeof(bool))
                val = (bool)val ? 1 : 0;

            return val;
        }

        /// <summary>
        /// Uses the bound property and Path, so ParInfo must already be set.
        /// </summary>
        public object GetValue(object temp)
        {
            return GetValue(temp, ParInfo, Path);
        }

        /// <summary>
        /// Works on declared types only, with no object instance. When a type is an interface, an
        /// instance is resolved from ServiceLocator and its concrete type is used for the next
        /// lookup.
        /// </summary>
        public static Type GetPropertyType(PropertyInfo firstpinfo, string path)
        {
            PropertyInfo tpi = firstpinfo;
            Type valtype = tpi.PropertyType;
            if (valtype.IsInterface)
            {
                object inst = ServiceLocator.Instance.Resolve(valtype);
                valtype = inst.GetType();
            }

            string[] propsplit = PathSplit(path);
            // A segment that is missing on the current type throws RSavedPropertyException naming
            // both the type and the segment.
            foreach (string subprop in propsplit)
            {
                tpi = valtype.GetProperty(subprop, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy);
                if (tpi == null) throw new RSavedPropertyException("В типе " + valtype.FullName + " не найдено свойство " + subprop);
                valtype = tpi.PropertyType;
                if (valtype.IsInterface)
                {
                    object inst = ServiceLocator.Instance.Resolve(valtype);
                    valtype = inst.GetType();
                }
            }

            return valtype;
        }

        /// <summary>
        /// Needs ParInfo set, as for the instance GetValue.
        /// </summary>
        public Type GetPropertyType()
        {
            return GetPropertyType(ParInfo, Path);
        }

        /// <summary>
        /// All intermediate objects that SetValue creates come from this factory call.
        /// </summary>
        public static object NewObject(Type pt)
        {
            return RBusinessObjectFactory.Current.CreateObject(pt);
        }

        /// <summary>
        /// Walks path from firstpinfo on temp and writes val into the last property. Each null
        /// intermediate is filled with a new object from NewObject, so after the call the whole
        /// chain exists. The ptypid argument only matters when the last segment is the ID of an
        /// RObject.
        /// </summary>
        public static void SetValue(object temp, object val, PropertyInfo firstpinfo, string path, object ptypid)
        {
            PropertyInfo tpi = firstpinfo;
            Type valtype = tpi.PropertyType;
            Type tempval = null;
            PropertyInfo tempvalprop = null;
            object tempvaltemp = temp;

            object tmptemp = null;

            // During the walk, tmptemp is the holder of the current intermediate, tempvalprop the
            // property on that holder, and tempval the intermediate's runtime type; the ID branch
            // below needs all three.
            string[] propsplit = PathSplit(path);
            foreach (string subprop in propsplit)
            {
                tmptemp = tempvaltemp;
                tempvaltemp = tpi.GetValue(tempvaltemp, null);
                // A missing intermediate is created from the property's declared type and stored
                // on its holder before the walk goes on.
                if (tempvaltemp == null)
                {
                    tempvaltemp = NewObject(valtype);

                    valtype = tempvaltemp.GetType();

                    tpi.SetValue(tmptemp, tempvaltemp, null);
                }
                else valtype = tempvaltemp.GetType();

                // The next property is looked up on the runtime type of the intermediate, which
                // may be a subclass of the declared type.
                tempvalprop = tpi;
                tpi = valtype.GetProperty(subprop, BindingFlags.Instance |
                    BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy);
                if (tpi == null) throw new RSavedPropertyException("Неизвестный параметр " + subprop);
                tempval = valtype;
                valtype = tpi.PropertyType;
            }

            #region set ref properties

            // A null value for a bool property throws ArgumentNullException named after the
            // property; numbers such as 1 or 0 are accepted through Convert.ToBoolean.
            if (valtype == typeof(bool))
            {
                if (val == null) throw new ArgumentNullException(tpi.Name);
                bool bval = Convert.ToBoolean(val);
                val = bval;
            }
            else
            {
                // Non-bool values are converted to the declared type of the target property; null
                // is passed through unchanged.
                val = val == null ? null : RParamConverter.nvl(val, valtype);

                // tmptemp is non-null only when path had at least one segment, so this branch
                // covers only a path ending in ID on an RObject, for example Owner.ID. It never
                // covers a top-level ID property.
                if (tmptemp != null &&
                    tempval.IsSubclassOf(typeof(RObject)) && tpi.Name == IDNAME)
                {
                    bool isNew = false;
                    RObject rtemp = (RObject)tempvalprop.GetValue(tmptemp, null);
                    // The unboxing cast requires val to be a boxed decimal at this point.
                    decimal rtempval = (decimal)val;
                    // For example, an existing reference with ID 5 and a new value 7 differ, so
                    // the reference is replaced; ID 5 with value 5 keeps the current object.
                    if (rtemp.ID == 0 || rtempval == 0 || rtemp.ID != rtempval)
                    {
                        isNew = true;
                    }

                    long prtypid;
                    
                    // A null type id leaves the type check out and passes 0 to the factory. A
                    // given one must be a boxed long, and a TypeID that differs from it also
                    // forces a new object.
                    if (ptypid == null)
                        prtypid = 0;
                    else
                    {
                        prtypid = (long)ptypid;
                        if (rtemp.TypeID != prtypid)
                        {
                            isNew = true;
                        }
                    }

                    if (isNew)
                    {
                        // A zero ID builds the replacement from the existing object; otherwise the
                        // factory gets the ID, the type id and the intermediate's runtime type.
                        if (rtempval == 0)
                            tempvaltemp = RObject.CallFactory((IObject)rtemp);
                        else tempvaltemp = RObject.CallFactory(rtempval, prtypid, tempval);
                        tempvalprop.SetValue(tmptemp, tempvaltemp, null);
                    }

                    // The ID property itself is never written in this branch; the replaced or kept
                    // reference already carries the ID.
                    return;
                }
            }
            #endregion

            // All other cases write the converted value straight into the last property on the
            // last intermediate object.
            tpi.SetValue(tempvaltemp, val, null);
        }

        /// <summary>
        /// For an ID binding, the matching type id is read from the object's dynamic properties
        /// before the static SetValue is called.
        /// </summary>
        public void SetValue(object temp, object val)
        {
            object tval = null;
            if (IsIDProp)
            {
                try
                {
                    RBaseObject retemp = (RBaseObject)temp;
                    // For PropName "Owner" the key is "Owner.TypeID".
                    string TypeIdPropertyName = PropName + ".TypeID";
                    retemp.DynamicProperties.TryGetValue(TypeIdPropertyName, out tval);
                }
                catch (ArgumentException)
                { }
            }

            // If the key is absent or the lookup throws ArgumentException, tval stays null and the
            // static SetValue treats the type id as 0.
            SetValue(temp, val, ParInfo, Path, tval);
        }

        /// <summary>
        /// Compared with RefName in IsIDProp and with the property name in ChoiceParam's delete
        /// case; the SetValue ID branch compares it with the last property's name.
        /// </summary>
        public const string IDNAME = "ID";
        public const string TYPEIDNAME = "TypeID";

        private ROraParamDefinition _SavedPar;
        private ROraParamDefinition _LoadPar;
        private ROraParamDefinition _DeletePar;
        private ROraParamDefinition _SavedNewPar;
        private PropertyInfo _ParInfo;

        private DeclareType _DeclareTyp;

        private string _Path = "";

        private string _FullPropName;
        private int _Pathlen;
        private string _RefPath = "";
        private string _RefName = "";
        private string _PropName = "";
        public string PropName { get { return _PropName; } }

        /// <summary>
        /// Comparison for sorting. Entries with fewer path segments come first. Among entries with
        /// the same segment count, a longer Path string comes first. A null on either side counts
        /// as equal.
        /// </summary>
        public static int CompareByPath(RSavedPropertyAttribute a, RSavedPropertyAttribute b)
        {
            if (null == a || null == b)
            {
                return 0;
            }

            if (a._Pathlen == b._Pathlen)
            {
                if (a.Path.Length > b.Path.Length) return -1;
                if (a.Path.Length < b.Path.Length) return 1;
                return 0;
            }
            else
            {
                // For example, Pathlen 1 against Pathlen 2 gives -1, so the top-level property
                // sorts ahead of the nested one.
                if (a._Pathlen > b._Pathlen) return 1;
                return -1;
            }
        }
    }

    /// <summary>
    /// Определяет XML атрибут 
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Property, AllowMultiple = false)]
    public class RXmlSavedPropertyAttribute : RSavedPropertyAttribute
    {
        /// <summary>
        /// Конструктор класса RXmlSavedPropertyAttribute
        /// </summary>
        public RXmlSavedPropertyAttribute()
            : base("", xmlSavedName)
        {
            // An empty load name means no load parameter is created, so the load accessors cannot
            // be used on this attribute.
            SavedOraType = DbParameterType.OraXml;
            SavedDirection = System.Data.ParameterDirection.Input;
            // DeleteName must come before DeleteOraType, because that setter is what creates the
            // delete parameter.
            DeleteName = xmlSavedName;
            DeleteOraType = DbParameterType.OraXml;
        }

        /// <summary>
        /// One name is used for both the save and the delete parameter.
        /// </summary>
        private const string xmlSavedName = "p_Xml";
    }

    /// <summary>
    /// Placed on a class, several times if needed, with the target property given by name in
    /// propname instead of by the attribute's position.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RSavedClassPropertyAttribute : RSavedPropertyAttribute
    {
        private string _PropName;

        public RSavedClassPropertyAttribute(string loadname, string savedname, string path, string propname)
            : base(loadname, savedname, path)
        {
            _PropName = propname;
        }

        public RSavedClassPropertyAttribute(string loadname, string savedname, string propname)
            : this(loadname, savedname, null, propname)
        { }

        public RSavedClassPropertyAttribute(string loadname, string propname)
            : this(loadname, loadname, propname)
        {
        }

        /// <summary>
        /// Hides the base PropName, so read through a base RSavedPropertyAttribute reference this
        /// returns the path-derived name, not propname.
        /// </summary>
        public new string PropName
        {
            get { return _PropName; }
        }
    }

    /// <summary>
    /// Определяет атрибут Ref для свойства
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = false)]
    public class RRefIDPropertyAttribute : RSavedPropertyAttribute
    {
        /// <summary>
        /// Конструктор класса RRefIDPropertyAttribute
        /// </summary>
        /// <param name="loadname">имя параметра для загрузки БО</param>
        /// <param name="savedname">имя параметра для сохранения БО</param>
        public RRefIDPropertyAttribute(string loadname, string savedname)
            : base(loadname, savedname, IDNAME)
        {
        }

        /// <summary>
        /// Конструктор класса RRefIDPropertyAttribute
        /// </summary>
        /// <param name="paramname">имя параметра для загрузки и сохранения БО</param>
        public RRefIDPropertyAttribute(string paramname)
            : this(paramname, paramname)
        {}
    }

    /// <summary>
    /// Определяет атрибут Ref для свойства
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = false)]
    public class RRefTypeIDPropertyAttribute : RSavedPropertyAttribute
    {
        /// <summary>
        /// Конструктор класса RRefTypeIDPropertyAttribute
        /// </summary>
        /// <param name="loadname">имя параметра для загрузки БО</param>
        /// <param name="savedname">имя параметра для сохранения БО</param>
        public RRefTypeIDPropertyAttribute(string loadname, string savedname)
            : base(loadname, savedname, TYPEIDNAME)
        {
        }

        /// <summary>
        /// Конструктор класса RRefTypeIDPropertyAttribute
        /// </summary>
        /// <param name="paramname">имя параметра для загрузки и сохранения БО</param>
        public RRefTypeIDPropertyAttribute(string paramname)
            : this(paramname, paramname)
        {  }
    }
}
