using System;
using System.IO;

namespace QUARATOR.Core.Event.JMSBridge
{
	/// <summary>
	/// Событие в формате RES
	/// </summary>
	internal class RRESStyleEvent
	{
		internal RRESStyleEvent(string serializedValue)
		{
			ParseFromString(serializedValue);
		}

		/// <summary>
		/// The body is "TYPE" with a 2-digit length and a numeric code, then optional WPAR (2-digit
		/// length) and LPAR (4-digit length).
		/// </summary>
		private void ParseFromString(string serializedValue)
		{
			using (StringReader sr = new StringReader(serializedValue))
			{
				string tempString;
				int strlen;

				// Читаем TYPE
				tempString = sr.Read(4);
				if (tempString == "TYPE")
				{
					// Читаем его длину
					tempString = sr.Read(2);
					strlen = int.Parse(tempString);
					tempString = sr.Read(strlen);
					// The code is cast without range checks, so a number not listed in the enum is
					// kept as an unnamed value and produces no event.
					this.Type = (RESStyleEventType)int.Parse(tempString);

					// Читаем WPAR
					tempString = sr.Read(4);
				}

				if (tempString == "WPAR")
				{
					// Читаем его длину
					tempString = sr.Read(2);
					strlen = int.Parse(tempString);
					tempString = sr.Read(strlen);
					this.WPar = tempString;

					// Читаем LPAR
					tempString = sr.Read(4);
				}

				if (tempString == "LPAR")
				{
					// Читаем его длину
					tempString = sr.Read(4);
					strlen = int.Parse(tempString);
					tempString = sr.Read(strlen);
					this.LPar = tempString;
				}
			}
		}
		#region Аттрибуты


		/// <summary>
		/// Тип сообщения
		/// </summary>
		public RESStyleEventType Type { get; private set; }

		/// <summary>
		/// параметр типа метод
		/// </summary>
		public string WPar { get; private set; }

		/// <summary>
		/// Параметр типа числа
		/// </summary>
		public string LPar { get; private set; }
		#endregion

		/// <summary>
		/// Тип событие
		/// </summary>
		public enum RESStyleEventType
		{
			/// <summary>
			/// Абстрактный тип
			/// </summary>
			RES_SUB_ALL = -1,
			/// <summary>
			/// нижний тип
			/// </summary>
			RES_SUB_MIN = 0,
			RES_SUB_METADATA = 1,
			RES_SUB_N04 = 2,
			/// <summary>
			/// Аннулирована конвертация
			/// </summary>
			RES_SUB_CONVERTATIONDENIED = 3,
			/// <summary>
			/// Разрешена конвертация
			/// </summary>
			RES_SUB_CONVERTATIONENABLE = 4,
			/// <summary>
			/// Изменение перационной даты — операции, проходящые через бэк сразу проведены системой
			/// </summary>
			RES_SUB_OPERDATECHANGED = 5,
			RES_SUB_T16 = 6,
			/// <summary>
			/// сброс кешей
			/// </summary>
			RES_SUB_RESETALLCACHE = 7,
			RES_SUB_N78 = 8,
			RES_SUB_I24 = 9,
			RES_SUB_T12 = 10,
			RES_SUB_T13 = 11,
			RES_SUB_R04 = 12,
			RES_SUB_N59 = 13,
			RES_SUB_REFRESHRIGHTS = 14,
			RES_SUB_T81_CHANGED = 15,
			RES_SUB_ACCEPT_NEW = 16,
			RES_SUB_ACCEPT_EDIT = 17,
			RES_SUB_ACCEPT_DELETE = 18,
			RES_SUB_EXECUTE_OPERATION = 19,
			RES_SUB_ROLLBACK_OPERATION = 20,
			RES_SUB_OPERATION_ROLLBACKED = 21,
			RES_SUB_H09 = 22,
			RES_SUB_ARREST_NEW = 23,
			RES_SUB_ARREST_EDIT = 24,
			RES_SUB_ARREST_DELETE = 25,
			RES_SUB_N52 = 26,
			RES_SUB_B31 = 27,
			RES_SUB_S01 = 60,
			RES_SUB_C30 = 139,
			RES_SUB_C31 = 165,
			/// <summary>
			/// Values are not contiguous above 27; C32 = 603 and FOLDER = 604 while N80 = 196, so
			/// this list cannot be used as an ordered range.
			/// </summary>
			RES_SUB_C32 = 603,
			RES_SUB_N80 = 196,
			RES_SUB_FOLDER = 604
		}

		#region IEvent member
		/// <summary>
		/// Создает IEvent
		/// </summary>
		public IEvent Event
		{
			// A new REvent is built on every read; types not handled here, and I24 without a
			// numeric LPar, give null.
			get
			{
				REvent ev = null;
				switch (this.Type)
				{
					case RESStyleEventType.RES_SUB_OPERDATECHANGED:
						ev = new REvent(this, REventType.TriceOperationDateChanged);
						break;
					case RESStyleEventType.RES_SUB_REFRESHRIGHTS:
						ev = new REvent(this, REventType.TriceOperationRefreshRights);
						break;
					case RESStyleEventType.RES_SUB_I24:
						long par;
						// An LPar such as "0000123" becomes 123 as the event argument.
						if (!string.IsNullOrEmpty(this.LPar) && long.TryParse(this.LPar, out par))
						{
							ev = new REvent(this, REventType.TriceOperationInitialisation, par);
						}
						break;
				}

				return ev;

			}
		}



		#endregion
	}
}
