/*
 * Exposes metadata attributes of dynamic objects as System.ComponentModel property descriptors, so
 * data binding can read and write attribute values by property name. The abstract base looks up an
 * attribute's value through the component's IDynamicTypeDescriptor indexer and maps the
 * attribute's kind to a CLR property type. When the component carries a DataErrorInfoWrapper,
 * every read first clears the property's message, then validates and publishes at most one new
 * message. Three sealed subclasses keep one cached descriptor per attribute, named by system name,
 * short name or corrected identifier; a fourth returns the value's possible values.
 * ViewModelPropertyDescriptor wraps any descriptor and adds the same error-publishing read path,
 * except for IBaseObject components outside edit mode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.PossibleValues;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Core.Metadata.Reflection
{
    /// <summary>
    /// Marker attribute with no members; in this document it is applied to
    /// MaskedValueRestriction.InputMask.
    /// </summary>
    public class RValidatePropertyAttribute : Attribute
    {
        public RValidatePropertyAttribute() { }
    }

    /// <summary>
    /// Базовый класс для реализации динамических свойств объектов
    /// </summary>
    internal abstract class AttributePropertyDescriptor : PropertyDescriptor
    {

        /// <summary>
        /// The metadata attribute this descriptor stands for; it is the key for value lookup in
        /// GetValue and SetValue and the sole input to Equals and GetHashCode.
        /// </summary>
        private IAttribute m_Attribute;

        /// <summary>
        /// propName becomes the descriptor's Name, which is also the key under which validation
        /// messages are cleared and put in the wrapper.
        /// </summary>
        internal AttributePropertyDescriptor(IAttribute attribute, string propName)
            : base(propName, null)
        {
            m_Attribute = attribute;
        }

        public override bool CanResetValue(object component)
        {
            return false;
        }

        /// <summary>
        /// Equality ignores the name and the subclass: a short-name descriptor and a system-name
        /// descriptor for the same attribute compare equal. GetHashCode hashes the same attribute,
        /// so the two methods stay consistent for dictionary use.
        /// </summary>
        public override bool Equals(object other)
        {
            if (other is AttributePropertyDescriptor)
            {
                AttributePropertyDescriptor apd = (AttributePropertyDescriptor)other;
                return (apd.Attribute.Equals(this.Attribute));
            }
            else
            {
                return false;
            }
        }

        public override int GetHashCode()
        {
            return this.Attribute.GetHashCode();
        }

        /// <summary>
        /// Steps: clear this property's message, look up the value, unwrap it, validate it through
        /// the attribute, and publish the first message. Validation and publishing happen only when
        /// the component is an RValidateableObject with a non-null wrapper.
        /// </summary>
        public override object GetValue(object component)
        {
            object result = null;

            // Пока трактую так, - объект валидируемый - 
            // значит сидит в гриде и его можно (нужно) валидировать -
            // публикуя ошибки во враппере
            RValidateableObject validatableObject = component as RValidateableObject;
            // Context passed to TryCheckValue; when the component is not itself an
            // IObjectReference, the value's Owner is used instead.
            IObjectReference obj = component as IObjectReference;
            DataErrorInfoWrapper wrapper = null;
            // Если можем - очищаем ошибки по данному свойству
            if (validatableObject != null)
            {
                // Инсталлируем ошибки
                wrapper = validatableObject.DataErrorInfoWrapper;
                // Clearing before validating means a value that now passes leaves no stale message
                // from an earlier read.
                if (wrapper != null)
                    wrapper.ClearError(this.Name);
            }

            try
            {
                IDynamicTypeDescriptor dtd = component as IDynamicTypeDescriptor;
                // A component that is not an IDynamicTypeDescriptor, or an indexer result that is
                // not an AttributeValue, throws here. Inside the try block, that exception becomes
                // the property's message when a wrapper exists and is rethrown otherwise.
                AttributeValue value = (AttributeValue)dtd[this.Attribute];
                result = value;

                if (value != null)
                {
                    // Reading a value marks it visible as a side effect, the same as SetValue
                    // does.
                    value.IsVisible = true;
                    // Structure values are returned as the AttributeValue object itself; all other
                    // values are unwrapped to their Value. A null value yields a null result,
                    // which is still validated.
                    if (!(value is IAttributeStructureValue))
                        result = value.Value;
                    if (obj == null)
                        obj = value.Owner;
                }

                // Validation runs only with a wrapper, so components without one never have
                // TryCheckValue called on read.
                if (wrapper != null)
                {
                    // PropertyName в данном случае обязателен,
                    // если объект значение не содержит
                    IErrorCollection coll = this.Attribute.TryCheckValue(obj, result, value);
                    // Если ошибок, не предупреждений, - уведомляем
                    if (coll != null && coll.Count > 0)
                    {
                        // и только если есть ошибки - берем только ошибки
                        IErrorCollection onlyErrColl = coll.GetOnlyErrorsCollection;
                        // When the collection holds at least one real error, warnings are dropped;
                        // when it holds only warnings, they are kept.
                        if (onlyErrColl.Count > 0)
                            coll = onlyErrColl;
                        foreach (IError err in coll)
                        {
                            // Only the first message is published because of the break, and
                            // warnings get a "#" prefix. Example: a single warning "W" publishes
                            // "#W"; a warning "W" plus an error "E" publishes "E".
                            wrapper.PutError(this.Name, err.IsWarning ? ("#" + err.Text) : err.Text);
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // With a wrapper, the exception text becomes the property's message and is logged
                // to the protocol. The method then returns whatever result held before the
                // failure, which is null if the lookup itself failed. Without a wrapper the
                // exception propagates.
                if (wrapper != null)
                {
                    wrapper.PutError(this.Name, e.Message);
                    REnvironment.Current.Protocol.PutExceptionMessage(e);
                }
                else
                    throw;
            }

            return result;
        }

        public override void ResetValue(object component)
        {
            // Consistent with CanResetValue returning false, so callers honouring that never reach
            // this.
            throw new InvalidOperationException();
        }

        public override void SetValue(object component, object value)
        {
            // Если мы дошли сюда, то, пожалуй считаем, что надо, чтобы
            // атрибут обязательно отображался
            IDynamicTypeDescriptor tdesc = component as IDynamicTypeDescriptor;
            // No validation happens on write; the attribute is marked visible and Value assigned.
            // Messages are refreshed only on the next GetValue.
            AttributeValue attrib = (AttributeValue)tdesc[this.Attribute];
            attrib.IsVisible = true;
            // Устанавливаем значение
            attrib.Value = value;
        }

        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }

        /// <summary>
        /// Атрибуты этого свойства - по умолчанию добавляем атрибут для того, 
        /// чтобы при интерпретации свойств элемента массива формата нужно было 
        /// выводить только те, по которым определены атрибуты (то есть для универсальности)
        /// А полную информацию выводить по ViewColumn
        /// </summary>
        public override AttributeCollection Attributes
        {
            get
            {
                // Depends on PropertyType. For example, IEnumerable<string> is not assignable to
                // IList, so multi-valued string attributes without a C# realization do not get the
                // extra attribute. A realization property whose type implements IList does.
                if (typeof(IList).IsAssignableFrom(this.PropertyType))
                {
                    // Отключаем синхронизацию, так как это приводит к :
                    //  Executing a command or an event handler for command source 'System.Windows.Controls.TextBox' (DataContext type: 'QUARATOR.TypeManager.RAttribute') 
                    //  recursively. Aborting this recursion...
                    Attribute[] atts = new Attribute[base.Attributes.Count + 1];
                    // The base attributes are copied first, leaving the last array slot for the
                    // added one; a new collection is built on every call.
                    base.Attributes.CopyTo(atts, 0);
                    atts[atts.Length - 1] = new ListBindableAttribute(false);
                    return new AttributeCollection(atts);
                }
                else
                    return base.Attributes;
            }
        }

        internal IAttribute Attribute
        {
            get
            {
                return m_Attribute;
            }
        }

        public override Type ComponentType
        {
            get
            {
                // Components bound through these descriptors are expected to be attribute values.
                return typeof(AttributeValue);
            }
        }

        public override bool IsBrowsable
        {
            get
            {
                return false;
            }
        }

        public override bool IsReadOnly
        {
            get
            {
                // Read-only state follows the attribute's own flag.
                return Attribute.IsReadOnly;
            }
        }

        public override Type PropertyType
        {
            get
            {
                // Precedence: a C# property realization wins, then string, then number, then date,
                // with AttributeValue as the fallback. Example: a numeric attribute that is not
                // single-valued and has no realization gives IEnumerable<decimal>; a single-valued
                // date gives DateTime.
                Type type = typeof(AttributeValue);
                if (Attribute.CSharpPropertyRealization != null)
                {
                    System.Reflection.PropertyInfo r = Attribute.CSharpPropertyRealization.PropertyInfo;
                    type = r.PropertyType;
                }
                else if (Attribute.IsString)
                {
                    if (Attribute.IsOnlyOneValue)
                        type = typeof(string);
                    else
                        type = typeof(IEnumerable<string>);
                }
                else if (Attribute.IsNumber)
                {
                    if (Attribute.IsOnlyOneValue)
                        type = typeof(decimal);
                    else
                        type = typeof(IEnumerable<decimal>);
                }
                else if (Attribute.IsDate)
                {
                    if (Attribute.IsOnlyOneValue)
                        type = typeof(DateTime);
                    else
                        type = typeof(IEnumerable<DateTime>);
                }
                return type;
            }
        }
    }

    internal sealed class AttributeSystemNamePropertyDescriptor : AttributePropertyDescriptor
    {
        /// <summary>
        /// Lazily created per-class cache keyed through IAttribute equality. Nothing in this class
        /// removes entries, so each attribute keeps one descriptor instance across calls.
        /// </summary>
        private static Dictionary<IAttribute, AttributeSystemNamePropertyDescriptor> g_CacheSystemNamePropertyDescriptor;
        public static AttributeSystemNamePropertyDescriptor GetAttributeSystemNamePropertyDescriptor(IAttribute attribute)
        {
            AttributeSystemNamePropertyDescriptor result = null;
            if (g_CacheSystemNamePropertyDescriptor == null)
                g_CacheSystemNamePropertyDescriptor = new Dictionary<IAttribute, AttributeSystemNamePropertyDescriptor>();
            // When the constructor throws, the Add is skipped, so nothing is cached and a later
            // call throws again.
            if (!g_CacheSystemNamePropertyDescriptor.TryGetValue(attribute, out result))
            {
                result = new AttributeSystemNamePropertyDescriptor(attribute);
                g_CacheSystemNamePropertyDescriptor.Add(attribute, result);
            }
            return result;
        }

        /// <summary>
        /// The base-call argument is computed before the body, so the name string already exists
        /// when an Empty system name is rejected.
        /// </summary>
        private AttributeSystemNamePropertyDescriptor(IAttribute attribute)
            : base(attribute, attribute.SystemName.ToString())
        {
            if (attribute.SystemName == AttributeSystemName.Empty)
                throw new ArgumentOutOfRangeException();
        }
    }

    internal sealed class AttributeShortNamePropertyDescriptor : AttributePropertyDescriptor
    {
        private static Dictionary<IAttribute, AttributeShortNamePropertyDescriptor> g_CacheShortNamePropertyDescriptor;
        public static AttributeShortNamePropertyDescriptor GetAttributeShortNamePropertyDescriptor(IAttribute attribute)
        {
            AttributeShortNamePropertyDescriptor result = null;
            if (g_CacheShortNamePropertyDescriptor == null)
                g_CacheShortNamePropertyDescriptor = new Dictionary<IAttribute, AttributeShortNamePropertyDescriptor>();
            if (!g_CacheShortNamePropertyDescriptor.TryGetValue(attribute, out result))
            {
                result = new AttributeShortNamePropertyDescriptor(attribute);
                g_CacheShortNamePropertyDescriptor.Add(attribute, result);
            }
            return result;
        }

        private AttributeShortNamePropertyDescriptor(IAttribute attribute)
            : base(attribute, attribute.ShortName)
        {
            // A short name that is null, empty or whitespace is rejected, since it would become
            // the property name.
            if (string.IsNullOrWhiteSpace(attribute.ShortName))
                throw new ArgumentOutOfRangeException();
        }
    }

    internal sealed class AttributeNamePropertyDescriptor : AttributePropertyDescriptor
    {
        /// <summary>
        /// Declared with the base type, so the factory returns AttributePropertyDescriptor rather
        /// than the sealed type.
        /// </summary>
        private static Dictionary<IAttribute, AttributePropertyDescriptor> g_CacheNamePropertyDescriptor;
        public static AttributePropertyDescriptor GetAttributeNamePropertyDescriptor(IAttribute attribute)
        {
            AttributePropertyDescriptor result = null;
            if (g_CacheNamePropertyDescriptor == null)
                g_CacheNamePropertyDescriptor = new Dictionary<IAttribute, AttributePropertyDescriptor>();
            if (!g_CacheNamePropertyDescriptor.TryGetValue(attribute, out result))
            {
                result = new AttributeNamePropertyDescriptor(attribute);
                g_CacheNamePropertyDescriptor.Add(attribute, result);
            }
            return result;
        }
        
        /// <summary>
        /// The check runs on the resulting Name, so an attribute whose name corrects to blank is
        /// rejected after the conversion.
        /// </summary>
        private AttributeNamePropertyDescriptor(IAttribute attribute)
            : base(attribute, attribute.Name.MakeCorrectIdentifier(true))
        {
            if (string.IsNullOrWhiteSpace(this.Name))
                throw new ArgumentOutOfRangeException();
        }
    }


    internal sealed class AttributePossibleValuesPropertyDescriptor : AttributePropertyDescriptor
    {
        /// <summary>
        /// Not cached, unlike the name-based descriptors; each call builds a new instance with a
        /// caller-chosen name that must not be blank.
        /// </summary>
        public AttributePossibleValuesPropertyDescriptor(IAttribute attribute, string propName)
            : base(attribute, propName)
        {
            if (string.IsNullOrWhiteSpace(this.Name))
                throw new ArgumentOutOfRangeException();
        }

        public override bool IsReadOnly
        {
            get
            {
                return true;
            }
        }

        public override Type PropertyType
        {
            get
            {
                return typeof(object);
            }
        }

        /// <summary>
        /// Uses the same clear, catch and log pattern as the base GetValue, but the wrapper comes
        /// from RBaseObject and no validation runs. The value's PossibleValues are returned, or
        /// null when the value is null.
        /// </summary>
        public override object GetValue(object component)
        {
            object result = null;

            // Пока трактую так, - объект валидируемый - 
            // значит сидит в гриде и его можно (нужно) валидировать -
            // публикуя ошибки во враппере
            RBaseObject validatableObject = component as RBaseObject;
            DataErrorInfoWrapper wrapper = null;
            // Если можем - очищаем ошибки по данному свойству
            if (validatableObject != null)
            {
                // Инсталлируем ошибки
                wrapper = validatableObject.DataErrorInfoWrapper;
                if (wrapper != null)
                    wrapper.ClearError(this.Name);
            }

            try
            {
                IDynamicTypeDescriptor dtd = component as IDynamicTypeDescriptor;
                IAttributeValue value = dtd[this.Attribute];

                if (value != null)
                {
                    // A value that is not IHavePossibleValues throws InvalidCastException. The
                    // catch turns it into the property's message when a wrapper exists.
                    result = ((IHavePossibleValues)value).PossibleValues;
                }
            }
            catch (Exception e)
            {
                if (wrapper != null)
                {
                    wrapper.PutError(this.Name, e.Message);
                    REnvironment.Current.Protocol.PutExceptionMessage(e);
                }
                else
                    throw;
            }

            return result;
        }
    }

    /// <summary>
    /// Описатель представлений для ViewModel'ей
    /// </summary>
    internal class ViewModelPropertyDescriptor : PropertyDescriptor
    {
        /// <summary>
        /// The wrapped descriptor; every member except GetValue forwards to it unchanged.
        /// </summary>
        private PropertyDescriptor m_PropertyDescriptor;

        /// <summary>
        /// The base copy constructor takes the name and attributes from the wrapped descriptor.
        /// </summary>
        public ViewModelPropertyDescriptor(PropertyDescriptor propertyDescriptor)
            : base(propertyDescriptor)
        {
            m_PropertyDescriptor = propertyDescriptor;
        }

        public override bool CanResetValue(object component)
        {
            return m_PropertyDescriptor.CanResetValue(component);
        }

        public override Type PropertyType
        {
            get
            {
                return m_PropertyDescriptor.PropertyType;
            }
        }

        public override bool ShouldSerializeValue(object component)
        {
            return m_PropertyDescriptor.ShouldSerializeValue(component);
        }

        public override bool IsReadOnly
        {
            get
            {
                return m_PropertyDescriptor.IsReadOnly;
            }
        }

        public override Type ComponentType
        {
            get
            {
                return m_PropertyDescriptor.ComponentType;
            }
        }

        public override void ResetValue(object component)
        {
            m_PropertyDescriptor.ResetValue(component);
        }

        /// <summary>
        /// Same flow as AttributePropertyDescriptor.GetValue, but the value comes from the wrapped
        /// descriptor. Validation goes through the wrapper's CheckValue with the wrapped property's
        /// name rather than through an IAttribute.
        /// </summary>
        public override object GetValue(object component)
        {
            object result = null;

            DataErrorInfoWrapper wrapper = GetDataErrorInfoWrapper(component);
            if (wrapper != null)
                wrapper.ClearError(m_PropertyDescriptor.Name);

            try
            {
                result = m_PropertyDescriptor.GetValue(component);

                if (wrapper != null)
                {
                    IErrorCollection err = wrapper.CheckValue(m_PropertyDescriptor.Name, result);
                    if (err != null && err.Count > 0)
                    {
                        // As in the attribute descriptor, errors take precedence over warnings,
                        // and only the first remaining item is published, with "#" marking a
                        // warning.
                        IErrorCollection onlyErrColl = err.GetOnlyErrorsCollection;
                        if (onlyErrColl.Count > 0)
                            err = onlyErrColl;
                        foreach (IError er in err)
                        {
                            wrapper.PutError(m_PropertyDescriptor.Name, er.IsWarning ? ("#" + er.Text) : er.Text);
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                if (wrapper != null)
                {
                    wrapper.PutError(m_PropertyDescriptor.Name, e.Message);
                    REnvironment.Current.Protocol.PutExceptionMessage(e);
                }
                else
                    throw;
            }

            return result;
        }

        /// <summary>
        /// Returns a wrapper only for an RValidateableObject. If that object is also an IBaseObject
        /// not in edit mode, null is returned, so GetValue neither clears nor validates and
        /// rethrows exceptions. Components that are not IBaseObject keep their wrapper.
        /// </summary>
        internal static DataErrorInfoWrapper GetDataErrorInfoWrapper(object component)
        {
            RValidateableObject validatableObject = component as RValidateableObject;
            DataErrorInfoWrapper result = null;
            if (validatableObject != null)
            {
                // Если ViewModel завернут вокруг IRBaseObject и только если это не editmode,
                // то проверять его не надо.
                IBaseObject bObj = validatableObject as IBaseObject;
                if (bObj != null && !bObj.IsEditMode)
                    validatableObject = null;
            }
            if (validatableObject != null)
            {
                result = validatableObject.DataErrorInfoWrapper;
            }
            return result;
        }

        /// <summary>
        /// Writes go straight through without validation; messages update on the next read.
        /// </summary>
        public override void SetValue(object component, object value)
        {
            m_PropertyDescriptor.SetValue(component, value);
        }
    }
}
