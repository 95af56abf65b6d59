/*
 * Exposes an attribute whose value lives in an ordinary .NET property of the owning object rather
 * than in stored attribute data. Reads and writes go through the PropertyInfo of the attribute's
 * C# property realization, while saving, loading, XML output and merging are left to the owner, so
 * those overrides do nothing. The constructor subscribes to the owner's PropertyChanged, so a
 * change to the backing property resets the dependent visibility, default, possible-value and
 * mandatory state. Writes raise the owner's ValueChangingByAttributeValue flag for the duration of
 * the property setter.
 */
#region using

using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Reflection;
using System.Xml;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.TypeManager;

#endregion

namespace QUARATOR.Business.Core.AdditionalInfo
{
    /// <summary>
    /// Класс осуществляет доступ к атрибуту определённого .NET-типа через System.Reflection.PropertyInfo
    /// </summary>
    internal class AttributePropertyValue : AttributeValue
    {
        #region creator

        internal AttributePropertyValue(IObjectReference owner, IAttribute attribute)
            : base(owner, attribute)
        {
            // Every later read, write and event check dereferences this realization, so an
            // attribute without one is rejected here with InvalidOperationException.
            var csharpPropertyRealization = attribute.CSharpPropertyRealization;
            if (csharpPropertyRealization == null)
            {
                throw new InvalidOperationException();
            }

            // Marked as loaded at once because the value is read live from the owner's property
            // and there is nothing to load.
            _IsLoad = true;

            (owner as INotifyPropertyChanged).PropertyChanged += new PropertyChangedEventHandler(Owner_PropertyChanged);
        }

        #endregion

        #region обработка событий

        void Owner_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change to the property that backs this attribute triggers the resets; changes
            // to other owner properties are ignored.
            if (e.PropertyName == Attribute.CSharpPropertyRealization.PropertyInfo.Name)
            {
                ResetVisibilityDependsOnValues();
                ResetDefaultValueDependsOnValues();
                ResetPossibleDependsOnValues();
                ResetManadatoryDependsOnValues();
            }
        }

        #endregion

        #region перекрытие методов, осуществляющих работу со значением атрибута

        protected override object GetValue()
        {
            object value = null;

            var attributeElem = Attribute.CSharpPropertyRealization;
            var propertyInfo = attributeElem.PropertyInfo;

            // Reads the non-indexed property on the owner each time, so the value always reflects
            // the owner's current state.
            value = propertyInfo.GetValue(this.Owner, null);

            return value;
        }

        internal override string GetSerializedValue()
        {
            if (this.Value != null)
            {
                // A null value gives null, not an empty string; any other value goes through
                // Convert.ToString.
                return Convert.ToString(this.Value);
            }

            return null;
        }

        // установка значения через свойство владельца
        protected override void SetValue(object val)
        {
            // The flag is set before the setter runs and cleared in finally, so it is reset even
            // when the property setter throws.
            try
            {
                (this.Owner as RObjectReference).ValueChangingByAttributeValue = true;

                Attribute.CSharpPropertyRealization.PropertyInfo.SetValue(this.Owner, val, null);

            }
            finally
            {
                (this.Owner as RObjectReference).ValueChangingByAttributeValue = false;
            }

        }
        #endregion

        #region реализация методов или свойств-методов родителя

        protected override void VirtSave(IRSaveProvider provider)
        {
            // сохранение совершает владелец значения реквизитов.
        }

        // значение хранится в свойстве владельца, само по себе сохранения не требует
        public override bool NeedToSave
        {
            get
            {
                // Always false, so a collection-wide NeedToSave check never counts this value.
                return false;
            }
        }

        protected override void VirtLoad(IDataRecord reader)
        {
            // загрузку совершает владелец значения реквизитов.
        }

        protected override XmlNode VirtAppendToXML(XmlNode parent)
        {
            return null;
        }

        protected override void VirtMerge(IBaseObject source, MergeMode mode)
        {
        }

        protected override void VirtLoadFromXML(XmlNode node)
        {
        }

        /// <summary>
        /// Выполнить проверку значения "свойства" атрибута перед сохранением собственно объекта-владельца
        /// </summary>
        protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
        {
            IErrorCollection errors = new RErrorCollection();

            // Restrictions are checked only if the owner has not already run its own save, needs
            // user validation, and the value is not deleted and has a restricted attribute;
            // otherwise an empty error collection is returned.
            if ((Owner as RBaseObject).IsVirtSaveAlreadyCalled == false &&
                (Owner as RValidateableObject).NeedUserValidate &&
                Attribute != null && Deleted == false &&
                Attribute.IsHasAnyValueRestriction)
            {
                // The value is turned into a list so the same restriction check as for list-valued
                // attributes can be applied.
                IList value = RField.ConvertObjectToList(Value);

                errors = (Attribute as RField).TryCheckValueBeforeSaving(this.Owner, this, value, provider);
            }

            return errors;
        }

        #endregion
    }
}
