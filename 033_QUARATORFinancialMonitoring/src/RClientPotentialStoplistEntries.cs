/*
 * Finds the stoplist matches a client would have, without reading saved H07 rows. The client's
 * data is flattened into one caret-separated string and bound as :sNewClientInfo. A subclass
 * places a stoplist-search function call into the {0} slot of a shared template, which casts the
 * function's result to StopList_Match_t and reshapes it into H07-style columns joined to H02. Load
 * calls GetSqlStatement and GetClientParametersForStoplistSearchString, which the natural and
 * legal subclasses supply. It then turns every row into an RStoplistMatchExtended.
 */
namespace QUARATOR.FinancialMonitoring
{
	#region Using

	using System;
	using System.Linq;

	using QUARATOR.Business.Core;
	using QUARATOR.Business.Client;
	using QUARATOR.Business.Legal;

	using QUARATOR.Common;

	#endregion Using

	/// <summary>
	/// Список потенциальных совпадений со стоп-листами
	/// </summary>
	public abstract class RClientPotentialStoplistEntries<T> : RStoplistMatchesList, IClientPotentialStoplistEntries
		where T : IClient
	{
		private T m_Client;

		/// <summary>
		/// h07obid and h07mbid are 0 because these rows are not saved yet. row_number keeps only
		/// the row with the lowest h14prty for each slid, trid and mbst, so duplicate hits on one
		/// stoplist subject collapse to one row. Because h14 is LEFT JOINed, a match with no h14
		/// row still appears, with a null priority. {0} is the only format placeholder, so the
		/// template must gain no other braces.
		/// </summary>
		protected string m_sSQLStatement = @"        
        SELECT *
              FROM (  
                SELECT  0 as h07obid,       -- Записи еще нет
                        SLEN as h07slen,
                        SLID as h07slid, 
                        TRID as h07trid, 
                        0 as h07mbid,       -- Ид клиента заполним на сохранении
                        sysdate as h07ldat,
                        '' as h07rmrk,
                        mbst as h07mbst,                    
                        mask as h07mask,
                        coef as h07coef,
                        range as h07rang,
                        0 as h07stat,
                        msid as h14msid,                   
                        row_number() over(PARTITION BY slid, trid, mbst ORDER BY h14prty) AS rn,
                        h02.*
                  FROM TABLE(CAST({0} AS StopList_Match_t))
                  JOIN H02 ON h02obid = slen
                  LEFT JOIN h14 ON h14msid = msid
                   ) potential
              WHERE rn = 1                      
            ORDER BY h07slid, h07trid
        ";
		/// <summary>
		/// Конструктор
		/// </summary>
		public RClientPotentialStoplistEntries(T client): base()
		{
			m_Client = client;
		}

		protected abstract string GetSqlStatement();

		/// <summary>
		/// Загрузка
		/// </summary>
		public override void Load()
		{
			using (IRSaveProvider irsProvider = QUARATOR.Common.REnvironment.Current.SaveProviderPool.GetProvider())
			{
				RBaseCommand rbcmdCommand = new RBaseCommand(GetSqlStatement());
				// Параметры клиента
				rbcmdCommand.Parameters.Add("sNewClientInfo", GetClientParametersForStoplistSearchString(m_Client));

				using (IRDataReader irrdReader = irsProvider.ExecuteReader(rbcmdCommand.SQL, rbcmdCommand.Parameters))
				{
					while (irrdReader.Read())
					{
						RStoplistMatchExtended stoplistMatchExtended = new RStoplistMatchExtended();
						stoplistMatchExtended.ExtendedLoad(irrdReader);

						this.Add(stoplistMatchExtended);
					}
				}
			}
		}

		/// <summary>
		/// Формирование строки параметров клиента
		/// </summary>
		public abstract string GetClientParametersForStoplistSearchString(T client);

	}

	/// <summary>
	/// Список потенциальных совпадений со стоп-листами для нового физика
	/// </summary>
	public class RNaturalClientPotentialStoplistEntries : RClientPotentialStoplistEntries<QUARATOR.Business.Client.INatural>
	{
		public RNaturalClientPotentialStoplistEntries(QUARATOR.Business.Client.INatural client)
			: base(client)
		{
		}

		protected override string GetSqlStatement()
		{
			// The natural-client search function is called with the client string and four fixed
			// arguments.
			return string.Format(m_sSQLStatement, "TERROR_PCKG.Find_Client_In_StopList(NULL, :sNewClientInfo, NULL, 0, 0)");
		}

		/// <summary>
		/// Формирование строки параметров клиента
		/// </summary>
		public override string GetClientParametersForStoplistSearchString(QUARATOR.Business.Client.INatural client)
		{
			// Example: surname A, first name B, patronymic C, born 1 Feb 1990, ID 15 and INN 123
			// give F:A^I:B^O:C^B:01.02.1990^MBID:15^INN:123. A missing birth date leaves B: empty.
			// A null NAMF, NAMI, NAMO or INN throws on Trim.
			string sClientParamsString = string.Format("F:{0}^I:{1}^O:{2}^B:{3}^MBID:{4}^INN:{5}",
							client.NAMF.Trim(), // Фамилия
							client.NAMI.Trim(), // Имя
							client.NAMO.Trim(), // Отчество
							client.BITH.HasValue ? client.BITH.Value.ToString("dd.MM.yyyy") : string.Empty, // Дата Рождения
							(long)client.ID,  // Ид клиента
							client.INN.Trim());	// ИНН

			if (client.IdentDocs.Any())
			{
				foreach (QUARATOR.Business.Client.INaturalIdentDoc identDoc in client.IdentDocs.Where(x => !x.Deleted))
				{
					// Deleted documents are skipped. An inactive document sends its type ID
					// negated, so type 21 becomes D:-21. Series and number are appended untrimmed,
					// one ^D^S^N group per document.
					int type = identDoc.IsActive ? 1 : -1;
					sClientParamsString += string.Format("^D:{0}^S:{1}^N:{2}",
									(long)identDoc.Type.ID * type, // ТД
									identDoc.Series, // Серия
									identDoc.Number); // Номер 
				}
			}
			return sClientParamsString;
		}
	}

	/// <summary>
	/// Список потенциальных совпадений со стоп-листами для нового юрика
	/// </summary>
	public class RLegalClientPotentialStoplistEntries : RClientPotentialStoplistEntries<QUARATOR.Business.Legal.ILegal>
	{
		public RLegalClientPotentialStoplistEntries(QUARATOR.Business.Legal.ILegal client):base(client)
		{

		}

		protected override string GetSqlStatement()
		{
			// Legal clients use a separate search function that takes one argument fewer than the
			// natural-client one.
			return string.Format(m_sSQLStatement, "TERROR_PCKG.Find_JClient_In_StopList(NULL, :sNewClientInfo, NULL, 0)");
		}

		#region Формирование строки с данными подразделения, для поиска совпадения в СЛ
		/// <summary>
		/// Формирование строки параметров клиента
		/// </summary>
		public override string GetClientParametersForStoplistSearchString(QUARATOR.Business.Legal.ILegal client)
		{
			string sClientParamsString = string.Empty;
			QUARATOR.Business.Legal.ILegal jClient = client;

			// Example: name X, INN 77 and ID 9 give N:X^INN:77^MBID:9. No documents are added for
			// legal clients.
			sClientParamsString = string.Format("N:{0}^INN:{1}^MBID:{2}",
				jClient.Name.Trim(), // название
				jClient.INN.Trim(),	// ИНН
				(long)jClient.ID);  // Ид клиента

			return sClientParamsString;

		}
		#endregion
	}
}
