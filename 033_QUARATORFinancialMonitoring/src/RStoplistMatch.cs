/*
 * Represents one stoplist match as an RObject backed by an H07 row. Attributes map each property
 * to an H07 column and to parameters of the save and delete procedures. The parameterless
 * constructor marks the object as loaded from a cursor, so its ID is read from H07OBID. The value
 * constructor builds a one-row DataTable and runs it through VirtLoad. The provider-based VirtLoad
 * reads H07 by ID only for objects not loaded from a cursor. LoadByParameters returns the first
 * H07 row that matches the given values, or else a new unsaved object filled with them.
 */
#region Using

using System;
using System.Data;

using QUARATOR.Core;

using QUARATOR.Common;

using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.Legal;

using QUARATOR.BusinessFactory;

using QUARATOR.FinancialMonitoring.General;

using QUARATOR.Utils;

#endregion Using

namespace QUARATOR.FinancialMonitoring
{
	/// <summary>
	/// The ID is passed to the save procedure as InputOutput p_nOBID, so the procedure can return a
	/// new ID. The New flag goes in as p_nNew.
	/// </summary>
	[RSavedProcedure("TERROR_PCKG.StoplistMatch_Save", AutoAddErrorParam = false)]
	[RSavedClassProperty("p_nOBID", "p_nOBID", "ID", LoadOraType = DbParameterType.Number, LoadDirection = ParameterDirection.Input, SavedOraType = DbParameterType.Number, SavedDirection = ParameterDirection.InputOutput)]
	[RSavedClassProperty("", "p_nNew", "New", SavedOraType = DbParameterType.Number, SavedDirection = ParameterDirection.Input)]
	[RDeleteProcedure("TERROR_PCKG.H07_DELETE", AutoAddErrorParam = false)]
	public class RStoplistMatch : RObject, IStoplistMatch
	{
		#region Private members

		/// <summary>
		/// При создании объекта в конструкторе обнуляется в true
		/// При загрузке из кургсора (virtLoad(IDataRecord) при true получает ID из курсора
		/// </summary>
		private bool m_bLoadFromRecord;
		
		/// <summary>
		/// Объект новости стоп-листа
		/// </summary>
		private decimal m_nStoplistEntryID;

		/// <summary>
		/// Объект стоп-листа
		/// </summary>
		private decimal m_nStoplistID;
		
		/// <summary>
		/// Номер записи стоп-листа
		/// </summary>
		private decimal m_nStoplistSubjectNumber;
		
		/// <summary>
		/// Ид участника
		/// </summary>
		private decimal m_nMemberID;

		/// <summary>
		/// Статус субъекта
		/// </summary>
		private short m_MemberStatusInner;
		
		/// <summary>
		/// Дата инициации записи
		/// </summary>
		private DateTime m_dtMatchDate;
		
		/// <summary>
		/// Примечание
		/// </summary>
		private string m_sRemark;
		
		/// <summary>
		/// Маска типов анкетных данных, по которым произошло сравнение
		/// </summary>
		private decimal m_nMask;

		/// <summary>
		/// Статус совпадения
		/// </summary>
		private short m_nMatchStatusInner;

		/// <summary>
		/// Коэффициент совпадения
		/// </summary>
		private float? m_nMatchingCoefficient;

		/// <summary>
		/// По скольким документам проанализировано
		/// </summary>
		private decimal m_nByDocumentsRange;

		#endregion Private members

		#region Constructors

		/// <summary>
		/// Конструктор объекта
		/// </summary>
		/// <param name="bNew">
		/// true - созать новый объект
		/// false - создать ранее существовавший объект
		/// </param>
		public RStoplistMatch(bool bNew) : base(bNew) { }

		/// <summary>
		/// Конструктор объекта
		/// </summary>
		public RStoplistMatch() : base()
		{
			// Only this constructor sets the flag. The bNew constructor leaves it false, so its
			// objects read H07 by ID and never take the ID from a record.
			m_bLoadFromRecord = true;
		}

