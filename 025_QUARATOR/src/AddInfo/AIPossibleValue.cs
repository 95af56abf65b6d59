using System;
using QUARATOR.Common;

namespace QUARATOR.AddInfo
{
	/// <summary>
	/// One possible value of a list category of additional information (a row of B94: code and
	/// text). Values are matched by their text.
	/// </summary>
	public class AIPossibleValue : RBaseObject, IComparable<AIPossibleValue>
	{
		public AIPossibleValue()
		{
		}

		public AIPossibleValue(string name, string value, ListValueFlag valueFlag)
		{
			Name = name;
			Value = value;
			ValueFlag = valueFlag;
		}

		/// <summary>
		/// Code of the value
		/// </summary>
		[RSavedProperty("B94MCOD")]
		public decimal ID { get; set; }

		/// <summary>
		/// Text of the value
		/// </summary>
		[RSavedProperty("B94INFO")]
		public string Name { get; set; }

		/// <summary>
		/// Value kept for the text given when the value was made outside the list
		/// </summary>
		public string Value { get; set; }

		public ListValueFlag ValueFlag { get; set; }

		/// <summary>
		/// Orders by text; a null value comes first.
		/// </summary>
		public int CompareTo(AIPossibleValue other)
		{
			if (other == null)
				return 1;
			return string.Compare(Name, other.Name, StringComparison.Ordinal);
		}

		/// <summary>
		/// Takes over the code, text, value and flag of another value.
		/// </summary>
		public void Clone(AIPossibleValue source)
		{
			ID = source.ID;
			Name = source.Name;
			Value = source.Value;
			ValueFlag = source.ValueFlag;
		}
	}
}
