/*
 * Represents a document card that is loaded, saved and deleted through the stored procedures in
 * its class attributes. Getters of persisted values call CheckLoad first, so a card built from an
 * ID fills itself before any field is read. The trusted person and the owner are stored as IDs and
 * turned into objects on demand through the business object factory. Saving links attached files
 * before saving the card, and deleting removes the files before the card. In both paths,
 * warning-only errors are collected and raised together at the end.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.Client;
using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.Business.Legal.Services;
using QUARATOR.Core;

namespace QUARATOR.Business.Legal
{
	/// <summary>
	/// Объект документа
	/// </summary>
	[RLoadProcedure("sourcedoc.Card_GetCRS", AutoAddErrorParam = false)]
	[RSavedProcedure("sourcedoc.Card_Save", CallLoad = false)]
	[RDeleteProcedure("sourcedoc.Card_Delete")]
	[RSavedClassProperty("DocumentID", "DocumentID", "ID",
		DeleteName = "p_nDocumentID",
		SavedOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.InputOutput,
		LoadOraType = DbParameterType.Decimal,
		LoadDirection = ParameterDirection.Input)]
	[RSavedClassProperty("n42comm", "Name", "Name")]
	[RSavedClassProperty("N42SCDE", "State", "ApplicationStateID")]
	[RSavedClassProperty("N42OBTP", "TypeID", "TypeID", DeleteName = "")]
	[RSavedClassProperty("", "New", "New")]
	public class RLegalSignDocument : RBusinessObject
	{
		#region Fields.
		private DateTime? _startDate;
		private DateTime? _endDate;
		private DateTime? _blockDate;
		private ROwnerFileObjectCollection _attachedFiles;
		private BankTopology.RUser _objUser;

		private int _ownerid;
		private IObject _objOwner;
		private int _ownertypeid;

		private decimal? d_trustedPersonID = null;
		private Client.RClient u_client;

		protected decimal ObjectFileLinkId = 157;

		#endregion

		#region Constructor

		/// <summary>
		/// Конструктор для загрузки документа.
		/// </summary>
		public RLegalSignDocument(decimal id)
			: base(id)
		{
			// Load runs at once, so a card built from an ID is read from the database while it is
			// being constructed.
			ID = id;
			Load();
		}

		/// <summary>
		/// Конструктор для нового документа.
		/// </summary>
		public RLegalSignDocument()
			: base(true)
		{
			// A new card gets type 751, which the class attributes persist as TypeID.
			TypeID = 751;
		}

		#endregion

		#region Properties.

		[RSavedProperty("N42DTST", "StartDate")]
		public DateTime? StartDate
		{
			get
			{
				CheckLoad();
				return _startDate;
			}
			set
			{
				_startDate = value;
				NotifyPropertyChanged("StartDate");
			}
		}

		[RSavedProperty("N42CLID", "TrustPersonID")]
		public decimal? TrustPersonID
		{
			get
			{
				CheckLoad();
				return d_trustedPersonID;
			}
			set
			{
				d_trustedPersonID = value;
				RaisePropertyChanged(() => TrustPersonID);
				RaisePropertyChanged(() => TrustedPerson);
			}
		}

		/// <summary>
		/// A null or zero TrustPersonID means there is no trusted person and clears the cache.
		/// Otherwise the cached client is reused only while its ID matches: if the cache holds
		/// client 12 and the ID becomes 15, client 15 is fetched again.
		/// </summary>
		public RClient TrustedPerson
		{
			get
			{
				if (TrustPersonID == null || TrustPersonID == 0)
				{
					u_client = null;
				}
				else
				{
					if (u_client == null)
					{
						u_client = REnvironment.Current.BusinessObjectFactory.GetObject<INatural>(TrustPersonID.Value) as RClient;
					}
					else if (u_client.ID != TrustPersonID.Value)
					{
						u_client = REnvironment.Current.BusinessObjectFactory.GetObject<INatural>(TrustPersonID.Value) as RClient;
					}
				}

				return u_client;
			}
			// Only the ID is stored here. Null becomes zero, which the getter reads as no trusted
			// person, and the getter refreshes the cached client on its next read.
			set
			{
				if (value == null)
				{
					d_trustedPersonID = 0;
				}
				else
				{
					d_trustedPersonID = value.ID;
				}

				RaisePropertyChanged(() => TrustPersonID);
				RaisePropertyChanged(() => TrustedPerson);
			}
		}

		[RSavedProperty("N42DTEX", "FinishDate")]
		public DateTime? EndDate
		{
			get
			{
				CheckLoad();
				return _endDate;
			}
			set
			{
				_endDate = value;
				NotifyPropertyChanged("EndDate");
			}
		}

		[RSavedProperty("N42DEND", "CancelationDate")]
		public DateTime? BlockDate
		{
			get
			{
				CheckLoad();
				return _blockDate;
			}
			set
			{
				_blockDate = value;
				NotifyPropertyChanged("BlockDate");
			}
		}

		/// <summary>
		/// The collection is created empty on first access, so this getter never returns null and
		/// VirtDelete can enumerate it even if no files were ever loaded.
		/// </summary>
		public ROwnerFileObjectCollection AttachedFiles
		{
			get
			{
				CheckLoad();
				if (_attachedFiles == null)
				{
					_attachedFiles = new ROwnerFileObjectCollection(this);
				}

				return _attachedFiles;
			}
			set
			{
				_attachedFiles = value;
				NotifyPropertyChanged("AttachedFiles");
			}
		}

		/// <summary>
		/// The owner is fetched by OwnerID and OwnerTypeID on first read and then cached. Assigning
		/// an owner writes both IDs back, and those IDs are what gets persisted.
		/// </summary>
		public IObject Owner
		{
			get
			{
				if (_objOwner == null)
				{
					_objOwner = RBusinessObjectFactory.Current.GetObject(OwnerID, OwnerTypeID);
				}
				return _objOwner;
			}
			set
			{
				_objOwner = value;
				OwnerID = (int)value.ID;
				OwnerTypeID = (int)value.TypeID;
				NotifyPropertyChanged(() => Owner);
			}
		}

		[RSavedProperty("N42MBID", "OwnerID")]
		private int OwnerID
		{
			get
			{
				CheckLoad();
				return _ownerid;
			}
			set
			{
				_ownerid = value;
			}
		}

		[RSavedProperty("N42MBST", "OwnerTypeID")]
		private int OwnerTypeID
		{
			get
			{
				CheckLoad();
				return _ownertypeid;
			}
			set
			{
				_ownertypeid = value;
			}
		}

		[RSavedProperty("N42OIDB", "OIDS", "ID")]
		public BankTopology.RUser User
		{
			get
			{
				CheckLoad();
				return _objUser;
			}
			set
			{
				_objUser = value;
				NotifyPropertyChanged("User");
			}
		}

		public int StateCard
		{
			get
			{
				CheckLoad();
				return ApplicationStateID;
			}
			set
			{
				ApplicationStateID = value;
				NotifyPropertyChanged("StateCard");
			}
		}

		#endregion

		#region Virtual/abstract methods.

		/// <summary>
		/// A null file collection was never accessed, so it cannot hold unsaved changes.
		/// </summary>
		public override bool NeedToSave
		{
			get
			{
				if (base.NeedToSave)
				{
					return true;
				}

				if (_attachedFiles != null && _attachedFiles.Changed)
				{
					return true;
				}

				return false;
			}
		}

		/// <summary>
		/// Files are linked first, with owner type 279 and the current User, even when the card
		/// itself needs no save.
		/// </summary>
		protected override void VirtSave(IRSaveProvider pConnection)
		{
			RErrorCollection err = new RErrorCollection();
			int owntype = 279;

			if (_attachedFiles != null)
			{
				_attachedFiles.MakeLinksOnSaveOwner(owntype, User);
			}

			if (New || Changed || (_attachedFiles != null && _attachedFiles.Changed))
			{
				try
				{
					base.VirtSave(pConnection);
				}
				catch (RGeneralException exception)
				{
					// Warning-only failures are kept for later, while any real error propagates at
					// once.
					if (exception.ErrorCollection.ContainsOnlyWarnings)
					{
						err.AddRange(exception.ErrorCollection);
					}
					else
					{
						throw exception;
					}
				}
			}

			// The collected warnings are raised as one exception, so callers see an
			// RGeneralException even when the save went through.
			if (err.Count > 0)
			{
				throw new RGeneralException(err);
			}
		}

		/// <summary>
		/// Files go first and the card last. A warning from one file does not stop the other files
		/// or the card, and all warnings are raised together at the end.
		/// </summary>
		protected override void VirtDelete(IRSaveProvider pConnection)
		{
			RErrorCollection err = new RErrorCollection();

			if (AttachedFiles.Count() > 0)
			{
				foreach (RFileObject file in AttachedFiles)
				{
					try
					{
						file.Delete(pConnection);
					}
					catch (RGeneralException exception)
					{
						if (exception.ErrorCollection.ContainsOnlyWarnings)
						{
							err.AddRange(exception.ErrorCollection);
						}
						else
						{
							throw exception;
						}
					}
				}
			}

			try
			{
				base.VirtDelete(pConnection);
			}
			catch (RGeneralException exception)
			{
				if (exception.ErrorCollection.ContainsOnlyWarnings)
				{
					err.AddRange(exception.ErrorCollection);
				}
				else
				{
					throw exception;
				}
			}

			if (err.Count > 0)
			{
				throw new RGeneralException(err);
			}
		}

		#endregion
	}

	/// <summary>
	/// Коллекция документов карточки клиента 
	/// </summary>
	[RReadCollection("EMPTY", ColID = "N42DOID")]
	public class RLegalSigDocumentsCollection : RObjectCollection<RLegalSignDocument>
	{
	}
}
