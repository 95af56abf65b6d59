/*
 * Maps a pledge certificate document to stored procedures through attributes: the base business
 * object reads the RSaved attributes on the class and its properties to bind load, save and delete
 * parameters. Most getters call CheckLoad first, so values are fetched lazily, and setters raise
 * NotifyPropertyChanged, sometimes for several dependent properties at once. The linked agreement
 * and notary are cached and fetched again through the business object factory whenever their
 * stored ID changes. Issue date and time share one stored DateTimeIssue value, and the first
 * character of Flags drives IsAutoEISN, which relaxes validation and sets the state on first save.
 */
using System;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Legal;
using QUARATOR.Business.Address;
using QUARATOR.Business;

namespace QUARATOR.Business.Agree
{
	[RLoadProcedure("SOURCEDOC.DocumentGet", ThisOnly = true)]
	[RSavedProcedure("SOURCEDOC.PledgeCertificate_Save", ThisOnly = true)]
	[RDeleteProcedure("SOURCEDOC.Document_Delete", AutoAddErrorParam = true)]
	[RSavedClassProperty("DocumentID", "p_nID", "ID", DeleteName = "p_nDocumentID", SavedOraType = DbParameterType.Number, SavedDirection = ParameterDirection.InputOutput, LoadOraType = DbParameterType.Number, LoadDirection = ParameterDirection.InputOutput)]
	[RSavedClassProperty("", "New", "New")]
	[RContextParameter(RContextParameter.OPID, "p_nOPID")]
	[RContextParameter(RContextParameter.PHID, "p_nPHID")]
	[RContextParameter(RContextParameter.SEID, "p_nSEID")]

	[RSavedClassProperty("N42DOCN", "p_sName", "Name")]
	[RSavedClassProperty("N42OBTP", "p_nTypeID", "TypeID", DeleteName = "")]
	[RSavedClassProperty("N42SCDE", "p_nState", "ApplicationStateID")]
	public class RPledgeCertificate : RBusinessObject<PledgeCertificateState>
	{

		#region Constructors
		/// <summary>
		/// Sets up a fresh unsaved certificate: marked New, typed as a pledge certificate, in the
		/// New state, registered on the current operating date, with the current user in FRID, and
		/// with the auto flag cleared, which writes a single space into Flags.
		/// </summary>
		public RPledgeCertificate()
		{
			this.New = true;
			this.SetTypeID(RObjectStandardTypes.PledgeCertificate);
			this.ApplicationState = PledgeCertificateState.New;
			this.DateReg = REnvironment.Current.OperDate;

			this.FRID = QUARATOR.Common.REnvironment.Current.User.ID;
			this.SourceTypeID = 0;
			this.IsAutoEISN = false;
		}

		/// <summary>
		/// Only records the key; every other field is left to the lazy load that CheckLoad triggers
		/// on the first property read.
		/// </summary>
		public RPledgeCertificate(decimal ID)
		{
			this.ID = ID;
		}
		#endregion
		#region Overrides
		protected override void Initialize()
		{
			base.Initialize();
			// Subscribing here means any change to ApplicationStateID, however it is made, also
			// notifies bindings of State.
			this.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(RPledgeCertificate_PropertyChanged);
		}

		public IState State
		{
			get
			{
				// Finds the entry in StateList whose ID equals ApplicationStateID; when none
				// matches, null is returned.
				return this.StateList.Any(itm => itm.ApplicationStateID == ApplicationStateID) ? this.StateList.FirstOrDefault(itm => itm.ApplicationStateID == ApplicationStateID) : null;
			}
			set
			{
				// Clearing the state stores 0 rather than a missing value; a non-null state's ID
				// is cast to int.
				if (value == null)
					this.ApplicationStateID = 0;
				else
					this.ApplicationStateID = (int)value.ID;
			}
		}

