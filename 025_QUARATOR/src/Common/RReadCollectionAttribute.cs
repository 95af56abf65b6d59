/*
 * Attribute on a class or property that describes how a collection is read: a procedure name or
 * proxy type from the base, a read method, cursor column names for ID and type ID, a partial
 * length and a row limit. The string constructors all chain to the three-argument one, which
 * supplies every default. The proxy constructor sets only MaxRows and AutoAddErrorParam.
 */
using System;

namespace QUARATOR.Common
{
	/// <summary>
	/// Класс атрибута класса объекта со списком объектов
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = false)]
	public class RReadCollectionAttribute : RProcedureAttribute
	{
		#region Закрытые переменные
		private RReadMethod _Method;
		private int _PartialLength;
		private string _ColID;
		private string _ColTypeID;
		#endregion

		/// <summary>
		/// Defaults: ColTypeID empty, PartialLength 1000, MaxRows long.MaxValue. AutoAddErrorParam
		/// is set to false, overriding the true the base constructor sets.
		/// </summary>
		public RReadCollectionAttribute(string procname, string colidname, RReadMethod method) : base(procname)
		{
			_ColID = colidname;
			_ColTypeID = String.Empty;
			_Method = method;
			_PartialLength = 1000;
			MaxRows = long.MaxValue;
			AutoAddErrorParam = false;
		}

		/// <summary>
		/// An omitted column name becomes an empty string, and an omitted method becomes
		/// RReadMethod.Procedure.
		/// </summary>
		public RReadCollectionAttribute(string procname, RReadMethod method) : this(procname, String.Empty, method)
		{
		}


		public RReadCollectionAttribute(string procname) : this(procname, RReadMethod.Procedure)
		{
		}

		public RReadCollectionAttribute(string procname, string colidname) : this(procname, colidname, RReadMethod.Procedure)
		{
		}

		/// <summary>
		/// Leaves Method at the enum's zero value, PartialLength at 0, and ColID and ColTypeID
		/// null, since none of these is assigned on this path.
		/// </summary>
		public RReadCollectionAttribute(Type proxy)
			: base(proxy)
		{
			MaxRows = long.MaxValue;
			AutoAddErrorParam = false;
		}

		/// <summary>
		/// Метод загрузки коллекции
		/// </summary>
		public RReadMethod Method
		{
			get
			{
				return _Method;
			}
			set
			{
				_Method = value;
			}
		}

		public int PartialLength
		{
			get
			{
				return _PartialLength;
			}
			set
			{
				_PartialLength = value;
			}
		}

		/// <summary>
		/// Поле идентификатра объекта в курсоре
		/// </summary>
		public string ColID
		{
			get
			{
				return _ColID;
			}
			set
			{
				_ColID = value;
			}
		}

		/// <summary>
		/// Поле типа объекта в курсоре
		/// </summary>
		public string ColTypeID
		{
			get
			{
				return _ColTypeID;
			}
			set
			{
				_ColTypeID = value;
			}
		}

		/// <summary>
		/// Максимальное количество строк
		/// </summary>
		public long MaxRows { get; set; }
	}
}
