using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using log4net;

namespace QUARATOR.Activity.Core 
{
	#region ReadOnlyActivityCollection

	/// <summary>
	/// Представляет коллекцию периодически исполняемых активностей.
	/// </summary> 
	public class ReadOnlyActivityCollection : ReadOnlyCollection<IActivity>, IActivityCollection
	{
		#region Constructors

		/// <summary>
		/// Конструирует новый пустой экземпляр класса <see cref="ReadOnlyActivityCollection"/>.
		/// </summary>
		/// <param name="list">Список</param>
		public ReadOnlyActivityCollection(IList<IActivity> list) : base(list) 
		{
		}
		#endregion

		/// <summary>
		/// Извлекает активность заданного типа.
		/// </summary>
		/// <typeparam name="T">Тип активности</typeparam>
		/// <returns>Активность заданного типа или null</returns>
		public T GetActivity<T>() where T : class
		{
			// Picks the first element that can be cast to T, so when several activities match (for
			// example a base type and a derived one), list order decides which is returned.
			IActivity activity =this.FirstOrDefault<IActivity>((item=> {
				return (item as T != null);

			}));
			// FirstOrDefault yields null when nothing matches, and the cast then also gives null,
			// so callers must check the result.
			return activity as T;
		}
	}
	#endregion

	#region ActivityCollection

	/// <summary>
	/// Представляет коллекцию периодически исполняемых активностей.
	/// </summary> 
	public class ActivityCollection : List<IActivity>, IActivityCollection
	{
		#region Constructors

		/// <summary>
		/// Конструирует новый пустой экземпляр класса <see cref="ActivityCollection"/>.
		/// </summary>
		public ActivityCollection()  
		{
		}
		/// <summary>
		/// Конструирует новый экземпляр класса <see cref="ActivityCollection"/>, заполненный элементами списка <paramref name="list"/>.
		/// </summary> 
		/// <param name="list">Список, чьи элементы копируются в новый экземпляр списка.</param>
		public ActivityCollection(IList<IActivity> list) : base(list) 
		{
		}

		/// <summary>
		/// Конструирует новый экземпляр класса <see cref="ActivityCollection"/>, заполненный элементами списка <paramref name="list"/>.
		/// </summary> 
		/// <param name="list">Список, чьи элементы копируются в новый экземпляр списка.</param>
		public ActivityCollection(IActivityCollection list) : base(list) 
		{
		}

		#endregion

		/// <summary>
		/// Извлекает активность заданного типа.
		/// </summary>
		/// <typeparam name="T">Тип активности</typeparam>
		/// <returns>Активность заданного типа или null</returns>
		public T GetActivity<T>() where T : class
		{
			// Picks the first element castable to T; since this list can be changed after
			// creation, adding or reordering items can change which match is returned.
			IActivity activity =this.FirstOrDefault<IActivity>((item=> {
				return (item as T != null);

			}));
			// Returns null on an empty list or when no element matches.
			return activity as T;
		}
	}
	#endregion
}
