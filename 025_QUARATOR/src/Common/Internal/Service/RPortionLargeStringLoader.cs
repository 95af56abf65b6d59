using System;
using System.Data;
using System.Linq;

namespace QUARATOR.Common.Internal.Service
{
    /// <summary>
    /// Загрузчик составных объектов
    /// </summary>
    public class RPortionLargeStringLoader
    {
        private decimal largeObjectID;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="largeObjectID">Идентификатор составного объекта</param>
        public RPortionLargeStringLoader(decimal largeObjectID)
        {
            this.largeObjectID = largeObjectID;
        }

        /// <summary>
        /// Идентификатор составного объекта
        /// </summary>
        public decimal LargeObjectID
        {
            get
            {
                return largeObjectID;
            }
        }

        /// <summary>
        /// Получить часть CLOB
        /// </summary>
        /// <param name="pConnection">Соединение с БД</param>
        /// <param name="portionSize">Размер порции</param>
        /// <param name="result">Результат</param>
        /// <returns>Прочитанное число символов</returns>
        public int GetClobPortion(IRSaveProvider pConnection, int portionSize, out string result)
        {
            result = String.Empty;
            int length = 0;
            // Reads the next portion on the server side; each call continues from where the
            // previous one stopped, so callers loop until it returns 0.
            string sql = @"select XLOB.ReadClob(:nSTRF, :portionSize) AS Result from DUAL";

			RBaseCommand cmd = new RBaseCommand(sql);
			cmd.Parameters.Add("nSTRF", LargeObjectID);
			cmd.Parameters.Add("portionSize", portionSize);

			using (IDataReader dr = pConnection.ExecuteReader(cmd.SQL, cmd.Parameters))
			{
				if (dr.Read())
				{
					object value =  dr["Result"];
					// A NULL result, meaning the end of the data, leaves an empty string and a
					// length of 0.
					if (!DBNull.Value.Equals(value))
					{
						result = (string) value;
						length = result.Length;
					}
				}
			}

            return length;
        }

        /// <summary>
        /// Получить размер CLOB
        /// </summary>
        /// <param name="pConnection">Соединение с БД</param>
        /// <returns>Размер</returns>
        public decimal? GetClobLength(IRSaveProvider pConnection)
        {
            // The length may be null when the server returns no size.
            RGetXLOBLengthService service = new RGetXLOBLengthService(this.LargeObjectID);
            service.Execute(pConnection);
			return service.LargeObjectLength;
        }
    }
}
