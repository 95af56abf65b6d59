/*
 * Typed collection of dictionary-of-dictionary items, loaded through the read procedure named in
 * RReadCollection; it declares no parameters of its own.
 */
using QUARATOR.Common;

namespace QUARATOR.Core
{
	/// <summary>
	/// Collection RSystemBusinessObjectsConstantDictionaryOfDictionaryItem objects
	/// </summary>
    [RReadCollection("SERV.GetStandSetOfStandardItem", ThisOnly = true)]
	public class RSystemBusinessObjectsConstantDictionaryOfDictionaryItemsCollection
		: RBaseObjectCollection<RSystemBusinessObjectsConstantDictionaryOfDictionaryItem>
	{
		public RSystemBusinessObjectsConstantDictionaryOfDictionaryItemsCollection()
		{
		}
	}
}
