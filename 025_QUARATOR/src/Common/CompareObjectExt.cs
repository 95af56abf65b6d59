/*
 * Compares and merges business objects property by property using reflection and attribute
 * markers, and shows text differences in an external compare tool. A property takes part when it
 * carries RSavedProperty or RCompare, or when a class-level RSavedClassProperty names it.
 * LoadedCollection properties are handled as lists of child objects. Compare feeds CompareValue
 * and CompareCollection, which build an RCompareResalt tree. SimpleMerge copies values from the
 * other object and rebuilds lists using GetConstuctorParam. ShowXmlDifference and ShowDifference
 * write text to temp files and pass them to StartWinMerge, which uses the tool path cached by
 * FileComparatorPath.
 */
#region using

using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using QUARATOR.Business.Core;
using QUARATOR.Collection;
using QUARATOR.Configuration.Core;
using QUARATOR.Core;
using QUARATOR.Unity.Core;
using QUARATOR.ViewModel.Core;
using Microsoft.Win32;
using System.Text.RegularExpressions;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.ComponentModel;
using System.Xml;


#endregion

namespace QUARATOR.Common
{
    public static class CompareObjectExt
    {
        /// <summary>
        /// Cached executable path of the external compare tool. It stays null until
        /// FileComparatorPath finds an existing file, and after that the lookup is not repeated.
        /// </summary>
        private static string _fileComparatorPath;

        /// <summary>
        /// Returns the DisplayName attribute text when the property declares one directly,
        /// otherwise the property's own name. Inherited attributes are not searched. The result
        /// labels entries in the comparison result.
        /// </summary>
        private static string getDisplayName(PropertyInfo propertyInfo)
        {
            string name = propertyInfo.Name;
            var dn = propertyInfo.GetCustomAttributes(typeof(DisplayNameAttribute), false);
            if (dn.Length > 0)
            {
                name = (dn[0] as DisplayNameAttribute).DisplayName;
            }
            return name;
        }
        /// <summary>
        /// Records one simple property as an RCompareResaltSimpleProp entry whatever its values
        /// are, so equality is not decided here. A null otherObject gives a null other value, which
        /// is how a visualization comparison against nothing still lists every property.
        /// </summary>
        public static void CompareValue(IComparableObject rBaseObject, QUARATOR.Business.Core.IComparableObject otherObject, RCompareResalt compareResalt,
          string propertyName, bool preserved, string name)
        {
            object objval = GetProperty(rBaseObject, propertyName);
            object otherval = null;
            if (otherObject != null)
                otherval = GetProperty(otherObject, propertyName);
            compareResalt.DifList.Add(
              new RCompareResaltSimpleProp(propertyName, objval, otherval, preserved, name));


        }

        /// <summary>
        /// Reads the property, including non-public ones. A read failure is logged and the error
        /// text itself becomes the value, so one failing getter shows up as a difference instead of
        /// stopping the whole comparison.
        /// </summary>
        private static object GetProperty(object rBaseObject, string propertyName)
        {
            object obje = null;