		void RPledgeCertificate_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "ApplicationStateID":
					{
						NotifyPropertyChanged<IState>(() => State);
					}
					break;
			}
		}
		#endregion

		#region Properties
		[RSavedProperty("N42AGID", "p_nAgreeId")]
		protected decimal? AgreeId
		{
			get
			{
				CheckLoad();
				return _AgreeId;
			}
			set
			{
				_AgreeId = value;
				NotifyPropertyChanged<decimal?>(() => AgreeId);
			}
		}

		public RBaseAgree Agree
		{
			get
			{
				// Fetches the agreement only when nothing is cached or the cached ID differs from
				// AgreeId; a null AgreeId drops the cache.
				if (AgreeId != null)
				{
					if (_agree == null || (_agree.ID != AgreeId))
						_agree = REnvironment.Current.BusinessObjectFactory.GetObject<RBaseAgree>(AgreeId.Value);
				}
				else
					_agree = null;
				return _agree;
			}
			set
			{
				// Setting the agreement also writes AgreeId, so the saved field follows the
				// object; assigning the same instance raises nothing.
				if (_agree != value)
				{
					_agree = value;
					if (value != null)
						AgreeId = _agree.ID;
					else
						AgreeId = null;
					NotifyPropertyChanged<RBaseAgree>(() => this.Agree);
				}
			}
		}

		[RSavedProperty("N42DTST", "p_dDateReg", SavedOraType = DbParameterType.Date)]
		[RValidateProperty()]
		public DateTime? DateReg
		{
			get
			{
				CheckLoad();
				return _DateReg;
			}
			set
			{
				_DateReg = value;
				NotifyPropertyChanged<DateTime?>(() => this.DateReg);
			}
		}

		[RSavedProperty("N42CLID", "p_nCLID", SavedOraType = DbParameterType.Number)]
		public decimal? CLID
		{
			get
			{
				CheckLoad();
				return _CLID;
			}
			set
			{
				_CLID = value;
				NotifyPropertyChanged<decimal?>(() => this.CLID);
				// Notary is derived from CLID, so changing the ID also notifies the notary
				// binding.
				NotifyPropertyChanged<RLegal>(() => this.Notary);
			}
		}

		[RSavedProperty("N42CLTP", "p_nCLTP", SavedOraType = DbParameterType.Long)]
		public long? CLTP
		{
			get
			{
				return _CLTP;
			}
			private set
			{
				// The setter ignores the given value and stores 99, the same value the field
				// starts with; the getter does not call CheckLoad.
				_CLTP = 99;
			}
		}

		[RValidateProperty()]
		public RLegal Notary
		{
			get
			{
				if (this.CLID != null)
				{
					// Same caching rule as Agree: fetch only when nothing is cached or the cached
					// ID differs from CLID.
					if (this._notary == null || _notary.ID != this.CLID.Value)
						_notary = REnvironment.Current.BusinessObjectFactory.GetObject<RLegal>(this.CLID.Value);
				}
				else
					_notary = null;
				return this._notary;
			}
			set
			{
				// This setter raises no change event for Notary itself; the notification comes
				// from the CLID setter it calls.
				if (this._notary != value)
				{
					this._notary = value;
					if (this._notary == null)
						this.CLID = null;
					else
						this.CLID = this._notary.ID;
				}
			}
		}

		[RSavedProperty("N42FRID", "p_nFRID")]
		public decimal? FRID
		{
			get
			{
				CheckLoad();
				return _frid;
			}
			set
			{
				_frid = value;
				NotifyPropertyChanged<decimal?>(() => this.FRID);
			}
		}

		[RSavedProperty("N42SOID", "p_nSOID")]
		public decimal? SourceTypeID
		{
			get
			{
				CheckLoad();
				return nSourceTypeID;
			}
			set
			{
				nSourceTypeID = value;
				NotifyPropertyChanged<decimal?>(() => this.SourceTypeID);
			}
		}

		[RSavedProperty("N42DNRG", "p_dDateIssue", SavedOraType = DbParameterType.Date)]
		[RValidateProperty]
		public DateTime? DateTimeIssue
		{
			get
			{
				CheckLoad();
				return _dateIssue;
			}
			set
			{
				_dateIssue = value;
				NotifyPropertyChanged<DateTime?>(() => this.DateTimeIssue);
				// DateIssue and TimeIssue are views over this one value, so they are notified as
				// well.
				NotifyPropertyChanged<DateTime?>(() => this.DateIssue);
				NotifyPropertyChanged<TimeSpan?>(() => this.TimeIssue);
			}
		}

		[RValidateProperty]
		public DateTime? DateIssue
		{
			get
			{
				return DateTimeIssue == null ? (DateTime?)null : DateTimeIssue.Value.Date;
			}
			set
			{
				// Keeps the existing time of day when a new date is set; for example an existing
				// 14:30:05 carries over to the new day, while milliseconds are not copied.
				if (value != null)
					if (DateTimeIssue != null)
						DateTimeIssue = new DateTime(value.Value.Year, value.Value.Month, value.Value.Day, DateTimeIssue.Value.Hour, DateTimeIssue.Value.Minute, DateTimeIssue.Value.Second);
					else
						DateTimeIssue = new DateTime(value.Value.Year, value.Value.Month, value.Value.Day);
				else
					DateTimeIssue = null;
			}
		}

		[RValidateProperty]
		public TimeSpan? TimeIssue
		{
			get
			{
				return DateTimeIssue == null ? (TimeSpan?)null : DateTimeIssue.Value.TimeOfDay;
			}
			set
			{
				DateTime dt;
				if (DateTimeIssue != null)
				{
					dt = DateTimeIssue.Value;
					// Replaces only the time part; a null time resets it to midnight on the same
					// day.
					if (value != null)
						DateTimeIssue = new DateTime(dt.Year, dt.Month, dt.Day, value.Value.Hours, value.Value.Minutes, value.Value.Seconds);
					else
						DateTimeIssue = new DateTime(dt.Year, dt.Month, dt.Day);
				}
				else
				{
					// With no date yet, the time is placed on January 1 of the current year, taken
					// from the local clock.
					if (value != null)
						DateTimeIssue = new DateTime(DateTime.Now.Year, 1, 1, value.Value.Hours, value.Value.Minutes, value.Value.Seconds);
					else
						DateTimeIssue = null;
				}
			}
		}

		[RSavedProperty("N42DOCD", "p_sNumReg", SavedOraType = DbParameterType.NVarChar, SavedSize = 4000)]
		[RValidateProperty]
		public string NumReg
		{
			get
			{
				CheckLoad();
				return _numReg;
			}
			set
			{
				_numReg = value;
				NotifyPropertyChanged<string>(() => NumReg);
			}
		}

		[RSavedProperty("N42FLAG", "p_sFlags")]
		protected string Flags
		{
			get
			{
				CheckLoad();
				// A null Flags is turned into an empty string, so callers never see null.
				if (this._flags == null)
					this._flags = string.Empty;
				return _flags;
			}
			set
			{
				_flags = value;
				NotifyPropertyChanged<string>(() => Flags);
			}
		}

		public bool IsAutoEISN
		{
			get
			{
				bool res = false;
				// Only the first character of Flags is the auto flag; it counts as set when,
				// upper-cased, it equals either of the two A-like literals.
				if (!string.IsNullOrEmpty(Flags) && Flags.Length > 0)
				{
					string flag = Flags.Substring(0, 1);
					res = flag.ToUpper() == "A" || flag.ToUpper() == "А";
				}

				return res;
			}
			set
			{
				string flag = value ? "A" : " ";

				// Replaces only the first character and keeps the rest; a Flags of one character
				// or less is overwritten by the flag alone. For example, "A12" set to false
				// becomes " 12".
				if (!string.IsNullOrEmpty(Flags) && Flags.Length > 1)
					Flags = string.Format("{0}{1}", flag, Flags.Substring(1));
				else
					Flags = flag;
				// The auto flag changes which fields validation requires, so every affected field
				// is re-notified.
				NotifyPropertyChanged<bool>(() => this.IsAutoEISN);
				NotifyPropertyChanged<string>(() => this.NumReg);
				NotifyPropertyChanged<DateTime?>(() => this.DateTimeIssue);
				NotifyPropertyChanged<DateTime?>(() => this.DateIssue);
				NotifyPropertyChanged<TimeSpan?>(() => this.TimeIssue);
				NotifyPropertyChanged<RLegal>(() => this.Notary);
			}
		}

		#endregion
		#region methods
		/// <summary>
		/// Service call whose function result, put in DOID, is the certificate document ID linked
		/// to an agreement ID, or null when there is none.
		/// </summary>
		[RServiceName("SOURCEDOC.GetPledgeCertificatIDByAGID", AutoAddErrorParam = false)]
		private class _GetCertificateIDByAGID : RExecServiceAdapter
		{
			public _GetCertificateIDByAGID(decimal agid)
			{
				AGID = agid;
			}

			[RServiceProperty("p_nAGID")]
			public decimal AGID { get; set; }
			[RServiceProperty(Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.Number)]
			public decimal? DOID { get; set; }
		}

		public static RPledgeCertificate GetCertificateByAGID(decimal AGID)
		{
			RPledgeCertificate cert = null;
			_GetCertificateIDByAGID call = new _GetCertificateIDByAGID(AGID);
			call.Execute();
			// A found ID yields a certificate holding only its key, which then loads lazily;
			// otherwise null is returned.
			if (call.DOID != null)
				cert = new RPledgeCertificate(call.DOID.Value);
			return cert;
		}
		protected override void VirtSave(IRSaveProvider pConnection)
		{
			// A new certificate with the auto flag goes straight to the Confirmed state; it is set
			// before base.VirtSave so the saved state parameter carries it.
			if (this.IsAutoEISN && this.New)
				this.ApplicationStateID = (int)PledgeCertificateState.Confirmed;
			base.VirtSave(pConnection);
		}

		protected override QUARATOR.Core.IErrorCollection VirtCheckValue(string propName, object propValue)
		{
			IErrorCollection errors = base.VirtCheckValue(propName, propValue);
			RError err = null;
			DateTime? dt = null;
			TimeSpan? tm = null;

			// Adds required-field errors to those from the base check; the registration number and
			// issue date/time are required only while the auto flag is off.
			switch (propName)
			{
				case "Notary":
					if (propValue == null)
					{
						err = new RError("TEXT", "Для обязательного атрибута 'Нотариус' должно быть установлено значение.");
						errors.Add(err);
					}
					break;
				case "NumReg":
					if (!IsAutoEISN)
						if (propValue == null || String.IsNullOrEmpty(propValue.ToString()))
						{
							err = new RError("TEXT", "Для обязательного атрибута 'Регистрационный номер' должно быть установлено значение.");
							errors.Add(err);
						}
					break;
				case "DateTimeIssue":
				case "DateIssue":
				case "TimeIssue":
					// The value arrives as a DateTime or a TimeSpan depending on which of the
					// three properties is checked; an error is added only when neither cast yields
					// a value.
					dt = propValue as DateTime?;
					tm = propValue as TimeSpan?;
					if (!IsAutoEISN)
						if (!dt.HasValue && !tm.HasValue)
						{
							err = new RError("TEXT", "Для обязательного атрибута 'Дата и время выдачи' должно быть установлено значение.");
							errors.Add(err);
						}
					break;
			}
			return errors;
		}

		public IStateCollection StateList
		{
			get
			{
				// States come from the object's metadata, so State resolves against the list
				// configured for this object's type.
				return this.MetadataObject.ApplicationStates;
			}
		}
		#endregion

		#region Private data

		private decimal? _AgreeId;
		private RBaseAgree _agree;
		private DateTime? _DateReg;
		private decimal? _CLID;
		private long? _CLTP = 99;
		private RLegal _notary;
		private decimal? _frid;
		private decimal? nSourceTypeID;
		private DateTime? _dateIssue;
		private string _numReg;
		private string _flags;
		#endregion

	}
}
