using System;
using System.Collections.ObjectModel;

namespace QUARATOR.Activity.Core
{
	/// <summary>
	/// Деятельность: единица работы, запускаемая с параметрами и образующая дерево деятельностей
	/// </summary>
	public interface IActivity
	{
		/// <summary>
		/// Родительская деятельность либо <see langword="null"/>
		/// </summary>
		IActivity Parent { get; }

		/// <summary>
		/// Родительские деятельности, от ближайшей к корню
		/// </summary>
		ReadOnlyCollection<IActivity> ParentActivities { get; }

		/// <summary>
		/// Текущее состояние
		/// </summary>
		ActivityState State { get; }

		/// <summary>
		/// Параметры запуска
		/// </summary>
		IActivityParameters Parameters { get; }

		/// <summary>
		/// Активные дочерние деятельности
		/// </summary>
		IActivityCollection ChildActivities { get; }

		/// <summary>
		/// Результат выполнения деятельности
		/// </summary>
		IActivityResult Result { get; }

		/// <summary>
		/// Название
		/// </summary>
		string Name { get; set; }

		/// <summary>
		/// Запустить деятельность без параметров
		/// </summary>
		void Start();

		/// <summary>
		/// Запустить деятельность
		/// </summary>
		void Start(IActivityParameters parameters);

		/// <summary>
		/// Запустить деятельность в режиме ожидания деятельности-владельца
		/// </summary>
		void Start(IActivityParameters parameters, IVisualActivity ownerActivity, string waitText);

		/// <summary>
		/// Остановить деятельность
		/// </summary>
		void Terminate();

		/// <summary>
		/// Добавить дочернюю деятельность
		/// </summary>
		void AddChildActivity(IActivity activity);

		/// <summary>
		/// Событие после запуска деятельности
		/// </summary>
		event EventHandler Started;

		/// <summary>
		/// Событие после завершения деятельности
		/// </summary>
		event TerminateEventHandler Terminated;
	}
}