		/// <summary>
		/// Конструктор объекта
		/// </summary>
		/// <param name="stoplistMatchID">Идентификатор соответствия</param>
		/// <param name="stoplistEntryID">Идентификатор совпавшего вхождения в стоп-лист</param>
		/// <param name="stoplistID">Идентификатор стоп-листа</param>
		/// <param name="stoplistEntryNumber">Номер вхождения в стоп-листе</param>
		/// <param name="memberID">Идентификатор совпавшего участника</param>
		/// <param name="memberStatus">Тип совпавшего объекта</param>
		/// <param name="matchStatus">Статус соответствия</param>
		/// <param name="mask">Флаги полей участника, по которым было найдено совпадение со стоп-листом</param>
		public RStoplistMatch(decimal stoplistMatchID, decimal stoplistEntryID, decimal stoplistID, decimal stoplistEntryNumber, decimal memberID, RObjectStandardTypes memberStatus, StoplistMatchStatus matchStatus, decimal mask)
		{
			// The flag is false because the DataTable row never fills h07obid. Reading that DBNull
			// with Convert.ToDecimal in VirtLoad would throw. The ID is set through SetID instead.
			_IsLoad = true;
			m_bLoadFromRecord = false;

			// The columns copy H07's names so VirtLoad can read the row as if it came from the
			// database. h07ldat, h07rmrk, h07coef and h07rang stay DBNull.
			using (DataTable dtblRecord = new DataTable())
			{
				dtblRecord.Columns.Add("h07obid", typeof(decimal));
				dtblRecord.Columns.Add("h07slen", typeof(decimal));
				dtblRecord.Columns.Add("h07slid", typeof(decimal));
				dtblRecord.Columns.Add("h07trid", typeof(decimal));
				dtblRecord.Columns.Add("h07mbid", typeof(decimal));
				dtblRecord.Columns.Add("h07mbst", typeof(decimal));
				dtblRecord.Columns.Add("h07stat", typeof(decimal));
				dtblRecord.Columns.Add("h07ldat", typeof(DateTime));
				dtblRecord.Columns.Add("h07rmrk", typeof(string));
				dtblRecord.Columns.Add("h07mask", typeof(decimal));
				dtblRecord.Columns.Add("h07coef", typeof(decimal));
				dtblRecord.Columns.Add("h07rang", typeof(decimal));

				DataRow dtrRow = dtblRecord.NewRow();
				SetID(stoplistMatchID);
				dtrRow["h07slen"] = stoplistEntryID;
				dtrRow["h07slid"] = stoplistID;
				dtrRow["h07trid"] = stoplistEntryNumber;
				dtrRow["h07mbid"] = memberID;
				// The enums are cast to decimal to fit the decimal columns. memberStatus and
				// matchStatus come back through the short-backed properties.
				dtrRow["h07mbst"] = (decimal)memberStatus;
				dtrRow["h07stat"] = (decimal)matchStatus;
				dtrRow["h07mask"] = mask;
				dtblRecord.Rows.Add(dtrRow);
				using (DataTableReader dtrReader = dtblRecord.CreateDataReader())
				{
					// The table holds exactly one row, so VirtLoad runs once.
					while (dtrReader.Read())
					{
						VirtLoad(dtrReader);
					}
				}
			}
		}
		#endregion Constructors


		#region IStoplistMatch Members

		/// <summary>
		/// Объект новости стоп-листа
		/// </summary>
		[RSavedProperty("h07slen", "p_nSLEN")]
		[RSavedProperty("p_nSLEN", "", LoadOraType = DbParameterType.Number, LoadDirection = ParameterDirection.Input)]
		public decimal StoplistEntryID
		{
			// Every getter in this class calls CheckLoad before returning its field. Setters do
			// not, so assigning a value does not trigger a load.
			get
			{
				CheckLoad();
				return m_nStoplistEntryID;
			}
			set
			{
				m_nStoplistEntryID = value;
			}
		}

		/// <summary>
		/// Можно в любой момент получить:
		/// StoplistEntry.Stoplist - Объект стоп-листа
		/// Но лучше всё таки, когда можно его куда-то присвоить или как-нибудь ещё адресовать,
		/// работать с добавленным свойством
		/// </summary>
		[RSavedProperty("p_nSLID", "", LoadOraType = DbParameterType.Number, LoadDirection = ParameterDirection.Input)]
		[RSavedProperty("h07slid", "p_nSLID")]
		public decimal StoplistID
		{
			get
			{
				CheckLoad();
				return m_nStoplistID;
			}
			set
			{
				m_nStoplistID = value;
			}
		}

		/// <summary>
		/// Номер записи стоп-листа
		/// </summary>
		[RSavedProperty("h07trid", "p_nTRID")]
		[RSavedProperty("p_nTRID", "", LoadOraType = DbParameterType.Number, LoadDirection = ParameterDirection.Input)]
		public decimal StoplistSubjectNumber
		{
			get
			{
				CheckLoad();
				return m_nStoplistSubjectNumber;
			}
			set
			{
				m_nStoplistSubjectNumber = value;
			}
		}

