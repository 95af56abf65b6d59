/*
 * Extends a stoplist match with a stoplist entry object and a natural client object, each fetched
 * on first read. Setting either one copies its IDs into the base match fields and raises a
 * property change. ExtendedLoad loads the match and an RStoplistEntry from the same record, which
 * fits rows holding both H07 and H02 columns.
 */
namespace QUARATOR.FinancialMonitoring
{
	#region Using

	using System.Data;

	using QUARATOR.Business.Core;

	using QUARATOR.Common;

	#endregion Using

	public class RStoplistMatchExtended : RStoplistMatch, IStoplistMatchExtended
	{
		#region Public methods
		
		/// <summary>
		/// Объект стоп-листа
		/// </summary>
		private IStoplistEntry m_StoplistEntry;

		/// <summary>
		/// Объект клиента
		/// </summary>
		private QUARATOR.Business.Client.INatural m_Client;


		/// <summary>
		/// Объект стоп-листа
		/// </summary>
		public IStoplistEntry StoplistEntry
		{
			get
			{
				if (m_StoplistEntry == null)
				{
					if (StoplistEntryID == 0)
					{
						// A zero entry ID is given an RStoplistZeroEntry through the setter. Its
						// ID, Stoplist.ID and Number then overwrite the base fields, and a change
						// notification is raised.
						this.StoplistEntry = new RStoplistZeroEntry();
					}
					else
					{
						m_StoplistEntry = BusinessFactory.RBusinessObjectFactory.Current.GetObject<IStoplistEntry>(StoplistEntryID);
					}
				}
				return m_StoplistEntry;
			}
			set
			{
				m_StoplistEntry = value;
				// Assigning null clears the cached entry but leaves the IDs, so the next read
				// fetches or builds it again.
				if (value != null)
				{
					StoplistEntryID = value.ID;
					StoplistID = value.Stoplist.ID;
					StoplistSubjectNumber = value.Number;
				}
				RaisePropertyChanged(() => this.StoplistEntry);
			}
		}

		/// <summary>
		/// Объект клиента
		/// </summary>
		public QUARATOR.Business.Client.INatural Client
		{
			get
			{
				if (m_Client == null)
				{
						// The client is always fetched as INatural by MemberID, whatever
						// MemberStatus holds.
						m_Client = BusinessFactory.RBusinessObjectFactory.Current.GetObject<QUARATOR.Business.Client.INatural>(MemberID);
				}
				return m_Client;
			}
			set
			{
				m_Client = value;
				// A null value throws here, after m_Client has already been cleared.
				this.MemberID = value.ID;
				this.MemberStatus = (QUARATOR.Core.RObjectStandardTypes)value.TypeID;
				RaisePropertyChanged(() => this.Client);
			}
		}

		#endregion Public methods


		#region IStoplistMatchExtended Members

		public void ExtendedLoad(IDataRecord rec)
		{
			base.Load(rec);
			RStoplistEntry stoplistEntry = new RStoplistEntry();
			stoplistEntry.Load(rec);
			// The setter overwrites StoplistEntryID, StoplistID and StoplistSubjectNumber with the
			// entry's own values.
			this.StoplistEntry = stoplistEntry;
		}

		#endregion
	}
}
