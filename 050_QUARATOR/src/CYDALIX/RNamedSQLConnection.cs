namespace QUARATOR.CYDALIX
{
	/// <summary>
	/// Класс подключения "именованного пула соединений"
	/// </summary>
	internal class RNamedSQLConnection : CYDALIXConnection
	{
		/// <summary>
		/// The name is what RNamedConnectionPool matches on to hand the same connection back, so it
		/// is set once in the constructor and never changed.
		/// </summary>
		private string m_sName;			   // Имя подключения
		private object m_AdditionalObject; // Дополнительный объект привязанный к подключению

		/// <summary>
		/// Конструктор по умолчанию 
		/// </summary>
		/// <param name="connectionPool">Пул соединений к которому принадлежит данное соединение</param>
		internal RNamedSQLConnection( RBaseConnectionPool connectionPool ) : base( connectionPool ) { }

		/// <summary>
		/// Конструктор для создания подключения
		/// </summary>
		/// <param name="connectionPool">Пул соединений к которому принадлежит данное соединение</param>
		/// <param name="name">Имя подключения</param>
		/// <param name="additionalObject">Объект, привязанный к подключению в соответствии с именем</param>
		internal RNamedSQLConnection( RBaseConnectionPool connectionPool, string name, object additionalObject ) : this( connectionPool ) 
		{
			// Name and the bound object come from the pool's caller; the base constructor runs
			// first, so the connection already belongs to the pool when these are set.
			m_sName = name;
			m_AdditionalObject = additionalObject;
		}

		/// <summary>
		/// Имя соединения
		/// </summary>
		public string Name { get { return m_sName; } }

		/// <summary>
		/// Объект, прикрепленный к соединению
		/// </summary>
		public object AdditionalObject { get { return m_AdditionalObject; } }
	}
}