		/// <summary>
		/// Ид участника
		/// </summary>
		[RSavedProperty("h07mbid", "p_nMBID")]
		[RSavedProperty("p_nMBID", "", LoadOraType = DbParameterType.Number, LoadDirection = ParameterDirection.Input)]
		public decimal MemberID
		{
			get
			{
				CheckLoad();
				return m_nMemberID;
			}
			set
			{
				m_nMemberID = value;
			}
		}

		/// <summary>
		/// Статус участника
		/// </summary>
		[RSavedProperty("p_nMBST", "", LoadOraType = DbParameterType.Number, LoadDirection = ParameterDirection.Input)]
		[RSavedProperty("h07mbst", "p_nMBST")]
		private short MemberStatusInner
		{
			get
			{
				CheckLoad();
				return m_MemberStatusInner;
			}
			set
			{
				m_MemberStatusInner = value;
			}
		}


		/// <summary>
		/// Статус участника RObjectStandardTypes.ClientNatural или RObjectStandardTypes.ClientNotNatural
		/// </summary>
		public RObjectStandardTypes MemberStatus
		{
			get
			{
				// The stored short is cast straight to the enum. A value with no matching member
				// passes through unchecked.
				return (RObjectStandardTypes)MemberStatusInner;
			}
			set
			{
				MemberStatusInner = (short)value;
			}
		}

		/// <summary>
		/// Дата инициации записи
		/// </summary>
		[RSavedProperty("H07LDAT", "p_dLDAT")]
		public DateTime MatchDate
		{
			get
			{
				CheckLoad();
				return m_dtMatchDate;
			}
			set
			{
				m_dtMatchDate = value;
			}
		}

		/// <summary>
		/// Примечание
		/// </summary>
		[RSavedProperty("H07RMRK", "p_sRMRK")]
		public string Remark
		{
			get
			{
				CheckLoad();
				// A null remark is replaced with an empty string and kept, so readers never get
				// null.
				if (m_sRemark == null)
				{
					m_sRemark = string.Empty;
				}
				return m_sRemark;
			}
			set
			{
				m_sRemark = value;
			}
		}

		/// <summary>
		/// Маска типов анкетных данных, по которым произошло сравнение
		/// </summary>
		[RSavedProperty("H07MASK", "p_nMASK")]
		public decimal Mask
		{
			get
			{
				CheckLoad();
				return m_nMask;
			}
			set
			{
				m_nMask = value;
			}
		}

		/// <summary>
		/// Статус совпадения
		/// </summary>
		[RSavedProperty("p_nSTAT", "", LoadOraType = DbParameterType.Number, LoadDirection = ParameterDirection.Input)]
		[RSavedProperty("h07stat", "p_nSTAT")]
		private short MatchStatusInner
		{
			get
			{
				CheckLoad();
				return m_nMatchStatusInner;
			}
			set
			{
				m_nMatchStatusInner = value;
			}
		}

		/// <summary>
		/// Статус совпадения
		/// </summary>
		public StoplistMatchStatus MatchStatus
		{
			get
			{
				// Like MemberStatus, the stored short is cast to StoplistMatchStatus without range
				// checks.
				return (StoplistMatchStatus)MatchStatusInner;
			}
			set
			{
				MatchStatusInner = (short)value;
			}
		}

		/// <summary>
		/// Коэффициент совпадения
		/// </summary>
		[RSavedProperty("H07COEF", "p_nCOEF")]
		public float? MatchingCoefficient
		{
			get
			{
				CheckLoad();
				// The coefficient is nullable. The value constructor never sets it.
				return m_nMatchingCoefficient;
			}
			set
			{
				m_nMatchingCoefficient = value;
			}
		}

		/// <summary>
		/// По скольким документам проанализировано
		/// </summary>
		[RSavedProperty("H07RANG", "p_nRANG")]
		public decimal ByDocumentsRange
		{
			get
			{
				CheckLoad();
				return m_nByDocumentsRange;
			}
			set
			{
				m_nByDocumentsRange = value;
			}
		}

		#endregion

		protected override void Initialize()
		{
			base.Initialize();
			// The object type is fixed to StoplistMatch after the base initialization.
			SetTypeID(RObjectStandardTypes.StoplistMatch);
		}

		protected override void VirtLoad(System.Data.IDataRecord rec)
		{
			if (m_bLoadFromRecord)
			{
				// Only objects made by the parameterless constructor take their ID from the
				// record's H07OBID column, before the base load runs.
				SetID(Convert.ToDecimal(rec["H07OBID"]));
			}

			base.VirtLoad(rec);
		}

