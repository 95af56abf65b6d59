/*
 * Defines an exception for a stop-list entry that cannot be found, and an empty stop-list entry
 * whose identifier and number are both zero. The exception sends code KF001 with both identifiers
 * joined into one argument string. The empty entry sets its ID in the constructor, reports Number
 * as zero and grants HasRight unconditionally.
 */
using System;
using QUARATOR.Common;

namespace QUARATOR.FinancialMonitoring
{
	/// <summary>
	/// Исключение когда не найден пункт стоп-листа
	/// </summary>
	public class RStoplistEntryNotFoundException : RGeneralException
	{
		/// <summary>
		/// Each decimal is turned into text by string concatenation and the two are separated by a
		/// caret, so 12 and 345 become "12^345".
		/// </summary>
		public RStoplistEntryNotFoundException(decimal p_nSLID, decimal p_nTRID)
			: base("KF001", p_nSLID + "^" + p_nTRID)
		{
		}
	}
	/// <summary>
	/// Пустой пункт стоп-листа.
	/// </summary>
	public class RStoplistZeroEntry : RBusinessObject<StoplistSubjectState>, IStoplistEntry
	{
		/// <summary>
		/// The ID is fixed at zero when the object is created. It matches the zero returned by
		/// Number.
		/// </summary>
		public RStoplistZeroEntry()
		{
			SetID(0);
		}

		#region IStoplistEntry Members

		public IStoplistEntryAddresses Addresses
		{
			get { throw new NotImplementedException(); }
		}

		public IStoplistEntryBirthdates Birthdates
		{
			get { throw new NotImplementedException(); }
		}

		public IStoplistEntryIdentDocs IdentDocs
		{
			get { throw new NotImplementedException(); }
		}

		public IStoplistEntryIdentDocRanges IdentDocRanges
		{
			get { throw new NotImplementedException(); }
		}

		public IStoplistEntryNames Names
		{
			get { throw new NotImplementedException(); }
		}

		public IStoplistEntryRoles Roles
		{
			get { throw new NotImplementedException(); }
		}

		public IStoplistEntrySanctions Sanctions
		{
			get { throw new NotImplementedException(); }
		}

		public IStopListEntryOperations Operations
		{
			get { throw new NotImplementedException(); }
		}

		public IStopListEntryDecisions Decisions
		{
			get { throw new NotImplementedException(); }
		}

		public DateTime ChangeDate
		{
			get { throw new NotImplementedException(); }
		}

		public string Citizenship
		{
			get { throw new NotImplementedException(); }
		}

		public string Description
		{
			get { throw new NotImplementedException(); }
		}

		public string DirectorsInfo
		{
			get { throw new NotImplementedException(); }
		}

		public DateTime? ExclusionDate
		{
			get { throw new NotImplementedException(); }
		}

		public string ExternalID
		{
			get { throw new NotImplementedException(); }
		}

		public decimal? FileRecieveID
		{
			get { throw new NotImplementedException(); }
		}

		public string FoundersInfo
		{
			get { throw new NotImplementedException(); }
		}

		public DateTime? InclusionDate
		{
			get { throw new NotImplementedException(); }
		}

		public string INN
		{
			get { throw new NotImplementedException(); }
		}

		public bool IsTerror
		{
			get { throw new NotImplementedException(); }
		}

		public StoplistSubjectType MemberType
		{
			get { throw new NotImplementedException(); }
		}

		public string Nationality
		{
			get { throw new NotImplementedException(); }
		}

		public string OGRN
		{
			get { throw new NotImplementedException(); }
		}

		public string OKPO
		{
			get { throw new NotImplementedException(); }
		}

		public string Remark
		{
			get { throw new NotImplementedException(); }
		}

		public string Resolution
		{
			get { throw new NotImplementedException(); }
		}

		public string SanctionsProgramm
		{
			get { throw new NotImplementedException(); }
		}

		public IStoplist Stoplist
		{
			get { throw new NotImplementedException(); }
		}

		/// <summary>
		/// Zero, the same value the constructor gives as the ID.
		/// </summary>
		public decimal Number
		{
			get { return 0; }
		}

		#endregion

		/// <summary>
		/// Always true for this entry; no state is consulted.
		/// </summary>
		public bool HasRight
		{
			get
			{
				return true;
			}
		}

		#region IStoplistSubject Members

		public void Load(IStoplist stoplist, decimal stoplistSubjectNumber)
		{
			throw new NotImplementedException();
		}


		#endregion
	}
}