            try
            {
                obje = rBaseObject.GetObjectSubItem(propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            catch (Exception ex)
            {
                string errs = "Сравнение :объект=" + rBaseObject.GetType().Name + " Ошибка получения свойства " + propertyName;
                REnvironment.Current.Protocol.PutExceptionMessage(new Exception(errs, ex));
                obje = errs;
            }

            return obje;
        }
        /// <summary>
        /// Builds a result named after the object's type. With a null otherObj and
        /// forVisualizationComparation false, the result is returned with no entries. With the flag
        /// set, every property is compared against null values. Both objects must have exactly the
        /// same runtime type, so a subtype counts as different and throws.
        /// </summary>
        public static RCompareResalt Compare(this QUARATOR.Business.Core.IComparableObject obj, QUARATOR.Business.Core.IComparableObject otherObj, IList<string> ignoreNames, bool forVisualizationComparation)
        {
            var ret = new RCompareResalt(obj.GetType().Name, obj, otherObj, null);
            if (otherObj != null || forVisualizationComparation)
            {
                if (otherObj != null && otherObj.GetType() != obj.GetType())
                {
                    throw new RGeneralException(string.Format("Нельзя сравнивать объекты разных типов {0} и {1}", otherObj.GetType(), obj.GetType()));
                }

                // Non-public properties are included, so attributes on private properties take
                // part too.
                PropertyInfo[] propinfo = obj.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                int compailed = 0;
                foreach (PropertyInfo pi in propinfo)
                {
                    try
                    {
                        bool compailedAttr = false;
                        if (pi != null)
                        {
                            // A name in ignoreNames skips the property entirely, including its
                            // collection handling.
                            if (ignoreNames != null && ignoreNames.Contains(pi.Name))
                                continue;
                            var preserved = false;
                            // PreserveValueOnReload only marks the entry as preserved. It does not
                            // keep the property out of the comparison.
                            var aPreserveValueOnReload = pi.GetCustomAttributes(typeof(PreserveValueOnReloadAttribute), false);
                            if (aPreserveValueOnReload.Length > 0)
                            {
                                preserved = true;
                            }
                            var aRSavedProperty = pi.GetCustomAttributes(typeof(RSavedPropertyAttribute), false);
                            if (aRSavedProperty.Length > 0)
                            {
                                string name = getDisplayName(pi);
                                CompareValue(obj, otherObj, ret, pi.Name, preserved, name);
                                compailedAttr = true;
                            }
                            else
                            {
                                var aRCompare = pi.GetCustomAttributes(typeof(RCompareAttribute), false);
                                if (aRCompare.Length > 0)
                                {
                                    string name = getDisplayName(pi);
                                    CompareValue(obj, otherObj, ret, pi.Name, preserved, name);
                                    compailedAttr = true;
                                }
                            }

                            if (!compailedAttr)
                            {
                                // The class-level list is checked only for properties without
                                // their own marker. If several class attributes name the same
                                // property, it is recorded once per matching attribute.
                                var ClassProperty = obj.GetType().GetCustomAttributes(typeof(RSavedClassPropertyAttribute), true);
                                foreach (RSavedClassPropertyAttribute item in ClassProperty)
                                {
                                    if (pi.Name == item.PropName)
                                    {
                                        string name = getDisplayName(pi);
                                        CompareValue(obj, otherObj, ret, pi.Name, preserved, name);
                                        compailedAttr = true;
                                    }
                                }
                            }
                            if (!compailedAttr)
                            {
                                // Collections are compared only when no simple-value rule matched.
                                // Each LoadedCollection attribute on the property produces its own
                                // collection comparison.
                                var loadedColl = pi.GetCustomAttributes(typeof(LoadedCollectionAttribute), false);
                                foreach (LoadedCollectionAttribute lca in loadedColl)
                                {
                                    CompareCollection(obj, ret, otherObj, pi.Name, preserved, forVisualizationComparation, lca.Name);

                                }
                            }
                            compailed++;
                        }



                    }
                    catch (Exception ex)
                    {
                        // A failure on any property is rethrown with that property's name, and the
                        // comparison stops at the first such failure.
                        throw new Exception("Oшибка сравнения свойства\"" + pi.Name + "\" ", ex);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Compares the list behind propertyName on both objects and appends a nested
        /// RCompareResalt to compareResaltBase. allValues carries forVisualizationComparation.
        /// Example: the base has 3 items and the other side is null, so a lite entry "file==null
        /// base.Count=3" goes straight into compareResaltBase, followed by the still-empty nested
        /// result.
        /// </summary>
        private static void CompareCollection(QUARATOR.Business.Core.IComparableObject bo, RCompareResalt compareResaltBase, QUARATOR.Business.Core.IComparableObject otherObject, string propertyName, bool preserved, bool allValues, string name)
        {
            var ret = new RCompareResalt(propertyName, bo, otherObject, name);
            IList bocoll = bo.GetObjectSubItem(propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) as IList;
            // A null otherObject is treated as a null collection on the other side.
            IList othercoll = otherObject == null ? null : otherObject.GetObjectSubItem(propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) as IList;
            // Nothing is added when both lists are null, or when one is empty and the other is
            // null or empty.
            if (bocoll == null && othercoll == null)
                return;
            if ((bocoll != null && bocoll.Count == 0 && othercoll == null)
              || (      bocoll == null && othercoll != null && othercoll.Count == 0     )
              ||
              (bocoll != null && othercoll != null && bocoll.Count == 0 && othercoll.Count == 0)
              )
                return;
            // Exactly one side is null and the other is non-empty, so only the count is reported
            // and no items are compared.
            if ((bocoll != null && bocoll.Count > 0 && othercoll == null)
              ||
              (     bocoll == null && othercoll != null && othercoll.Count > 0)
            )
            {
                string objcols = "";
                if (bocoll == null)
                    objcols = "base==null file.Count=" + othercoll.Count;
                else
                    objcols = "file==null base.Count=" + bocoll.Count;
                compareResaltBase.DifList.Add(
                  new RCompareResultLite(propertyName, bocoll, othercoll, preserved, name, string.Format("{0} {1}", propertyName, objcols)));
            }
            else if (bocoll.Count != othercoll.Count && allValues == false)
            {
                // Outside visualization mode, differing counts become a single count entry, such
                // as "Items base.Count=2 file.Count=5", without an item-by-item comparison.
                ret.DifList.Add(new RCompareResultLite(propertyName, bocoll, othercoll, preserved, name, string.Format("{0} base.Count={1} file.Count={2}", propertyName, bocoll.Count, othercoll.Count)));
                bool eb = ret.AreEqual;
                
            }
            else
            {
                // Reached when both lists exist and either the counts match or allValues is set.
                // In visualization mode, lists of different sizes are still compared item by item.
                EnumerableExtensions.CompareCollection(ret, propertyName, bocoll, othercoll, allValues, name);
            }
            // Every case that did not return adds the nested result. This includes the
            // one-side-null case, which also added a lite entry above.
            compareResaltBase.DifList.Add(ret);
        }

        /// <summary>
        /// Merges the two lists only when both exist. A null otherObject yields a null list through
        /// GetObjectSubItem, so nothing changes.
        /// </summary>
        private static void MergeCollection(QUARATOR.Business.Core.IComparableObject bo, QUARATOR.Business.Core.IComparableObject otherObject, string propertyName, MergeMode merge)
        {
            IList bocoll = bo.GetObjectSubItem(propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) as IList;
            IList othercoll = otherObject.GetObjectSubItem(propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) as IList;
            if (bocoll == null && othercoll == null)
                return;
            if (bocoll != null && othercoll != null)
            {

                bocoll.MergeCollection(othercoll, merge);

            }


        }

        /// <summary>
        /// Простое слияние объектов
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="otherObj"></param>
        /// <param name="ignoreNames"></param>
        public static void SimpleMerge(this QUARATOR.Business.Core.IComparableObject obj, QUARATOR.Business.Core.IComparableObject otherObj, IList<string> ignoreNames, MergeMode mode)
        {
            // Copies attributed, writable properties from otherObj into obj under the same rules
            // Compare uses, and rebuilds LoadedCollection lists. Values are assigned as they are,
            // so a reference-type value ends up held by both objects.
            var bindingFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            // Class-level property names are read once for the whole loop, including those
            // declared on base classes.
            object[] ClassProperty = obj.GetType().GetCustomAttributes(typeof(RSavedClassPropertyAttribute), true);
            if (otherObj != null && otherObj.GetType() != obj.GetType())
            {
                throw new RGeneralException(string.Format("Нельзя объединять объекты разных типов {0} и {1}", otherObj.GetType(), obj.GetType()));
            }

            PropertyInfo[] propinfo = obj.GetType().GetProperties(bindingFlags);
            int compailed = 0;
            foreach (var pi in propinfo)
            {
                try
                {
                    bool comparAttr = false;
                    if (pi != null)
                    {
                        if (ignoreNames != null && ignoreNames.Contains(pi.Name))
                            continue;
                        var aPreserveValueOnReload = pi.GetCustomAttributes(typeof(PreserveValueOnReloadAttribute), false);
                        // In OnlyNewValue mode, properties marked PreserveValueOnReload keep their
                        // current value, collections included. Other modes overwrite them.
                        if (aPreserveValueOnReload.Length > 0 && mode == MergeMode.OnlyNewValue)
                            continue;
                        // The writable check guards only the value copy. A read-only collection
                        // property still reaches the collection branch below, because its list is
                        // changed in place.
                        if (pi.CanWrite)
                        {
                            var aRSavedProperty = pi.GetCustomAttributes(typeof(RSavedPropertyAttribute), false);
                            if (aRSavedProperty.Length > 0)
                            {
                                SetValue(obj, otherObj, pi, bindingFlags);
                                comparAttr = true;
                            }
                            else
                            {
                                var aRCompare = pi.GetCustomAttributes(typeof(RCompareAttribute), false);
                                if (aRCompare.Length > 0)
                                {
                                    SetValue(obj, otherObj, pi, bindingFlags);
                                    comparAttr = true;
                                }
                            }
                            if (!comparAttr)
                            {
                                foreach (RSavedClassPropertyAttribute item in ClassProperty)
                                {
                                    if (pi.Name == item.PropName)
                                    {
                                        SetValue(obj, otherObj, pi, bindingFlags);
                                        comparAttr = true;
                                    }
                                }
                            }
                        }

                        if (!comparAttr)
                        {
                            var loadedColl = pi.GetCustomAttributes(typeof(LoadedCollectionAttribute), false);
                            if (loadedColl.Length > 0)
                            {
                                // Only the first LoadedCollection attribute is used, whereas
                                // Compare handles each one.
                                var lca = loadedColl[0] as LoadedCollectionAttribute;
                                if (lca.DisableLoadFromXml)
                                    continue;
                                IList bocoll = pi.GetValue(obj, null) as IList;
                                IList othercoll = pi.GetValue(otherObj, null) as IList;
                                if (bocoll != null)
                                {
                                    // Existing items are not removed; they are flagged Deleted,
                                    // and a fresh copy of every item in the other list is
                                    // appended. Items must be RBaseObject, or the cast in the loop
                                    // throws.
                                    foreach (RBaseObject item in bocoll)
                                        item.Deleted = true;
                                    if (othercoll != null)
                                    {
                                        Type baseobjType = null;
                                        object[] constructorParam = null;
                                        MethodInfo mi = null;
                                        // The item type, constructor arguments and factory method
                                        // are resolved once for the whole list.
                                        lca.GetConstuctorParam(obj, othercoll, out baseobjType, out constructorParam, out mi);
                                        foreach (RBaseObject otheritem in othercoll)
                                        {
                                            RBaseObject baseobjitem = null;
                                            // When no type could be resolved in advance, the first
                                            // item's type is used and then kept for every
                                            // following item.
                                            if (baseobjType == null)
                                                baseobjType = otheritem.GetType();
                                            // Items are built in one of three ways. If a factory
                                            // method exists, it is always used and receives the
                                            // other item's XML. Otherwise a constructor is called
                                            // with the attribute's arguments when there are any,
                                            // or the parameterless constructor when there are
                                            // none.
                                            if (baseobjType != null && constructorParam != null && mi == null)
                                            {
                                                baseobjitem =
                                                  baseobjType.GetInstance(constructorParam) as RBaseObject;
                                            }
                                            else
                                            {
                                                if (mi != null)
                                                {
                                                    XmlNode xn = otheritem.AppendToXML(null);
                                                    baseobjitem = mi.Invoke(obj, new Object[] { xn }) as RBaseObject;
                                                }
                                                else if (baseobjType != null && constructorParam == null)
                                                    baseobjitem = baseobjType.GetInstance() as RBaseObject;
                                            }
                                            if (baseobjitem == null)
                                                throw new Exception("класс "
                                                  + obj.GetType().Name + " Не удалось получить элемент коллекции типа" + baseobjType);
                                            // The new item is flagged New and its dynamic
                                            // properties are saved before the recursive merge
                                            // copies the other item's values into it.
                                            baseobjitem.New = true;
                                            baseobjitem.SaveDinProp();
                                            baseobjitem.Merge(otheritem, mode);
                                            bocoll.Add(baseobjitem);
                                        }
                                    }
                                }

                            }
                        }
                        compailed++;
                    }


                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show("Oшибка установки свойства\"" + pi.Name + "\" " + ex);
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Resolves how to build collection items. It looks up the named factory method on obj's
        /// type (public or not), takes the item type from the attribute or else from the source
        /// list's IEnumerable&lt;T&gt; argument, and takes constructor arguments from the
        /// attribute. It throws when neither a type nor a method is found.
        /// </summary>
        public static void GetConstuctorParam(this LoadedCollectionAttribute lca, IComparableObject obj, IList sourceColl, out System.Type baseobjType, out object[] constructorParam, out MethodInfo mi)
        {
            var objType = obj.GetType();
            mi = null;
            baseobjType = null;
            constructorParam = null;
            if (lca.ItemConstructorMetodName != null)
                mi = objType.GetMethod(lca.ItemConstructorMetodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            baseobjType = lca.ItemType;
            if (lca.ItemType == null)
                baseobjType = XMLHelper.GetGenericType(sourceColl);
            constructorParam = lca.GetConstructorParam(obj) as object[];
            if (baseobjType == null && mi == null)
                throw new Exception("Не удалось получить тип item " + sourceColl.GetType().Name);
            // An interface type is replaced by the concrete type of an instance resolved from
            // ServiceLocator, so that a constructor can be called on it. A resolution failure is
            // rethrown naming the interface.
            if (baseobjType != null && baseobjType.IsInterface)
            {
                try
                {
                    var pObj = ServiceLocator.Instance.Resolve(baseobjType);
                    baseobjType = pObj.GetType();
                }
                catch
                {
                    throw new Exception("Не удалось получить тип item по интерфейсу " + baseobjType);
                }
            }
        }

        /// <summary>
        /// Reads the property from otherObj and writes it to obj through the same PropertyInfo,
        /// which relies on both objects sharing one type.
        /// </summary>
        private static void SetValue(QUARATOR.Business.Core.IComparableObject obj, QUARATOR.Business.Core.IComparableObject otherObj, PropertyInfo propertyInfo, BindingFlags bindingFlags)
        {
            object value = propertyInfo.GetValue(otherObj, bindingFlags, null, null, null);
            propertyInfo.SetValue(obj, value, bindingFlags, null, null, null);
        }


        /// <summary>
        /// Identical raw strings return true without formatting unless showEqual is set. Otherwise
        /// both strings are reformatted, text matching reg is removed from both, and ShowDifference
        /// decides. Differences that formatting or reg remove therefore count as equal and open no
        /// tool.
        /// </summary>
        public static bool ShowXmlDifference(string testedObjectXml, string xmlObjectFromXml, Regex reg = null, bool showEqual = false)
        {
            if (showEqual || testedObjectXml != xmlObjectFromXml)
            {
                testedObjectXml = XMLHelper.FormatXml(testedObjectXml);
                xmlObjectFromXml = XMLHelper.FormatXml(xmlObjectFromXml);
                if (reg != null)
                {
                    testedObjectXml = reg.Replace(testedObjectXml, string.Empty);
                    xmlObjectFromXml = reg.Replace(xmlObjectFromXml, string.Empty);
                }
                return ShowDifference(testedObjectXml, xmlObjectFromXml, showEqual);

            }
            // Reached only for equal raw strings without showEqual, so this returns true.
            return testedObjectXml == xmlObjectFromXml;
        }

        /// <summary>
        /// When the strings differ or showEqual is set, writes each one to its own new temp file as
        /// UTF-8 and opens both in the compare tool. The return value is plain string equality,
        /// whether or not a tool was found.
        /// </summary>
        public static bool ShowDifference(string testedObjectString, string comparedObjectString, bool showEqual = false)
        {


            if (showEqual || testedObjectString != comparedObjectString)
            {
                string ftrue = Path.GetTempFileName();
                File.WriteAllText(ftrue, testedObjectString, Encoding.UTF8);
                string coretrue = Path.GetTempFileName();
                File.WriteAllText(coretrue, comparedObjectString, Encoding.UTF8);
                StartWinMerge(ftrue, coretrue);
            }

            return testedObjectString == comparedObjectString;
        }

        /// <summary>
        /// The tool path and both file paths are quoted so that spaces survive. When no tool path
        /// is known, nothing is started and no error is raised.
        /// </summary>
        public static void StartWinMerge(string filename1, string filename2)
        {
            object obj = FileComparatorPath();
            if (obj != null)
            {
                Process.Start("\"" + obj + "\"", "\"" + filename1 + "\" \"" + filename2 + "\"");
               
            }
        }

        /// <summary>
        /// Set after a lookup exception, so later calls skip the lookup and keep returning null.
        /// </summary>
        private static bool _err = false;
        /// <summary>
        /// A configured CompareToolPath entry is used if that file exists. Otherwise the executable
        /// path stored in the registry under HKEY_LOCAL_MACHINE is used if that file exists. If
        /// neither is found and no error occurred, nothing is cached and the lookup runs again on
        /// the next call.
        /// </summary>
        public static string FileComparatorPath()
        {
            if (_fileComparatorPath == null && !_err)
            {
                try
                {


                    RApplicationDirectoriesSection sect = RConfigurationManager.Instance.GetApplicationDirectoriesSection();
                    RDirectoryConfigurationElement direl = null;
                    if (sect != null)
                    {
                        direl = sect.Directories["CompareToolPath"];
                    }
                    if (direl != null && direl.Path != null)
                    {
                        if (File.Exists(direl.Path))
                        {
                            _fileComparatorPath = direl.Path;
                        }
                    }
                    if (_fileComparatorPath == null)
                    {
                        object o = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Thingamahoochie\WinMerge", "Executable", null);
                        if (o != null && File.Exists(o.ToString()))
                        {
                            _fileComparatorPath = o.ToString();
                        }
                    }
                }
                catch (Exception ex)
                {
                    REnvironment.Current.Protocol.PutExceptionMessage(ex);
                    _err = true;
                }
            }
            return _fileComparatorPath;
        }


    }
}