		protected override void VirtLoad(IRSaveProvider pConnection)
		{
			// For objects loaded from a cursor this method does nothing.
			if (!m_bLoadFromRecord)
			{
				const string sSQLStatement =
				  @"SELECT * 
                    FROM H07 
                    WHERE H07OBID = :nOBID";

				RBaseCommand rbcmdCommand = new RBaseCommand(sSQLStatement);
				rbcmdCommand.Parameters.Add("nOBID", ID);

				using (IRDataReader irdrReader = pConnection.ExecuteReader(rbcmdCommand.SQL, rbcmdCommand.Parameters))
				{
					// All rows are fetched into a DataTable, but only the first is used.
					DataTable dtblTable = irdrReader.FetchInDataTable(int.MaxValue);
					using (DataTableReader dtrReader = new DataTableReader(dtblTable))
					{
						if (dtrReader.Read())
						{
							Load(dtrReader);
						}
						else
						{
							// A missing H07 row for this ID raises
							// RStoplistMatchNotFoundException.
							throw new RStoplistMatchNotFoundException(ID);
						}
					}
				}
			}
		}

		public static RStoplistMatch LoadByParameters(decimal? stoplistEntryID, decimal? stoplistID, decimal? stoplistEntryNumber, decimal? memberID, RObjectStandardTypes? memberStatus, StoplistMatchStatus? matchStatus, decimal? mask)
		{
			RStoplistMatch result;

			using (IRSaveProvider irsPProvider = REnvironment.Current.SaveProviderPool.GetProvider())
			{
				// nvl(:p, col) turns a null parameter into "any value" for that column. Example:
				// with only memberID 10 and a status given, all rows of member 10 with that status
				// match. A row with NULL in any listed column never matches, because NULL = NULL
				// is not true.
				const string sSQLStatement =
				  @"SELECT * 
                        FROM H07 
                       WHERE H07SLEN = nvl(:nSLEN,H07SLEN) AND
                             H07SLID = nvl(:nSLID,H07SLID) AND
                             H07TRID = nvl(:nTRID,H07TRID) AND
                             H07MBID = nvl(:nMBID,H07MBID) AND
                             H07MBST = nvl(:nMBST,H07MBST) AND
                             H07STAT = nvl(:nSTAT,H07STAT) AND
                             H07MASK = nvl(:nMASK,H07MASK)
                    ";

				RBaseCommand rbcmdCommand = new RBaseCommand(sSQLStatement);
				rbcmdCommand.Parameters.Add("nSLEN", stoplistEntryID);
				rbcmdCommand.Parameters.Add("nSLID", stoplistID);
				rbcmdCommand.Parameters.Add("nTRID", stoplistEntryNumber);
				rbcmdCommand.Parameters.Add("nMBID", memberID);
				// The enum is converted to decimal, and a missing value stays null so nvl ignores
				// that column.
				rbcmdCommand.Parameters.Add("nMBST", memberStatus.HasValue ? (decimal?)memberStatus : (decimal?)null);
				rbcmdCommand.Parameters.Add("nSTAT", matchStatus.HasValue ? (decimal?)matchStatus : (decimal?)null);
				rbcmdCommand.Parameters.Add("nMASK" , mask);

				using (IRDataReader irdrReader = irsPProvider.ExecuteReader(rbcmdCommand.SQL, rbcmdCommand.Parameters))
				{
					DataTable dtblTable = irdrReader.FetchInDataTable(int.MaxValue);
					using (DataTableReader dtrReader = new DataTableReader(dtblTable))
					{
						// There is no ORDER BY, so when several rows match, which one comes first
						// is not fixed.
						if (dtrReader.Read())
						{
							// The parameterless constructor makes Load take the ID from the row's
							// H07OBID.
							result = new RStoplistMatch();
							result.Load(dtrReader);
						}
						else
						{
							result = new RStoplistMatch();
							// No row found: the object is marked loaded and New, and only the
							// supplied values are set. Other fields keep their defaults, and
							// nothing is saved here.
							result._IsLoad = true;
							result.New = true;

							if (stoplistEntryID.HasValue)
							{
								result.StoplistEntryID = stoplistEntryID.Value;
							}

							if (stoplistID.HasValue)
							{
								result.StoplistID = stoplistID.Value;
							}

							if (stoplistEntryNumber.HasValue)
							{
								result.StoplistSubjectNumber = stoplistEntryNumber.Value;
							}

							if (memberID.HasValue)
							{
								result.MemberID = memberID.Value;
							}

							if (memberStatus.HasValue)
							{
								result.MemberStatus = memberStatus.Value;
							}

							if (matchStatus.HasValue)
							{
								result.MatchStatus = matchStatus.Value;
							}

							if (mask.HasValue)
							{
								result.Mask = mask.Value;
							}
						}
					}
				}
			}

			return result;
		}
	}
}
