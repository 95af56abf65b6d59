/*
 * Loads a client's current stoplist matches straight from saved H07 rows. Rows qualify when they
 * carry the client's ID and type, have H07TRID > 0 and H07STAT = 1, and bit 7 of their stoplist's
 * H01FLAG is clear. The generic base accepts any IClient, and the natural and legal subclasses
 * only fix the type argument. Each row, joined with its H02 entry, becomes one
 * RStoplistMatchExtended in the list.
 */
namespace QUARATOR.FinancialMonitoring
{
	#region Using


	using QUARATOR.Common;
	using QUARATOR.Business.Core;

	using QUARATOR.Business.Client;

	#endregion Using

	/// <summary>
	/// Список текущих совпадений со стоп-листами
	/// </summary>
	public abstract class RClientCurrentStoplistEntries<T> : RStoplistMatchesList, IClientCurrentStoplistEntries
		where T : IClient
	{
		private T m_Client;

		string m_sSQLStatement = @"
		   SELECT H07.*, H02.*
		     FROM H07
		     JOIN H02 ON H02OBID = H07SLEN
		     JOIN H01 ON H01SLID = H07SLID
		    WHERE H07MBID = :nCLID 
		      AND H07MBST = :nMBST
		      AND H07TRID > 0
		      AND H07STAT = 1
		      AND SERV.bit_get(H01FLAG,7) = 0";
		/// <summary>
		/// Конструктор
		/// </summary>
		public RClientCurrentStoplistEntries(T client)
			: base()
		{
			m_Client = client;
		}

		/// <summary>
		/// Загрузка
		/// </summary>
		public override void Load()
		{
			using (IRSaveProvider irspProvider = QUARATOR.Common.REnvironment.Current.SaveProviderPool.GetProvider())
			{
				RBaseCommand rbcmdCommand = new RBaseCommand(this.m_sSQLStatement);
				rbcmdCommand.Parameters.Add("nCLID", m_Client.ID);
				// TypeID is compared with H07MBST, so a row stored under the same ID with another
				// member type is not returned.
				rbcmdCommand.Parameters.Add("nMBST", m_Client.TypeID);

				using (System.Data.IDataReader idrReader = irspProvider.ExecuteReader(rbcmdCommand.SQL, rbcmdCommand.Parameters))
				{
					while (idrReader.Read())
					{
						RStoplistMatchExtended stoplistMatchExtended = new RStoplistMatchExtended();
						stoplistMatchExtended.ExtendedLoad(idrReader);
						// Rows are appended and the list is not cleared first, so calling Load
						// twice gives duplicates.
						this.Add(stoplistMatchExtended);
					}
				}
			}
		}

	}

	/// <summary>
	/// Список текущих совпадений со стоп-листами для физика
	/// </summary>
	public class RNaturalClientCurrentStoplistEntries : RClientCurrentStoplistEntries<QUARATOR.Business.Client.INatural>
	{
		public RNaturalClientCurrentStoplistEntries(QUARATOR.Business.Client.INatural client)
			:base(client)
		{
		}
	}

	/// <summary>
	/// Список текущих совпадений со стоп-листами для юрика
	/// </summary>
	public class RLegalClientCurrentStoplistEntries : RClientCurrentStoplistEntries<QUARATOR.Business.Legal.ILegal>
	{
		public RLegalClientCurrentStoplistEntries(QUARATOR.Business.Legal.ILegal client)
			: base(client)
		{
		}
	}
}
