/*
 * Holds named values in a list whose string indexer finds, replaces or removes an entry by name,
 * ignoring case. The typed Add overloads wrap each value and append it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace QUARATOR.Core
{
	// RNamedNullableValueListBase ---------------------------------------------

	/// <summary>
	/// Базовый класс для реализации класса-списка именнованых параметров-значений.
	/// </summary>
	[DebuggerDisplay("{ToString()}")]
	public abstract class RNamedNullableValueListBase : List<INamedNullableValue>, INamedNullableValueList
	{
		public INamedNullableValue this[string name]
		{
			get
			{
				INamedNullableValue p=null;
				for(int i=0 ; i<this.Count ; i++)
				{
					INamedNullableValue item=this[i];
					// The first match wins, so if the list holds "A" and "a", the getter returns
					// the earlier one.
					if (string.Compare(item.Name, name, true)==0)
					{
						p=item;
						break;
					}
				}
				return p;
			}
			set
			{
				// Setting removes only the first match and appends the new value at the end;
				// setting null only removes.
				INamedNullableValue oldValue=this[name];
				if (oldValue!=null)
				{
					this.Remove(oldValue);
				}
				if (value!=null)
				{
					base.Add(value);
				}
			}
		}



		/// <summary>
		/// Unlike the indexer, Add does not replace an existing name, so duplicates can arise.
		/// </summary>
		public void Add(string name, decimal value)
		{
			base.Add(new RNamedNullableValue(name, new NumberWrapper(value)));
		}

		public void Add(string name, DateTime value)
		{
			base.Add(new RNamedNullableValue(name, new DateWrapper(value)));
		}

		public void Add(string name, string value)
		{
			base.Add(new RNamedNullableValue(name, new StringWrapper(value)));
		}

	}
}
