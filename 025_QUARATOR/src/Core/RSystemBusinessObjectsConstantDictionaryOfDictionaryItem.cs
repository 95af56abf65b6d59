/*
 * Represents a dictionary-of-dictionaries row: the same dictionary item, with its type code pinned
 * to 0. Its entries are loaded on demand as a collection linked through the CodeType and IDe
 * properties.
 */
using QUARATOR.Common;

namespace QUARATOR.Core
{
	/// <summary>
	/// Хранит строки словаря словарей
	/// </summary>
	public class RSystemBusinessObjectsConstantDictionaryOfDictionaryItem : RSystemBusinessObjectsConstantDictionaryItem
	{
		
		#region private fields

		private RSystemBusinessObjectsConstantDictionaryItemsCollection m_DictionaryItems;
		#endregion private fields

		public RSystemBusinessObjectsConstantDictionaryOfDictionaryItem()
		{
			m_CodeType = 0;
		}

		public RSystemBusinessObjectsConstantDictionaryOfDictionaryItem(decimal id):base(id, 0)
		{
		}



		/// <summary>
		/// Код типа словаря
		/// </summary>
		[RSavedProperty("T80CTYP", "p_nCTYP", DeleteName = "p_nCTYP")]
		[RSavedProperty("p_nT80CTYP", "", LoadOraType = DbParameterType.dbtNumber, LoadDirection = System.Data.ParameterDirection.Input)]
		public override decimal CodeType
		{
			get
			{
				CheckLoad();

				return m_CodeType;
			}
			// The assigned value is ignored and 0 is stored, so the type stays 0 whatever a loader
			// or a caller sets.
			set
			{
				m_CodeType = 0;
			}

		}

		/// <summary>
		/// Внутренний список строк словаря
		/// </summary>
		[RLinkCollectionProperty("CodeType", "IDe")]
		public RSystemBusinessObjectsConstantDictionaryItemsCollection DictionaryItems
		{
			get
			{
				// The collection is fetched on first read and then reused; assigning null makes
				// the next read fetch it again.
				if (this.m_DictionaryItems == null)
				{
					CheckLoad();
					this.m_DictionaryItems = (RSystemBusinessObjectsConstantDictionaryItemsCollection)this.StdGet(this.m_DictionaryItems, "DictionaryItems");
				}
				return this.m_DictionaryItems;
			}
			set
			{

				this.m_DictionaryItems = value;
			}
		}
	}
}
