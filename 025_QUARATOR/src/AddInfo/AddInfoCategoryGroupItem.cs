using QUARATOR.Common;

namespace QUARATOR.AddInfo
{
	/// <summary>
	/// Group of additional information categories (the group a category names in B87INGR).
	/// </summary>
	public class AddInfoCategoryGroupItem : RBaseObject
	{
		/// <summary>
		/// Identifier of the group; zero or less means no group.
		/// </summary>
		public decimal GroupID { get; set; }
	}
}
