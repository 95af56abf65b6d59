using System;
using System.IO;

namespace QUARATOR.Core.Event.JMSBridge
{
	/// <summary>
	/// Класс сообщений, передаваемых в формате RES
	/// </summary>
	internal class RRESStyleMessage
	{
		/// <summary>
		/// Parses a fixed-layout text message: a 4-character tag, a 2- or 4-digit length, then that
		/// many characters of value.
		/// </summary>
		internal RRESStyleMessage(string serializedValue)
		{
			ParseFromString(serializedValue);
		}

		private void ParseFromString(string serializedValue)
		{
			using (StringReader sr = new StringReader(serializedValue))
			{
				string tempString;
				int strlen = 0;

				// Читаем MESG
				tempString = sr.Read(4);
				// Layout: "MESG" and a 4-digit length, then optional fields in a fixed order; a
				// tag that is out of order is treated as missing and skipped.
				if (tempString != "MESG")
					throw new ArgumentException(serializedValue);

				// Читаем длину сообщения
				tempString = sr.Read(4);
				this.Length = int.Parse(tempString);

				// Читаем PRIO 
				tempString = sr.Read(4);
				// A field is recognised only right after the one before it, so the next tag is
				// always read from inside the previous block.
				if (tempString == "PRIO")
				{
					// Читаем его длину
					tempString = sr.Read(2);
					strlen = int.Parse(tempString);
					tempString = sr.Read(strlen);
					this.Prioritet = int.Parse(tempString);

					// Читаем FRBC
					tempString = sr.Read(4);
				}

				// Читаем FRBC, FRSB и прочие
				if (tempString == "FRBC")
				{
					// Читаем его длину
					tempString = sr.Read(2);
					strlen = int.Parse(tempString);
					tempString = sr.Read(strlen);
					this.FromBcrt = tempString;

					// Читаем FRSB
					tempString = sr.Read(4);
				}

				if (tempString == "FRSB")
				{
					// Читаем его длину
					tempString = sr.Read(2);
					strlen = int.Parse(tempString);
					tempString = sr.Read(strlen);
					this.FromSbcd = tempString;

					// Читаем FRJD
					tempString = sr.Read(4);
				}

				if (tempString == "FRJD")
				{
					// Читаем его длину
					tempString = sr.Read(2);
					strlen = int.Parse(tempString);
					tempString = sr.Read(strlen);
					this.FromJmid = tempString;

					// Читаем FROW
					tempString = sr.Read(4);
				}

				if (tempString == "FROW")
				{
					// Читаем его длину
					tempString = sr.Read(2);
					strlen = int.Parse(tempString);
					tempString = sr.Read(strlen);
					this.FromOwid = tempString;

					// Читаем FRLG
					tempString = sr.Read(4);
				}

				if (tempString == "FRLG")
				{
					// Читаем его длину
					tempString = sr.Read(2);
					strlen = int.Parse(tempString);
					tempString = sr.Read(strlen);
					this.FromLogin = tempString;

					// Читаем FRCP
					tempString = sr.Read(4);
				}

				if (tempString == "FRCP")
				{
					// Читаем его длину
					tempString = sr.Read(2);
					strlen = int.Parse(tempString);
					tempString = sr.Read(strlen);
					this.FromComp = tempString;

					// Читаем TOSB
					tempString = sr.Read(4);
				}


				if (tempString == "TOSB")
				{
					// Читаем его длину
					tempString = sr.Read(2);
					strlen = int.Parse(tempString);
					tempString = sr.Read(strlen);
					this.ToSbcd = tempString;

					// Читаем TOJD
					tempString = sr.Read(4);
				}
				if (tempString == "TOJD")
				{
					// Читаем его длину
					tempString = sr.Read(2);
					strlen = int.Parse(tempString);
					tempString = sr.Read(strlen);
					this.ToJmid = tempString;

					// Читаем TOOW
					tempString = sr.Read(4);
				}
				if (tempString == "TOOW")
				{
					// Читаем его длину
					tempString = sr.Read(2);
					strlen = int.Parse(tempString);
					tempString = sr.Read(strlen);
					this.ToOwid = tempString;

					// Читаем TOLG
					tempString = sr.Read(4);
				}
				// TOLG and TOCP, like BODY, carry 4-digit lengths, while the other fields use 2
				// digits; e.g. "TOLG0005ivanx".
				if (tempString == "TOLG")
				{
					// Читаем его длину
					tempString = sr.Read(4);
					strlen = int.Parse(tempString);
					tempString = sr.Read(strlen);
					this.ToLogin = tempString;

					// Читаем TOCP
					tempString = sr.Read(4);
				}
				if (tempString == "TOCP")
				{
					// Читаем его длину
					tempString = sr.Read(4);
					strlen = int.Parse(tempString);
					tempString = sr.Read(strlen);
					this.ToComp = tempString;

					// Читаем TYPE
					tempString = sr.Read(4);
				}


				// TYPE and BODY are the only fields the message must contain; any other tag here
				// raises InvalidOperationException.
				if (tempString == "TYPE")
				{
					// Читаем его длину
					tempString = sr.Read(2);
					strlen = int.Parse(tempString);
					tempString = sr.Read(strlen);
					this.Type = tempString;

					// Читаем BODY
					tempString = sr.Read(4);
				}
				else
					throw new InvalidOperationException("Неверный формат сообщения: " + serializedValue);

				if (tempString == "BODY")
				{
					// Читаем его длину
					tempString = sr.Read(4);
					strlen = int.Parse(tempString);
					tempString = sr.Read(strlen);
					this.Body = tempString;
				}
				else
					throw new InvalidOperationException("Неверный формат сообщения: " + serializedValue);
			}

			// Only "EVNT" and "EVN2" bodies are parsed further as events; for every other type
			// Event stays null.
			if (this.Type == "EVNT" || this.Type == "EVN2")
			{
				this.Event = new RRESStyleEvent(this.Body);
			}
		}

