using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Linq;

using QUARATOR.Business;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common.Data;
using QUARATOR.ORM;
using QUARATOR.TypeManager;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Common
{
	/// <summary>
	/// Бизнес-объект, содержащий информацию о состоянии в поле ApplicationStateID.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute]
	public abstract class RBusinessObject : RObject, IBusinessObject
	{
		#region private fields

		/// <summary>
		/// Состояние объекта в приложении
		/// </summary>
		private int m_nApplicationStateID = 0;
		#endregion private fields

		#region Constructors

		public RBusinessObject(bool bNew)
			: base(bNew)
		{
		}

		/// <summary>
		/// Конструктор RBusinessObject
		/// </summary>
		public RBusinessObject()
		{
		}
		public RBusinessObject(decimal id)
			: this(id, string.Empty)
		{
		}
		public RBusinessObject(decimal id, string name)
			: base(id, name)
		{ }
		public RBusinessObject(decimal id, long type, string name)
			: base(id, type, name)
		{ }

		/// <summary>
		/// Конструктор RBusinessObject(ObjectUsingMode)
		/// </summary>
		/// <param name="usingMode">Параметры РТК</param>
		public RBusinessObject(ObjectUsingMode usingMode)
			: base(usingMode)
		{ }

		/// <summary>
		/// Конструктор RBusinessObject(decimal)
		/// </summary>
		/// <param name="id">Первичный ключ объекта</param>
		public RBusinessObject(decimal id, ObjectUsingMode usingMode)
			: base(id, usingMode)
		{ }

		/// <summary>
		/// Конструктор RBusinessObject(decimal, ObjectUsingMode)
		/// </summary>
		/// <param name="id">Первичный ключ объекта</param>
		/// <param name="usingMode">Параметры РТК</param>
		public RBusinessObject(decimal id, long typeID, ObjectUsingMode usingMode)
			: base(id, typeID, usingMode)
		{ }

		#endregion Constructors

		#region Public properties

		/// <summary>
		/// Состояние объекта в приложении
		/// </summary>
		/// <remarks>
		/// Если требуется доступ к состоянию объекта в приложении, то этот метод должен быть переопределен
		/// Пример:
		/// public new OrdersState ApplicationState
		/// {
		/// 	get { return (OrdersState)Enum.ToObject(typeof(OrdersState), base.ApplicationState); }
		/// 	set { base.ApplicationState = Convert.ToInt32(value); }
		/// }
		/// </remarks>
		[PreserveValueOnReload()]
		[DataMember()]
		protected internal int ApplicationStateID
		{
			// Reads go through CheckLoad first, so a lazily loaded object fills its fields before
			// the state number is returned.
			get { CheckLoad(); return m_nApplicationStateID; }
			set 
			{
				// An unchanged value returns early, so binding sees no change event when the same
				// state is assigned again.
				if (m_nApplicationStateID == value) return;
				m_nApplicationStateID = value;
				// State and ApplicationState are both computed from this number, so each gets its
				// own change notification whenever the number changes.
				NotifyPropertyChanged(() => ApplicationStateID);
				NotifyPropertyChanged(() => State);
				NotifyPropertyChanged("ApplicationState");
			}
		}

		/// <summary>
		/// Read-only alias of ApplicationStateID; it holds no value of its own and is kept out of
		/// data contract serialization.
		/// </summary>
		[IgnoreDataMember()]
		private int ObjectState
		{
			get { return ApplicationStateID; }
		}

		/// <summary>
		/// Состояние объекта
		/// </summary>
		[XmlIgnore()]
		[IgnoreDataMember()]
		public IState State
		{
			// Never returns null: an unknown number or a missing metadata type gives RState.Empty.
			get { return GetState(ApplicationStateID); }
			set
			{
				// SetState only stores the number; the ApplicationStateID setter raises the events
				// and returns early when the number is unchanged, so State is notified again here
				// either way.
				SetState(value);
				NotifyPropertyChanged(() => State);
			}
		}

		#endregion Public properties

		#region private methods

		/// <summary>
		/// Maps a stored state number to the type's state object, falling back to RState.Empty when
		/// the type or the state is absent.
		/// </summary>
		private IState GetState(int applicationState)
		{
			IState state = null;
			IType type = MetadataObject;
			if (type != null)
				state = type.States.FindByApplicationStateID(applicationState);
			if (state == null)
				state = RState.Empty;
			return state;
		}

		/// <summary>
		/// The state must be non-null, TypeID must be set, and the state must belong to this
		/// object's type; otherwise it throws before anything changes.
		/// </summary>
		private void SetState(IState state)
		{
			if (state == null)
				throw new ArgumentNullException("state");
			if (TypeID == 0)
				throw new RGeneralException("Не установлено свойство TypeID");
			IType type = MetadataObject;
			// Containment is tested on the cast RState, so an IState that is not an RState is
			// passed as null and is rejected.
			if (!((ICollection<IState>)type.States).Contains(state as RState))
				throw new RGeneralException("Переданное состояние не найдено в списке состояний для типа");
			ApplicationStateID = state.ApplicationStateID;
		}

		#endregion private methods
	}
}
