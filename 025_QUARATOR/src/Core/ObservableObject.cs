using System;
using System.Linq.Expressions;
using System.Security.Authentication;
using System.Threading;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Controls;
using log4net;

using QUARATOR.Core.Extensions;

namespace QUARATOR.Core
{
	[DataContract]

	/// <summary>
	/// Класс, объекты которого могут уведомлять об изменении своих свойств.
	/// </summary>
	public abstract class ObservableObject : INotifyPropertyChanged, ICloneable
	{
		
		/// <summary>
		/// Matches VirtNotifyPropertyChangedInternal so that method can be invoked asynchronously
		/// through BeginInvoke.
		/// </summary>
		private delegate void NotifyPropertyChangedDelegate(PropertyChangedEventArgs args, bool async);
       
		/// <summary>
		/// One static key shared by all instances; it also serves as the lock for creating each
		/// instance's handler list.
		/// </summary>
		private static readonly object EVENT_PROPERTYCHANGED;
		
		private EventHandlerList m_Events;

		/// <summary>
		/// Вызывается при изменении свойства объекта
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged
		{
			add { Events.AddHandler(EVENT_PROPERTYCHANGED, value); }
			remove { Events.RemoveHandler(EVENT_PROPERTYCHANGED, value); }
		}
		

		#region Constructors
		/// <summary>
		/// Конструирует новый экземпляр объекта.
		/// </summary>
		public ObservableObject()
		{
			ObservableObjectInitialize();
		}

		/// <summary>
		/// Runs BeforeInitialize, Initialize and EndInitialize; the constructor calls it, and a
		/// derived constructor may call it again once its own fields are set.
		/// </summary>
		protected void ObservableObjectInitialize()
		{
			// EndInitialize runs even if BeforeInitialize or Initialize throws, and these virtual
			// methods run before derived constructors, so overrides must not rely on fields set
			// there.
			try
			{
				BeforeInitialize();
				Initialize();
			}
			finally
			{
				EndInitialize();
			}
		}

		static ObservableObject()
		{
			EVENT_PROPERTYCHANGED = new object();
		}
		#endregion		

 		#region ICloneable Members

		/// <summary>
		/// Если не переопределен, то работает как поверхностное (shallow) копирование объекта.
		/// </summary>
		/// <returns></returns>
		public virtual object Clone()
		{
			// The copy must not share the original's handlers, so its list is reset and rebuilt on
			// first subscription.
			object objt = this.MemberwiseClone();
			((ObservableObject)objt).m_Events=null;
			return objt;
		}

		#endregion

		private EventHandlerList GetEvents()
		{
			// Double-checked creation: the lock is taken only while the list is missing, and the
			// second check keeps two threads from each creating one.
			EventHandlerList eventHandlderList = m_Events;
			if (eventHandlderList == null)
			{
				lock(EVENT_PROPERTYCHANGED)
				{
					eventHandlderList = m_Events;
					if (eventHandlderList == null)
					{
						eventHandlderList = new EventHandlerList();
						m_Events = eventHandlderList;
					}
				}
			}
			return eventHandlderList;
		}

		/// <summary>
		/// Возвращает обработчик событий объекта.
		/// </summary>
		protected EventHandlerList Events
		{
			get
			{
				return GetEvents();
			}
		}

		/// <summary>
		/// Detaches the list atomically so that a concurrent call disposes it at most once; a later
		/// subscription creates a new list.
		/// </summary>
		protected void DisposeEvents()
		{
			EventHandlerList eventHandlerList = Interlocked.Exchange<EventHandlerList>(ref m_Events, null);
			if (eventHandlerList!=null)
			{
				eventHandlerList.Dispose();
			}
		}

		/// <summary>
		/// Возвращает true, если обработчик событий объекта был создан.
		/// </summary>
		protected bool IsEventsInitialized
		{
			get
			{
				return !(m_Events == null);
			}
		}
		
