using System;

namespace System.Reflection
{
	/// <summary>
	/// Расширяющий класс для работы с классом <see cref="Type"/>
	/// </summary>
	public static class TypeExtensions
	{
		/// <summary>
		/// Получает описание свойства для заданного класса
		/// </summary>
		/// <param name="originType">Тип класса</param>
		/// <param name="propName">Имя свойства</param>
		public static PropertyInfo GetPropertyEx(this Type originType, string propName)
		{
			if (originType == null) throw new ArgumentNullException("originType");
			if (string.IsNullOrWhiteSpace(propName)) throw new ArgumentException("propName");

			Type type = originType;
			PropertyInfo info = null;
			// Walks up the base-class chain with IgnoreCase; non-public members are found too.
			while ((info == null) && (type != null))
			{
				info = type.GetProperty(propName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | System.Reflection.BindingFlags.IgnoreCase);
				type = type.BaseType;
			}
			// Falls back to interfaces, public members only, taking the first match in
			// GetInterfaces order.
			if (info == null)
			{
				type = originType;
				if (type != null)
				{
					Type[] interfaces = type.GetInterfaces();
					foreach (Type interface1 in interfaces)
					{
						info = interface1.GetProperty(propName, BindingFlags.Public | BindingFlags.Instance | System.Reflection.BindingFlags.IgnoreCase);
						if (info != null)
						{
							break;
						}
					}
				}
			}
			return info;
		}
	}
}
