/*
 * Holds a name/value pair that raises a property-change notification when either property is
 * assigned. SetName and SetValue let subclasses write the fields without notifying. ToString
 * renders the pair as Name=Value.
 */
using System;
using QUARATOR.Business.Core;
using QUARATOR.Core.Metadata.Reflection;

namespace QUARATOR.Core
{
	public class NamedValue : ObservableObject, INamedValue, IName
	{
		private string m_Name;

		private object m_Value;

		[RValidateProperty]
		public virtual string Name
		{
			get
			{
				return m_Name;
			}
			set
			{
				m_Name = value;
				this.NotifyPropertyChanged((System.Linq.Expressions.Expression<Func<string>>)(() => Name));
			}
		}

		[RValidateProperty]
		public virtual object Value
		{
			get
			{
				return m_Value;
			}
			set
			{
				m_Value = value;
				this.NotifyPropertyChanged((System.Linq.Expressions.Expression<Func<object>>)(() => Value));
			}
		}

		/// <summary>
		/// Value goes through the virtual property, so a subclass setter runs here before the
		/// subclass constructor body.
		/// </summary>
		public NamedValue(object value, string name)
		{
			Value = value;
			Name = name;
		}

		public NamedValue()
		{
		}

		protected void SetName(string name)
		{
			m_Name = name;
		}

		protected void SetValue(object val)
		{
			m_Value = val;
		}

		public override string ToString()
		{
			return $"{Name}={Value}";
		}
	}
}
