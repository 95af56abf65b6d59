using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace QUARATOR.Serialization
{
	public class ObjectSerializer : IObjectSerializer
	{
		#region IObjectSerializer Members

		/// <summary>
		/// Метод для генерации XML-представления объекта
		/// </summary>
		/// <param name="obj">Объект, которые получаем на вход</param>
		/// <returns>Возвращает XML-представление объекта</returns>
		public string SerializeObject<T>(T obj)
		{
			string retVal = null;
			// DataContractSerializer writes UTF-8 by default, which is why the bytes are decoded
			// as UTF-8 below.
			MemoryStream ms = new MemoryStream();
			System.Runtime.Serialization.DataContractSerializer serializer = new 
				System.Runtime.Serialization.DataContractSerializer(typeof(T));
			serializer.WriteObject(ms, obj);
			// Convert.ToInt32 throws OverflowException if the stream exceeds int range.
			int length = Convert.ToInt32(ms.Length);
			// для сообщений, содержащих кириллические символы
			// ВАЖНО: описать атрибутами все типы, которые могут ходить по проводам!!!
			retVal = Encoding.UTF8.GetString(ms.ToArray(), 0, length);

			return retVal;
		}

		#endregion
	}
}
