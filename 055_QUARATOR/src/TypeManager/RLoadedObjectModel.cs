/*
 * Holds one RLoadedObject together with a child list that is created empty on first access.
 * ChaildLoadedObjects therefore never returns null, and callers fill the list in place.
 */
using System.Collections.Generic;
using QUARATOR.Core;

namespace QUARATOR.TypeManager
{
	public class RLoadedObjectModel :ObservableObject
	{
		#region Свойства

		private List<RLoadedObject> _chaildLoadedObjects;

		public List<RLoadedObject> ChaildLoadedObjects
		{
			get
			{
				if (_chaildLoadedObjects == null)
				{
					_chaildLoadedObjects = new List<RLoadedObject>();
				}
				return _chaildLoadedObjects;
			}
		}

		/// <summary>
		/// Set only by the constructor.
		/// </summary>
		public RLoadedObject LoadedObject { get; private set; }
		#endregion
		#region Конструкторы

		public RLoadedObjectModel(RLoadedObject loadedObject, RLoadList loadList)
		{
			LoadedObject = loadedObject;
		}
		#endregion
	}
}
