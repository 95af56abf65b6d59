/*
 * Loads the stoplist matches that a natural client had at the last stage before a given stage of
 * an operation. The query picks the client's m10 row for the operation at the highest stage below
 * the given one and maps its m10prid to a slice ID. It then joins the h_h07 rows of that slice
 * with their H02 entries. The constructor only stores the client, operation ID and stage. Load
 * runs the query and appends one RStoplistMatchExtended per row.
 */
namespace QUARATOR.FinancialMonitoring
{
	#region Using


	using QUARATOR.Business.Core;
	using QUARATOR.Business.Client;

	using QUARATOR.Common;

	#endregion Using

	/// <summary>
	/// Список совпадений со стоп-листами до текущей операции клиента
	/// </summary>
	public class RClientCurOpererationPrevStoplistEntries : RStoplistMatchesList, IClientPotentialStoplistEntries
	{
		private decimal m_nOPID;
		private int m_nPHID;
		private QUARATOR.Business.Client.INatural m_Client;
		/// <summary>
		/// Only m10 rows with m10rblt = 1 count. Example: the client has stages 1, 3 and 5 and
		/// :nPHID is 5, so MAX gives 3. With no earlier stage, MAX is NULL, nothing matches and the
		/// list gets no rows. The scalar subquery turns the found row's m10prid into the m10rtid
		/// that h07htid is joined on.
		/// </summary>
		string m_sSQLStatement = @"
		SELECT h_h07.*,
               H02.*
          FROM (
                SELECT m10htid, --ИД среза, соответствующего последнему предшествующему этапу по данному клиенту в текущей операции
                       m10prid, -- предыдущее состояние
                       (SELECT m10rtid FROM m10 prev WHERE prev.m10htid = e.m10prid) AS prev_htid
                  FROM m10 e
                 WHERE m10opid = :nOPID
                   AND m10obid = :nCLID
                   AND m10obtp = :nOBTP
                   AND m10rblt = 1   
                   AND m10phid = (
                                 -- Максимальный номер этапа, изменивший данный в H07 по данному объекту
                                  SELECT MAX(i.m10phid) 
                                    FROM m10 i 
                                   WHERE i.m10obid = e.m10obid
                                     AND i.m10obtp = e.m10obtp
                                     AND i.m10opid = e.m10opid
                                     AND i.m10phid < :nPHID
                                 )
              )
         JOIN h_h07 ON h07htid = prev_htid
         JOIN H02 ON H02OBID = H07SLEN";
		/// <summary>
		/// Конструктор
		/// </summary>
		public RClientCurOpererationPrevStoplistEntries(QUARATOR.Business.Client.INatural client, decimal nOPID, int nPHID): base()
		{
			m_Client = client;
			m_nOPID = nOPID;
			m_nPHID = nPHID;
		}

		/// <summary>
		/// Загрузка
		/// </summary>
		public override void Load()
		{
			// The provider comes from the shared pool and is disposed when the using block ends.
			using (IRSaveProvider irsProvider = QUARATOR.Common.REnvironment.Current.SaveProviderPool.GetProvider())
			{
				RBaseCommand rbcmdCommand = new RBaseCommand(m_sSQLStatement);
				// Срез соответствующий для последнему предшествующему этапу для данного клиента
				rbcmdCommand.Parameters.Add("nOPID", m_nOPID);
				rbcmdCommand.Parameters.Add("nPHID", m_nPHID);
				// m_Client is dereferenced here, so a null client fails only when Load runs, not
				// in the constructor.
				rbcmdCommand.Parameters.Add("nCLID", m_Client.ID);
				// The object type is fixed to NaturalClient, so only m10 rows for natural clients
				// are found.
				rbcmdCommand.Parameters.Add("nOBTP", (long)QUARATOR.Core.RObjectStandardTypes.NaturalClient);

				using (IRDataReader irrdReader = irsProvider.ExecuteReader(rbcmdCommand.SQL, rbcmdCommand.Parameters))
				{
					while (irrdReader.Read())
					{
						RStoplistMatchExtended stoplistMatchExtended = new RStoplistMatchExtended();
						// ExtendedLoad reads the match columns and the stoplist entry columns from
						// the same row, which is why the query selects both h_h07.* and H02.*.
						stoplistMatchExtended.ExtendedLoad(irrdReader);

						// Load never clears the list, so each call appends another full set of
						// rows.
						this.Add(stoplistMatchExtended);
					}
				}
			}
		}

	}
}
