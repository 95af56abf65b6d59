/*
 * Stores a named value and coerces each assignment to the primitive type of the attached
 * attribute's domain: Date, Number, String and Boolean are converted, and other types pass
 * through. Without an attribute, values are stored as given.
 */
using System;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core.Metadata.Internal.DomainModel;
using QUARATOR.Core.Metadata.Reflection;

namespace QUARATOR.Core
{
	internal class AttributeNamedValue : NamedValue
	{
		private IAttribute m_Attribute;

		public IAttribute Attribute
		{
			get
			{
				return m_Attribute;
			}
		}

		[RValidateProperty]
		public override object Value
		{
			get
			{
				return base.Value;
			}
			set
			{
				if (m_Attribute != null)
				{
					string text = null;
					if (value != null)
					{
						text = Convert.ToString(value);
					}
					// Null and empty strings count as blank. String attributes then store "",
					// because Convert.ToString(null) yields an empty string. Other types store
					// null rather than letting Convert throw.
					if (!string.IsNullOrEmpty(text))
					{
						// Text that does not parse throws here; for example, "abc" on a Number
						// attribute raises FormatException.
						switch (m_Attribute.Domain.PrimitiveType)
						{
						case RPrimitiveTypes.Date:
							base.Value = Convert.ToDateTime(value);
							break;
						case RPrimitiveTypes.Number:
							base.Value = Convert.ToDecimal(value);
							break;
						case RPrimitiveTypes.String:
							base.Value = Convert.ToString(value);
							break;
						case RPrimitiveTypes.Boolean:
							base.Value = Convert.ToBoolean(value);
							break;
						default:
							base.Value = value;
							break;
						}
					}
					else if (m_Attribute.Domain.PrimitiveType == RPrimitiveTypes.String)
					{
						base.Value = Convert.ToString(value);
					}
					else
					{
						base.Value = null;
					}
				}
				else
				{
					base.Value = value;
				}
			}
		}

		public AttributeNamedValue(IAttribute attribute, object value, string name)
			: base(value, name)
		{
			m_Attribute = attribute;
			// Assigned again because the base constructor set Value before m_Attribute existed,
			// which stored the raw value.
			Value = value;
		}

		public AttributeNamedValue(IAttribute attribute)
		{
			m_Attribute = attribute;
		}
	}
}
