/*
 * Describes one dynamic property of an RObject for component-model consumers. Reads and writes go
 * through the object's DynamicProperties dictionary, keyed by the descriptor's name, and a write
 * also raises the object's property-changed notification.
 */
using System;
using System.ComponentModel;

namespace QUARATOR.Common
{
	/// <summary>
	/// Дескриптор для динамического описания членов объекта
	/// </summary>
	public class RDynamicPropertyDescriptor : PropertyDescriptor
	{
		private Type m_Type;

		public RDynamicPropertyDescriptor(Type propType, string name) : base(name, new Attribute[0])
		{
			this.m_Type = propType;
		}
		public override bool ShouldSerializeValue(object component)
		{
			return false;
		}
		public override void SetValue(object component, object value)
		{
			// The component must be an RObject; any other type fails this cast with
			// InvalidCastException.
			RObject existingDynamicObject = (RObject)component;
			// Storing before notifying lets handlers of the change read the new value.
			existingDynamicObject.DynamicProperties[Name] = value;
            existingDynamicObject.NotifyPropertyChanged(Name);
		}
		public override void ResetValue(object component)
		{
		}
		public override object GetValue(object component)
		{
			RObject existingDynamicObject = (RObject)component;
			return existingDynamicObject.DynamicProperties[Name];
		}
		public override bool CanResetValue(object component)
		{
			return false;
		}
		public override bool IsReadOnly { get { return true; } }
		public override bool IsBrowsable { get { return false; } }
		public override Type PropertyType { get { return this.m_Type; } }
		public override Type ComponentType { get { return this.GetType(); } }
	}
}
