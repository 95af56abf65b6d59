/*
 * Exposes a sequence of named values as dynamic properties, so each value can be read and written
 * by name, for example through data binding. Member names come from GetValidName applied to each
 * raw name, while lookups accept either the raw name or the converted one. Writes convert the
 * incoming value to a target type, taken from an optional type list or else from the current
 * value, and then raise PropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.Linq;
using QUARATOR.Core;

using QUARATOR.Common;
using QUARATOR.Business.Core;

namespace QUARATOR.TypeManager.Report {

    public class RDynamicObject : DynamicObject, INotifyPropertyChanged {

        private IEnumerable<INamedValue> _properties;
        /// <summary>
        /// Target types by position, used only when its count equals the number of properties.
        /// </summary>
        List<Type> _types;
        /// <summary>
        /// Converted member names, built on the first GetDynamicMemberNames call and reused
        /// afterwards.
        /// </summary>
        List<String> _nams;

        public RDynamicObject(IEnumerable<INamedValue> properties) { _properties = properties; }                

        /// <summary>
        /// Positions in types must line up with the order of the properties.
        /// </summary>
        public void SetRDynamicObjectPropertyList(IEnumerable<INamedValue> properties, List<Type> types) {            
            _properties = properties;
            _types = types;            
        }

        public override IEnumerable<String> GetDynamicMemberNames() {
            if (_nams == null) {
                _nams = new List<string>();
                foreach (INamedValue inv in _properties)
                    _nams.Add(inv.Name.GetValidName());
            }
            return _nams;
        }        

        /// <summary>
        /// A true result with a null value means the name exists but its value is null.
        /// </summary>
        public override Boolean TryGetMember(GetMemberBinder binder, out object result) {
            if (ContatnsName(binder.Name)) {                
                result = getValue(binder.Name);                
                return true;
            } else {
                result = null;
                return false;
            }
        }

        public override Boolean TrySetMember(SetMemberBinder binder, object val) {
            int i = 0;
            foreach (INamedValue inv in _properties) {
                // Raw or listed names match exactly and case-sensitively, and with duplicate names
                // only the first field is set.
                if (inv.Name == binder.Name || inv.Name.GetValidName() == binder.Name) {
                    try {
                        Type t = GetPropType(i, inv.Value);
                        // If conversion or assignment throws, the value stays as it was and no
                        // event is raised, but true is still returned.
                        inv.Value = Convert.ChangeType(val, t);
                        OnPropertyChanged(binder.Name);
                    }
                    catch { }
                    return true;
                }                
                i++;
            }            
            return false;
        }

        /// <summary>
        /// With 3 properties and 3 types, index 1 yields _types[1]; otherwise the current value's
        /// runtime type is used, or String when the value is null.
        /// </summary>
        private Type GetPropType(int i, object p) {
            if (_types != null && _types.Count == _properties.Count())
                return _types[i];
            else
                return p != null ? p.GetType() : typeof(String);
        }

        protected virtual void OnPropertyChanged(String propertyName) {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void RaisePropertyChanged(String propertyName) { OnPropertyChanged(propertyName); }

        /// <summary>
        /// Raises the event once per property using raw names, not converted names.
        /// </summary>
        public void RiseAllPropertyChanged() {
            foreach (INamedValue item in _properties)
                OnPropertyChanged(item.Name);
        }
        /// <summary>
        /// Matches the same way as getValue: exact and case-sensitive on the raw or converted name.
        /// </summary>
        private Boolean ContatnsName(String name) {
            foreach (INamedValue inv in _properties)
                if (inv.Name == name || inv.Name.GetValidName() == name)
                    return true;
            return false;
        }

        private Object getValue(String name) {
            foreach (INamedValue inv in _properties)
                if (inv.Name == name || inv.Name.GetValidName() == name)
                    return inv.Value;
            return null;
        }

        public Boolean typesOk { get; set; }
    }
}
