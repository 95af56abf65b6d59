/*
 * Builds, by reflection, a list that pairs column names with the properties carrying
 * RSavedPropertyAttribute. GetMappedSaveablePropertiesList first reads the properties declared on
 * Type itself. It then fills a fresh list for Type.BaseType and appends it, so a class's entries
 * come before those of its ancestors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using QUARATOR.Common;

namespace QUARATOR.Card.Service
{
    public class MappedSaveableFieldProperty
    {
        public String FieldName;
        public PropertyInfo PropInfo;

        public MappedSaveableFieldProperty(String pFieldName, PropertyInfo pPropInfo)
        {
            FieldName = pFieldName;
            PropInfo = pPropInfo;
        }
    }

    public class MappedSaveablePropertiesList : List<MappedSaveableFieldProperty>
    {
        private Type _type;

        public Type Type
        {
            get { return _type; }
            set { _type = value; }
        }

        public MappedSaveablePropertiesList(Type type)
        {
            Type = type;
        }

        /// <summary>
        /// Get List Mapped Saveable Properties
        /// </summary>
        public void GetMappedSaveablePropertiesList()
        {
            if (Type != null)
            {
                // DeclaredOnly keeps inherited properties out of this pass. They arrive from the
                // base-type pass below instead.
                PropertyInfo[] myPropertyInfo = Type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                for (int i = 0; i < myPropertyInfo.Length; i++)
                {
                    IList<CustomAttributeData> attributes = CustomAttributeData.GetCustomAttributes(myPropertyInfo[i]);
                    // Used only to test whether the attribute is present; the column name is read
                    // from CustomAttributeData, which exposes the constructor arguments.
                    object[] attrRes = myPropertyInfo[i].GetCustomAttributes(typeof(RSavedPropertyAttribute), false);
                    if (attrRes.Length > 0)
                    {
                        foreach (CustomAttributeData a in attributes)
                        {
                            if (a.Constructor.DeclaringType == typeof(RSavedPropertyAttribute))
                            {
                                // Only the first constructor argument is examined, because both
                                // branches break. An array argument arrives as a
                                // ReadOnlyCollection and is skipped. Any other value is cast to
                                // String, which throws if it is not one.
                                foreach (CustomAttributeTypedArgument var in a.ConstructorArguments)
                                {
                                    if (var.Value.GetType() == typeof(System.Collections.ObjectModel.ReadOnlyCollection<CustomAttributeTypedArgument>))
                                        break;
                                    else
                                    {
                                        MappedSaveableFieldProperty propInfo = new MappedSaveableFieldProperty(((String)(var.Value)), myPropertyInfo[i]);
                                        // Each RSavedProperty attribute gives one entry. For
                                        // example, COTA in RCardTransactionCardPayments gives
                                        // N21COTA and N21OTCC, and OTCC adds a second N21OTCC
                                        // entry.
                                        this.Add(propInfo);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                {
                    // The recursion stops at a type with no base, such as Object. The list is
                    // never cleared, so a second call appends every entry again.
                    if (Type.BaseType != null)
                    {
                        MappedSaveablePropertiesList listBase = new MappedSaveablePropertiesList(Type.BaseType);
                        listBase.GetMappedSaveablePropertiesList();
                        this.AddRange(listBase);
                    }
                }
            }
        }
    }
}
