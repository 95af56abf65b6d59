using System.Collections.Generic;
using System.Linq;

namespace QUARATOR.AddInfo
{
	/// <summary>
	/// Limitation of additional information by values of the subject of account. On a category it
	/// names the values for which the category is shown and those for which it must be filled; on
	/// a subject of account it holds the subject's own values.
	/// </summary>
	public class AddInfoCategoryLimitation
	{
		private readonly HashSet<string> m_Values = new HashSet<string>();
		private readonly HashSet<string> m_MustFillValues = new HashSet<string>();

		/// <summary>
		/// Values for which the category is shown, or the subject's own values
		/// </summary>
		public ICollection<string> Values
		{
			get { return m_Values; }
		}

		/// <summary>
		/// Values for which the category must be filled
		/// </summary>
		public ICollection<string> MustFillValues
		{
			get { return m_MustFillValues; }
		}

		public bool IsEmpty
		{
			get { return m_Values.Count == 0 && m_MustFillValues.Count == 0; }
		}

		/// <summary>
		/// True when the category limits no values for showing, or when the subject has one of them.
		/// </summary>
		public bool IsVisible(AddInfoCategoryLimitation objectLimitationValue)
		{
			return m_Values.Count == 0 || objectLimitationValue.Values.Any(v => m_Values.Contains(v));
		}

		/// <summary>
		/// True when the subject has one of the values for which the category must be filled.
		/// </summary>
		public bool IsMustFill(AddInfoCategoryLimitation objectLimitationValue)
		{
			return objectLimitationValue != null && objectLimitationValue.Values.Any(v => m_MustFillValues.Contains(v));
		}
	}
}
