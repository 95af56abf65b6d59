using System;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Reflection;
using QUARATOR.Business;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Common.Data;
using QUARATOR.ORM;
using QUARATOR.ViewModel.Core;
using QUARATOR.TypeManager;
using QUARATOR.Business.TypeManager;
using System.Runtime.Serialization;

namespace QUARATOR.Common
{
	/// <summary>
	/// Бизнес-объект, содержащий информацию о состоянии в поле ApplicationStateID.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute]
	public abstract class RBusinessObject<T> : RBusinessObject, QUARATOR.Business.Core.IBusinessObject<T>
		where T : global::System.IConvertible
	{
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
			: base(id)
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
		[IgnoreDataMember()]
		public new T ApplicationState
		{
			get
			{
				// Falls back to default(T) when T has no "UserDefined" member and the stored
				// number is not a defined member of T.
				T eRet = default(T);
				// если состояние не установлено, то в качестве результата возращается специальное состояние "UserDefined"
				// для этого в типе-перечислении должно быть определено состояние "UserDefined". Если состояние не определено,
				// то возвращается состояние, определяемое типом параметризации 
				string[] arr = Enum.GetNames(typeof(T));
				// The name match is case-sensitive and culture-based; the loop stops at the first
				// "UserDefined".
				foreach (string state in arr)
					if (string.Compare(state, "UserDefined") == 0)
					{
						// Enum.GetNames and Enum.Parse throw when T is not an enum, although the
						// constraint only asks for IConvertible.
						eRet = (T)Enum.Parse(typeof(T), "UserDefined");
						break;
					}

				//проверка на то состояние объекта из перечисления или нет
				if (Enum.IsDefined(typeof(T), ApplicationStateID)) //была ошибка когда состояние пришло из бд не сущесвтующее
					eRet = (T)Enum.ToObject(typeof(T), ApplicationStateID);
				// A defined stored number always overrides the "UserDefined" fallback, so the
				// fallback shows only for numbers outside T.
				return eRet;
			}
			// Convert.ToInt32 throws when the value does not fit an int; with an enum T, state 3
			// is stored as 3.
			set { ApplicationStateID = Convert.ToInt32(value); }
		}
		#endregion Public properties
	}
}
