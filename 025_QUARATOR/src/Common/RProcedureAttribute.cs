using System;

namespace QUARATOR.Common
{
	/// <summary>
	/// Атрибут класса процедуры
	/// </summary>
	public abstract class RProcedureAttribute : Attribute
	{
		private string _ProcName;
		private bool _ThisOnly;
		private bool _AutoAddErrorParam;
		private Type _ProxyClass;

		/// <summary>
		/// By default the procedure applies to derived classes too, and an error-return parameter
		/// is added.
		/// </summary>
		public RProcedureAttribute(string procname)
		{
			_ProcName = procname;
			_ThisOnly = false;
			_AutoAddErrorParam = true;
			_ProxyClass = null;
		}

		/// <summary>
		/// Binds the attribute to a proxy type instead of a procedure name; ProcedureName stays
		/// null until SetProcName is called.
		/// </summary>
		public RProcedureAttribute(Type proxy)
		{
			_ProcName = null;
			_ThisOnly = false;
			_AutoAddErrorParam = true;
			_ProxyClass = proxy;
		}

		public Type GetProxy()
		{
			return _ProxyClass;
		}

		public void SetProxy(Type t)
		{
			_ProxyClass = t;
		}

		/// <summary>
		/// Имя процедуры
		/// </summary>
		public string ProcedureName
		{
			get
			{
				return _ProcName;
			}
		}

		public void SetProcName(string name)
		{
			_ProcName = name;
		}

		/// <summary>
		/// Признак, по которому идет выбор, использовать процедуру только для класса объекта или для всех классов, 
		/// которые выводятся из данного класса объекта
		/// </summary>
		public bool ThisOnly
		{
			get
			{
				return _ThisOnly;
			}
			set
			{
				_ThisOnly = value;
			}
		}

		/// <summary>
		/// Должен ли автоматически ли добавляться параметр для возврата ошибки.
		/// </summary>
		public bool AutoAddErrorParam
		{
			get
			{
				return _AutoAddErrorParam;
			}
			set
			{
				_AutoAddErrorParam = value;
			}
		}
	}
}