		/// <summary>
		/// Уведомляет подключенные компоненты об изменении свойства чье имя содержится в <paramref name="propertyName"/>.
		/// </summary>
		/// <param name="propertyName">Имя изменившегося свойства.</param>
		/// <remarks>
		/// Вызов данного метода возбуждает событие <see cref="PropertyChanged"/>.
		/// </remarks>
		public void RaisePropertyChanged(string propertyName)
		{
			VirtNotifyPropertyChangedInternal(new PropertyChangedEventArgs(propertyName), false);
		}
		
		/// <summary>
		/// дополнительный метод для сокращения увеличения вызова - вызывает <see cref="RaisePropertyChanged"/> для свойства<paramref name="info"/>
		/// </summary>
		/// <param name="info">Информация</param>
		protected internal void NotifyPropertyChanged(string info)
		{
			RaisePropertyChanged(info);
		}

		/// <summary>
		/// Уведомляет подключенные компоненты об изменении свойства, заданного выражением лямбда.
		/// </summary>
		/// <param name="property">Свойство</param>
		protected internal void NotifyPropertyChanged<T>(Expression<Func<T>> property)
		{
			VirtNotifyPropertyChangedInternal(property.CreateChangeEventArgs(), false);
		}

		
		protected string GetPropertyName<T>(Expression<Func<T>> property)
		{
			PropertyChangedEventArgs args = property.CreateChangeEventArgs();
			return args.PropertyName;
		}

		/// <summary>
		/// Уведомляет подключенные компоненты об изменении свойства <paramref name="property"/> выражением лямбда.
		/// </summary>
		/// <param name="property">Выражение лямбда, указывающее на свойство объекта.</param>
		/// <remarks>
		/// Вызов данного метода возбуждает событие <see cref="PropertyChanged"/>, но только в случае, если есть хотя бы один подключенный к этому событию обработчик.
		/// </remarks>
		public void RaisePropertyChanged<T>(Expression<Func<T>> property)
		{
			// Skips building event args from the expression when no handler was ever attached.
			if (m_Events!=null)
			{
				VirtNotifyPropertyChangedInternal(property.CreateChangeEventArgs(), false);
			}
		}

		/// <summary>
		/// Уведомляет подключенные компоненты об изменении свойства, параметры которого определяются параметрами <paramref name="args"/>.
		/// </summary>
		/// <param name="args">Параметры события информирующие об изменении свойства объекта.</param>
		/// <param name="async">Признак оповещения подключенных компонентов в асинхронном или синхронном режиме.</param>
		protected virtual void VirtNotifyPropertyChangedInternal(PropertyChangedEventArgs args, bool async)
		{
			if (async)
			{
				// асинхронное оповещение
				NotifyPropertyChangedDelegate dlg = VirtNotifyPropertyChangedInternal;
				// The delegate calls back with async set to false, so handlers run synchronously
				// on a thread-pool thread.
				dlg.BeginInvoke(args, false, null, null);
			}
			else
			{
				// синхронное оповещение
				if (m_Events != null)
				{
					var handler = (PropertyChangedEventHandler)Events[EVENT_PROPERTYCHANGED];
					if (handler != null)
						handler(this, args);
				}
			}
		}
		

		

		#region Initialize methods
		/// <summary>
		/// Выполняет инициализацию объекта. По умолчанию метод не делает ничего.
		/// </summary>
		protected virtual void Initialize()
		{

		}

		/// <summary>
		/// Метод вызванный до <see cref="Initialize"/>.
		/// </summary>
		protected virtual void BeforeInitialize()
		{

		}

		/// <summary>
		/// Метод вызывается после <see cref="Initialize"/>.
		/// </summary>
		protected virtual void EndInitialize()
		{
		}
		#endregion		

        /// <summary>
        /// Обработчик исключения
        /// </summary>
		#region Delegates
		public delegate void ShowExceptionDelegate(Exception ex, string caption);
		#endregion		

	}
}
