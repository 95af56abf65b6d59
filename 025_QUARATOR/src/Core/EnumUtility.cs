/*
 * Turns enum values into value-to-display-name dictionaries for binding. The display name is the
 * DisplayStringAttribute text when present and non-empty, otherwise the member name, and members
 * marked NoDisplayAttribute are left out. The generic overloads build the entries through the
 * non-generic core and return a SortedList ordered by display name (ignoring case) or by numeric
 * value; the Type overload returns an unsorted Dictionary.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using QUARATOR.ViewModel.Core;
using System.Collections;

namespace QUARATOR.Core
{
	public static class EnumUtility
	{
		/// <summary>
		/// Orders values by the same display name the dictionary shows, so lists sorted by name
		/// read alphabetically as displayed.
		/// </summary>
		private class EnumDisplayNameComparer<T> : IComparer<T> where T : struct
		{
			public int Compare(T x, T y)
			{
				var first = GetDisplayName(x);
				var second = GetDisplayName(y);
				return String.Compare(first, second, true);
			}

			private String GetDisplayName(T obj)
			{
				Type _e = typeof(T);
				long number = System.Convert.ToInt64(obj);
				var discription = Enum.GetName(_e, obj);
				// A value with no single named member finds no field, so the result is whatever
				// Enum.GetName gave, which is null for an unnamed value.
				FieldInfo field = _e.GetField(obj.ToString());
				if (field != null)
				{
					object[] attributes = field.GetCustomAttributes(typeof(DisplayStringAttribute), true);
					if (attributes.Length > 0)
					{
						DisplayStringAttribute attribute = (DisplayStringAttribute)attributes[0];
						discription = !String.IsNullOrEmpty(attribute.Discription) ? attribute.Discription : discription;
					}
				}
				return discription;
			}
		}

		/// <summary>
		/// Compares by underlying number via Convert.ToInt32, so the order follows declared values,
		/// not names.
		/// </summary>
		private class EnumComparer<T> : IComparer<T> where T : struct
		{
			public int Compare(T x, T y)
			{
				int _x = System.Convert.ToInt32(x);
				int _y = System.Convert.ToInt32(y);
				return _x.CompareTo(_y);
			}
		}
		public static IDictionary<T, string> GetDictionary<T>(bool sortByName) where T : struct
		{
			Type _e = typeof(T);
			Array _array = Enum.GetValues(_e);
			List<T> _list = new List<T>();
			foreach (var _value in _array)
				_list.Add((T)_value);
			return GetDictionary<T>(_list, sortByName);
		}

		public static IDictionary<T, string> GetDictionary<T>() where T : struct
		{
			// The overloads without a flag sort by display name.
			return GetDictionary<T>(true);
		}
		public static IDictionary<T, string> GetDictionary<T>(IEnumerable<T> list)
			where T : struct
		{
			return GetDictionary<T>(list, true);
		}
		internal static IDictionary<object, string> GetDictionary(Type tp)
		{
			var _array = Enum.GetValues(tp);
			return GetDictionary(_array);
		}
		/// <summary>
		/// The enum type is taken from the first element, so every element must be of that one
		/// type; a null or empty list gives an empty dictionary.
		/// </summary>
		private static IDictionary<object, string> GetDictionary(IEnumerable list)
		{
			Dictionary<object, string> dictionary = new Dictionary<object, string>();
			if (list != null)
			{
				Type type = null;
				foreach (object enumValue in list)
				{
					if (type == null)
						type = enumValue.GetType();
					long num = Convert.ToInt64(enumValue);
					string name = Enum.GetName(type, enumValue);
					FieldInfo field = type.GetField(enumValue.ToString());
					if (field != null)
					{
						object[] customAttributes = field.GetCustomAttributes(typeof(NoDisplayAttribute), true);
						if (customAttributes.Length > 0)
							continue;

						customAttributes = field.GetCustomAttributes(typeof(DisplayStringAttribute), true);
						if (customAttributes.Length > 0)
						{
							DisplayStringAttribute attribute = (DisplayStringAttribute)customAttributes[0];
							name = !string.IsNullOrEmpty(attribute.Discription) ? attribute.Discription : name;
						}
					}
					// Add throws ArgumentException if the list holds the same value twice.
					dictionary.Add(enumValue, name);
				}
			}
			return dictionary;
		}

		public static IDictionary<T, string> GetDictionary<T>(IEnumerable<T> list, bool sortByName)
			where T : struct
		{
			var result = new Dictionary<T, string>();
			if (list != null)
			{
				// The core returns boxed keys, which are unboxed back to T; NoDisplay members are
				// already gone.
				var pureResult = GetDictionary((IEnumerable)list);
				foreach (var element in pureResult)
				{
					result.Add((T)element.Key, element.Value);
				}
			}
			// Example: A=2 shown "apple" and B=1 shown "Pear" give A then B by name, but B then A
			// by value.
			if (sortByName)
				return new SortedList<T, string>(result, new EnumDisplayNameComparer<T>());
			else
				return new SortedList<T, string>(result, new EnumComparer<T>());
		}

		public static T Parse<T>(string input)
		{
			// Ignores case; Enum.Parse throws ArgumentException for an unknown name or when T is
			// not an enum type, which the signature does not rule out.
			return (T)Enum.Parse(typeof(T), input, true);
		}
	}
}
