/*
 * Keeps validation messages for a data-bound object, grouped by property name, and exposes them
 * through IDataErrorInfo. AddError and RemoveError change a lazily created dictionary of
 * RErrorCollection entries and raise change notifications, so that bindings reread the Error
 * property and the indexer. TestField builds on them, adding or clearing a "Unique" error
 * depending on whether a value repeats in a collection.
 */
namespace QUARATOR.TypeManager
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using QUARATOR.Business.TypeManager.Report;
    using QUARATOR.Common;
    using QUARATOR.Core;

    /// <summary>
    /// Простые объекты
    /// </summary>
    public class RSimpleObject : ObservableObject, IDataErrorInfo
    {

        Dictionary<string, RErrorCollection> _errorsDictionry;
        /// <summary>
        /// Created on first read, so every member can use it without a null check.
        /// </summary>
        internal Dictionary<string, RErrorCollection> errorsDictionry
        {
            get
            {
                if (_errorsDictionry == null)
                    _errorsDictionry = new Dictionary<string, RErrorCollection>();
                return _errorsDictionry;
            }
        }

        public void AddError(string PropertyName, string code, bool IsError, string Text)
        {
            // The error text records this object's runtime type name; its own property name is
            // left empty because the dictionary key carries it.
            RErrorData edata = new RErrorData(code, IsError, Text, propertyName: System.String.Empty, typeName: GetType().Name);
            if (errorsDictionry.ContainsKey(PropertyName))
            {
                RErrorCollection erl = errorsDictionry[PropertyName];
                RError er = erl.GetErrorByCode(edata.Code);
                if (er == null)
                {
                    erl.Add(edata);
                }
                else
                {
                    er = edata;
                }
            }
            else
            {
                // Change notifications are raised only when the property had no errors yet; adding
                // a code to an existing collection raises none.
                errorsDictionry.Add(PropertyName, new RErrorCollection(edata));
                NotifyPropertyChanged("Error");
                NotifyPropertyChanged(PropertyName);
            }
        }

        public void AddError(string PropertyName, bool IsError, RError error)
        {
            if (errorsDictionry.ContainsKey(PropertyName))
            {
                RErrorCollection erl = errorsDictionry[PropertyName];
                // Errors are matched by code, so each property holds at most one error per code
                // that goes through this path.
                RError er = erl.GetErrorByCode(error.Code);
                if (er == null)
                {
                    erl.Add(error);
                }
                else
                {
                    er = error;
                }
            }
            else
            {
                errorsDictionry.Add(PropertyName, new RErrorCollection(error));
                NotifyPropertyChanged("Error");
                NotifyPropertyChanged(PropertyName);
            }
        }

        public void RemoveError(string PropertyName, string code)
        {
            if (errorsDictionry.ContainsKey(PropertyName))
            {
                RErrorCollection erl = errorsDictionry[PropertyName];
                RError er = erl.GetErrorByCode(code);
                if (er == null)
                    return;
                erl.Remove(er);
                // An emptied collection drops its key, so Error and the indexer stop reporting
                // that property.
                if (erl.Count == 0)
                    errorsDictionry.Remove(PropertyName);

                NotifyPropertyChanged(PropertyName);
                NotifyPropertyChanged("Error");
            }
        }

        /// <summary>
        /// Clears every code for the property at once, and notifies only if something was stored.
        /// </summary>
        public void RemoveError(string PropertyName)
        {
            if (errorsDictionry.ContainsKey(PropertyName))
            {
                errorsDictionry.Remove(PropertyName);
                NotifyPropertyChanged(PropertyName);
                NotifyPropertyChanged("Error");
            }
        }

        #region IDataErrorInfo Members
        public string Error
        {
            get
            {
                string returnvalue = System.String.Empty;
                // Each property with errors gives one line, "Свойство \"Name\" " plus its
                // collection text; with no errors the result is empty.
                foreach (string PropertyName in errorsDictionry.Keys)
                {
                    returnvalue += "Свойство \"" + PropertyName + "\" " + errorsDictionry[PropertyName].GetErrorText() + System.Environment.NewLine;
                }
                return returnvalue;
            }
        }

        public string this[string propertyName]
        {
            get
            {
                if (errorsDictionry.ContainsKey(propertyName))
                {
                    bool IsError;
                    // When HasError returns false the same text gets the suffix "$W" appended,
                    // which keeps such entries apart from real errors.
                    if (errorsDictionry[propertyName].HasError(out IsError))
                        return errorsDictionry[propertyName].GetErrorText();
                    else
                        return errorsDictionry[propertyName].GetErrorText() + "$W";
                }
                else
                    return System.String.Empty;
            }
        }
        #endregion

        /// <summary>
        /// Reads the property named searhName from each item by reflection and compares it as a
        /// string with val. For example, val "A" against items holding "A" and "B" matches the
        /// first item and adds the "Unique" error with message. Empty or null values never count as
        /// repeats, and a null Collection always clears the error.
        /// </summary>
        public virtual void TestField(string fieldName, string searhName, System.Collections.IList Collection, string val, string message)
        {
            bool unicar = true;
            if (Collection != null)
                foreach (object ob in Collection)
                {
                    System.Reflection.PropertyInfo prop = ob.GetType().GetProperty(searhName);
                    System.Reflection.MethodInfo getMethod = prop.GetGetMethod();
                    object obval = getMethod.Invoke(ob, null);
                    if (!string.IsNullOrEmpty(val) && !string.IsNullOrEmpty(obval as string) && val == obval.ToString())
                        unicar = false;
                }
            if (!unicar)
                AddError(fieldName, "Unique", true, message);
            else
                RemoveError(fieldName, "Unique");
        }
    }
}
