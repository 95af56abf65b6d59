namespace QUARATOR.TypeManager
{
	using QUARATOR.Business.TypeManager;
	using QUARATOR.Business.Core;
	using QUARATOR.Collection;
	using QUARATOR.Common;

	using CT = QUARATOR.Core.Metadata.Internal;

	/// <summary>
	/// Коллекция переходов
	/// </summary>
	internal class RTransitionCollection : ObservableCollectionWithViewFactory<ITransition>, ITransitionCollection
	{

		/// <summary>
		/// Найти по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <returns>Элемент с заданным идентификатором</returns>
		public ITransition FindByID(decimal id)
		{
			ITransition item = null;

			// Linear scan that returns the first match; if two elements share an ID the later one
			// is never returned, and a missing ID yields null rather than an exception.
			foreach (ITransition element in this)
			{
				if (element.ID == id)
				{
					item = element;
					break;
				}
			}

			return item;
		}

		/// <summary>
		/// Найти по имени
		/// </summary>
		/// <param name="sourceStateID">Идентификатор состояния, откуда выходит переход</param>
		/// <param name="name">Название</param>
		/// <returns>Элемент с заданным именем</returns>
		public ITransition FindByName(int sourceStateID, string name)
		{
			ITransition item = null;

			foreach (ITransition element in this)
			{
				// A name only matches within its start state, compared case-insensitively;
				// StartState must be non-null for every element or this throws.
				if (element.StartState.ApplicationStateID == sourceStateID && string.Compare(element.Name, name, true) == 0)
				{
					item = element;
					break;
				}
			}

			return item;
		}
	}
}
