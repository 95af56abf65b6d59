/*
 * Asks REGLAMENT.TypicalReglament_GetNextDate for the next date range of a typical reglament. The
 * reglament's ID and type ID and the starting date are fixed in the constructor and sent as
 * inputs. The range comes back through the p_dtResultFrom and p_dtResultTo outputs into
 * ResultDateFrom and ResultDateTo. The error parameter is added automatically.
 */
using System;
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager.Reglament.Service
{
	[RServiceName("REGLAMENT.TypicalReglament_GetNextDate", AutoAddErrorParam=true)]
	internal class RTypicalReglamentGetNextGroupDateService : RExecServiceAdapter
	{
		private decimal m_TypicalReglamentID;	// ID Регламентной операции, по которой получаем следующую группу
		private decimal m_TypicalReglamentTypeID;	// Тип объекта ID Регламентной операции, по которой получаем следующую группу
		private DateTime m_OriginTo;				// Исходная дата
		private DateTime m_ResultFrom;				// Вычесленная дата
		private DateTime m_ResultTo;				// Вычесленная дата

		public RTypicalReglamentGetNextGroupDateService(RBaseTypicalReglament typicalReglament, DateTime dateTo) : base()
		{
			m_TypicalReglamentID = typicalReglament.ID;
			m_TypicalReglamentTypeID = typicalReglament.TypeID;
			m_OriginTo = dateTo;
		}
		
		[RServiceProperty("p_nT16PFID", Direction=ParameterDirection.Input, OutDbType=DbParameterType.Number)]
		public decimal TypicalReglamentID
		{
			get {
				return m_TypicalReglamentID;
			}
		}
		
		[RServiceProperty("p_nT16OBTP", Direction=ParameterDirection.Input, OutDbType=DbParameterType.Number)]
		public decimal TypicalReglamentTypeID
		{
			get {
				return m_TypicalReglamentTypeID;
			}
		}
		
		/// <summary>
		/// The starting date is sent as p_dtOriginTo exactly as given to the constructor.
		/// </summary>
		[RServiceProperty("p_dtOriginTo", Direction=ParameterDirection.Input, OutDbType=DbParameterType.Date)]
		public DateTime OriginDateTo
		{
			get {
				return m_OriginTo;
			}
		}
		
		/// <summary>
		/// Read both result dates only after the call; until then they hold default(DateTime),
		/// because the constructor never sets them.
		/// </summary>
		[RServiceProperty("p_dtResultFrom", Direction=ParameterDirection.Output, OutDbType=DbParameterType.Date)]
		public DateTime ResultDateFrom
		{
			get {
				return m_ResultFrom;
			}
			private set {
				m_ResultFrom = value;
			}
		}
		[RServiceProperty("p_dtResultTo", Direction=ParameterDirection.Output, OutDbType=DbParameterType.Date)]
		public DateTime ResultDateTo
		{
			get {
				return m_ResultTo;
			}
			private set {
				m_ResultTo = value;
			}
		}
	}
}
