/*
 * Attribute that pairs a property of the marked object with a property of a collection, optionally
 * through a path, and may be applied several times to one property. Reflection data is not found
 * here: the Link and CollectionProperty fields start null and are filled only through the internal
 * setters. GetValue and SetValue therefore depend on those setters having run first. Both methods
 * hand the actual reading and writing to RSavedPropertyAttribute.
 */
using System;
using System.Reflection;

namespace QUARATOR.Common
{
	/// <summary>
	/// Атрибут, определяющий свойство, служащее для связывания объекта с коллекцией по определенному свойству.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
	public class RLinkCollectionPropertyAttribute : Attribute
	{
		/// <summary>
		/// Name of the collection's property. It is kept only as text and exposed through
		/// CollectionPropertyName.
		/// </summary>
		private string _CollectionPropertyName;
		private string _ThisPropertyName;
		private string _ThisPath;
		/// <summary>
		/// Always set to RLinkValueType.Property by the constructors.
		/// </summary>
		private RLinkValueType _LinkValueType;
		private PropertyInfo _Link;
		private PropertyInfo _CollectionProperty;

		/// <summary>
		/// The path is stored as given. The two-argument overload passes an empty string, and
		/// GetValue forwards whatever is stored.
		/// </summary>
		public RLinkCollectionPropertyAttribute(string collection_property_name, string this_property_name, string path)
		{
			_CollectionPropertyName = collection_property_name;
			_ThisPropertyName = this_property_name;
			_ThisPath = path;
			_LinkValueType = RLinkValueType.Property;
		}

		public RLinkCollectionPropertyAttribute(string collection_property_name, string this_property_name)
			: this(collection_property_name, this_property_name, String.Empty)
		{
		}

		internal PropertyInfo Link
		{
			get
			{
				return _Link;
			}
			set
			{
				_Link = value;
			}
		}

		internal PropertyInfo CollectionProperty
		{
			get
			{
				return _CollectionProperty;
			}
			set
			{
				_CollectionProperty = value;
			}
		}

		internal string ThisPropertyName
		{
			get
			{
				return _ThisPropertyName;
			}
		}

		internal string CollectionPropertyName
		{
			get
			{
				return _CollectionPropertyName;
			}
		}

		/// <summary>
		/// Возвращает значение свойства.
		/// </summary>
		public object GetValue(object temp)
		{
			// Reads through Link with the stored path. SetValue, by contrast, writes through
			// CollectionProperty with an empty path and a null final argument.
			return RSavedPropertyAttribute.GetValue(temp, Link, _ThisPath);
		}

		/// <summary>
		/// Устанавливает значение свойства
		/// </summary>
		public void SetValue(object temp, object val)
		{
			RSavedPropertyAttribute.SetValue(temp, val, CollectionProperty, String.Empty, null);
		}
	}
}
