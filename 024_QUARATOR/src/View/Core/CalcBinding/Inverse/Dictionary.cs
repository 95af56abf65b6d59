/*
 * Nests dictionaries so each value is keyed by a pair of keys, and Add creates the inner map for
 * key1 on first use.
 */
using System.Collections.Generic;

namespace QUARATOR.View.Core.CalcBinding.Inverse
{
	internal class Dictionary<TKey1, TKey2, TValue> : Dictionary<TKey1, Dictionary<TKey2, TValue>>
	{
		public void Add(TKey1 key1, TKey2 key2, TValue value)
		{
			if (!ContainsKey(key1))
			{
				Add(key1, new Dictionary<TKey2, TValue>());
			}

			this[key1].Add(key2, value);
		}

		public virtual TValue this[TKey1 key1, TKey2 key2]
		{
			// Throws KeyNotFoundException if either key is absent.
			get { return this[key1][key2]; }
		}
	}
}
