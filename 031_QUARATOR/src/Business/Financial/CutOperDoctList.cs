/*
 * Loads every row of table T61 into a static list of cutPhase records (ID, Name, Author, Tag) and
 * answers lookups by id or name from that in-memory list. The static constructor creates the list
 * and fills it once, and Reload later clears and refills the same list object. Every lookup is a
 * linear scan that stops at the first match. The lookups differ on a miss: FindByName returns -1,
 * GetId throws, and GetName and GetById return null.
 */
namespace QUARATOR.Business.Financial
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Data.SqlClient;
	using QUARATOR.Common;
	using QUARATOR.Core;
	using QUARATOR.TypeManager;

	/// <summary>
	/// Класс получения списка группировочных кодов операционных документов 
	/// Для устранения зависимости lib от фрэймворка и любого бина
	/// </summary>
	public static class CutOperDoctList
	{
		#region Виртуальное дерево с данными (кэш)
		
		/// <summary>
		/// When true, each accessor that checks it calls Reload before reading the list.
		/// </summary>
		private  static bool _isProductChanded = false;
		/// <summary>
		/// Created once in the static constructor; Reload empties and refills this same instance,
		/// so references taken from DocList see new rows.
		/// </summary>
		private  static List<cutPhase> _cutDoc;
		private  static List<cutPhase> _newDocList;
		
		
		public static List<cutPhase> DocList
		{
			get
			{
				if (_isProductChanded) Reload();
				return _cutDoc;
			}
			private set
			{
				_cutDoc = value;
			}

		}

		public static List<cutPhase> NewDocList
		{
			get
			{
				// The "703" subset is built on first access and then returned as is on later
				// calls, unless the flag is set. Its items are the same cutPhase objects held in
				// DocList.
				if (_newDocList == null || _isProductChanded)
				{
					_newDocList = new List<cutPhase>();
					foreach (cutPhase cut in DocList)
					{
						if (cut.Tag == "703")
						{
							_newDocList.Add(cut);
						}
					}
				}
				return _newDocList;
			}
		}

        /// <summary>
        /// With id &lt;= 0, any row with the name counts. Otherwise the row with that id is
        /// skipped, so a record does not clash with its own name. With a single row {1, "A"},
        /// ExistName("A", 1) is false and ExistName("A", 0) is true.
        /// </summary>
        public static bool ExistName(string name, decimal id)
		{
			if (_isProductChanded) Reload();
			foreach (cutPhase cut in DocList)
			{
                if (id <= 0)
                {
                    if (cut.Name == name)
                        return true;
                }
                else
                    if (cut.ID != id && cut.Name == name)
                        return true;
			}
			return false;
		}

		public static decimal FindByName(string name)
		{
			foreach (cutPhase cut in DocList)
			{
				if (cut.Name == name)
				{
					return cut.ID;
				}
			}
			return -1;
		}

        public static bool ExistId(decimal id)
		{
			if (_isProductChanded) Reload();
			foreach (cutPhase cut in DocList)
			{
				if (cut.ID == id)
				{
					return true;
				}
			}
			return false;
		}

		public static string GetName(decimal id)
		{
			if (_isProductChanded) Reload();
			foreach (cutPhase cut in DocList)
			{
				if (cut.ID == id)
				{
                    return cut.Name;
				}
			}
			return null;
		}

		public static decimal GetId(string name)
		{
			if (_isProductChanded) Reload();
			foreach (cutPhase cut in DocList)
			{
				if (cut.Name == name)
				{
                    return cut.ID;
				}
			}
			throw new Exception(string.Format("Не найден операционный документ  {0}", name));
		}

		public static cutPhase GetById(decimal id)
		{
			if (_isProductChanded) Reload();
			foreach (cutPhase cut in DocList)
			{
				if (cut.ID == id)
				{
                    return cut;
				}
			}
			return null;
		}

		/// <summary>
		/// Reloads first, then counts up from 1 until ExistId finds no row, so it returns the
		/// lowest free id. With ids 1, 2 and 4 it returns 3.
		/// </summary>
		public static decimal GetNextId()
		{
			Reload();
			decimal id = 1;

            for (; ExistId(id); id++)
            {
            }

            return id;
		}

		#endregion

		/// <summary>
		/// The list must exist before Reload runs, because Reload clears it rather than creating
		/// it.
		/// </summary>
		static CutOperDoctList()
		{
			_cutDoc = new List<cutPhase>();
			Reload();
		}

		public static void Reload()
		{
            string SQLstring = "Select * from T61 ";

			using (IRSaveProvider dp = REnvironment.Current.SaveProviderPool.GetProvider())
			{
				RBaseCommand cmd = new RBaseCommand(SQLstring);

				IDataReader reader = dp.ExecuteReader(cmd.SQL, cmd.Parameters);
				using (reader)
				{
					// Clearing comes after ExecuteReader, so a query that throws leaves the
					// previous rows in place.
					_cutDoc.Clear();
					while (reader.Read())
					{
						cutPhase ph = new cutPhase();
                        ph.ID = Convert.ToDecimal(reader.ReadSafety("T61FHTP"));
						ph.Name = Convert.ToString(reader.ReadSafety("T61FTPN"));
						ph.Author = Convert.ToString(reader.ReadSafety("t61arep"));
						ph.Tag = Convert.ToString(reader.ReadSafety("T61OBTP"));

						_cutDoc.Add(ph);
					}
				}
			}
		}
	}
}
