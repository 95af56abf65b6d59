using System;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Xml.Schema;
using System.Xml.Serialization;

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
	/// Бизнес-объект, содержащий информацию о состоянии в поле Flags.
	/// Предназначен для классов, при наследовании от которых состояние берется из внешнего типа,
	/// но есть дополнительные состояния, независимые от типа, а так же состояния,
	/// которые накладываются на состояние объекта (например "Выделен")
	/// </summary>
	/// <typeparam name="T">Тип состояния объекта</typeparam>
	/// <typeparam name="T2">Тип флагов объекта</typeparam>
	[System.Runtime.Serialization.DataContractAttribute]
	public abstract class RBusinessObject<T, T2> : RBusinessObject<T>
		where T : global::System.IConvertible
		where T2 : global::System.IConvertible
	{
		#region private fields

		/// <summary>
		/// Flags are not serialized with the data contract, unlike ApplicationStateID.
		/// </summary>
		private T2 m_Flags;

		#endregion private fields

		#region Constructors

		public RBusinessObject(bool bNew)
			: base(bNew)
		{ }
		
		public RBusinessObject()
		{ }

		public RBusinessObject(decimal id) : base(id) { }
		public RBusinessObject(decimal id, string name) : base(id, name) { }
		public RBusinessObject(decimal id, long type, string name)
			: base(id, type, name)
		{ }

		public RBusinessObject(ObjectUsingMode usingMode) : base(usingMode) { }
		public RBusinessObject(decimal id, ObjectUsingMode usingMode) : base(id, usingMode) { }
		public RBusinessObject(decimal id, long typeID, ObjectUsingMode usingMode)
			: base(id, typeID, usingMode)
		{ }

		#endregion Constructors

		#region Public properties

		/// <summary> 
		/// Флаги объекта
		/// </summary>
		/// <remarks>
		/// Метод класса контроллера объекта, реализующего анализ состояний, должен быть
		/// переопределен, тогда сборка deserialize выдает исключение в StandartModelProjectFactory 
		/// типа: One or more errors occurred during model generation:
		/// 	object: 'Controller': Exception has been thrown by the target of an invocation.
		/// </remarks>        
		[System.Runtime.Serialization.IgnoreDataMember]
		protected internal T2 Flags
		{
			// CheckLoad runs before reads, as with ApplicationStateID, so lazy loading completes
			// first.
			get { CheckLoad(); return m_Flags; }
			// Unlike ApplicationStateID, there is no equality check here, so each assignment
			// raises a change notification, even for the same value.
			set { m_Flags = value; NotifyPropertyChanged(() => Flags); }
		}

		#endregion Public properties
	}
}