		#region Аттрибуты


		/// <summary>
		/// Приоритет сообщения
		/// </summary>
		public int Prioritet { get; private set; }

		/// <summary>
		/// Банковский код источника
		/// </summary>
		public string FromBcrt { get; private set; }

		/// <summary>
		/// свифтовский код источника
		/// </summary>
		public string FromSbcd { get; private set; }

		/// <summary>
		/// Код источника в JMS
		/// </summary>
		public string FromJmid { get; private set; }

		/// <summary>
		///  Код источника в OpenWay
		/// </summary>
		public string FromOwid { get; private set; }

		/// <summary>
		/// Логин источника в MQ
		/// </summary>
		public string FromLogin { get; private set; }

		/// <summary>
		/// Компонент-источник в MQ
		/// </summary>
		public string FromComp { get; private set; }

		/// <summary>
		/// Свифт-код, для получения сообщения
		/// </summary>
		public string ToSbcd { get; private set; }

		/// <summary>
		/// код получателя в JMS
		/// </summary>
		public string ToJmid { get; private set; }

		/// <summary>
		/// код получателя в OpenWay
		/// </summary>
		public string ToOwid { get; private set; }

		/// <summary>
		/// Логин пользователя для получения сообщения в MQ
		/// </summary>
		public string ToLogin { get; private set; }

		/// <summary>
		/// Компонент-получатель сообщения
		/// </summary>
		public string ToComp { get; private set; }

		/// <summary>
		/// Тип сообщения
		/// </summary>
		public string Type { get; private set; }

		/// <summary>
		/// Тело сообщения
		/// </summary>
		public string Body { get; private set; }

		/// <summary>
		/// длина сообщения
		/// </summary>
		public int Length { get; private set; }

		/// <summary>
		/// Событие, пришедшее в сообщении
		/// </summary>
		public RRESStyleEvent Event { get; private set; }
		#endregion
	}
}
