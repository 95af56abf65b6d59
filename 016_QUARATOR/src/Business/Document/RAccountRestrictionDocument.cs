/*
 * Models an account-restriction document whose restricted account is stored on a single
 * RObjectRestriction, kept in the inherited ObjectRestrictionCollection and created on demand. The
 * creation and cancellation users are loaded lazily through the business object factory from the
 * stored OIDS and OIDB ids, and setting a user writes its id back. Saves and deletes register the
 * document in the provider's history objects before the base persistence runs.
 */
using System;
using System.Linq;
using QUARATOR.Common;
using QUARATOR.Interfaces;
using QUARATOR.Interfaces.Persistents;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Contract;
using QUARATOR.Business.Core;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Granted;
using QUARATOR.BusinessFactory;
using QUARATOR.DataObjects;
using QUARATOR.Financial;
using QUARATOR.Business.Location;

namespace QUARATOR.Business.Document
{
	/// <summary>
	/// Document de restriction de compte.
	/// </summary>
	[Serializable()]
    public class RAccountRestrictionDocument : RDocument<AccountRestrictionDocumentState>
	{

		#region private fields

		private RObjectRestriction restriction;
		private IUser creationUser;
		private IUser cancellationUser;

		#endregion
		#region constructeurs

		public RAccountRestrictionDocument()
		{
		}

		public RAccountRestrictionDocument(bool isNew)
		{
			New = isNew;
			// New documents start in the New state. Loaded documents keep their stored state.
			if (New)
				ApplicationState = AccountRestrictionDocumentState.New;
		}

		/// <summary>
		/// Création d'un document à partir d'un identifiant
		/// </summary>
		/// <param name="iD"></param>
		public RAccountRestrictionDocument(decimal iD)
            : base(iD)
		{
		}
		#endregion

		#region properties

		/// <summary>
		/// Numero du compte, 
		/// </summary>
		public IAccount Account
		{
			get
			{
				CheckLoad();
				// Reading goes through Restriction, so a document without a restriction gets one
				// created and added here.
				return Restriction.RestrictedAccount;
			}

			set
			{
				Restriction.RestrictedAccount = value;
                RaisePropertyChanged<IAccount>(() => Account);
			}
		}

		public RObjectRestriction Restriction
		{
			get
			{
				CheckLoad();
				// A persisted document (non-zero ID) reuses the first restriction already in the
				// collection. An unsaved document, or one with none, gets a new restriction
				// appended, so later reads return the same instance.
				if (restriction == null && ID!=0)
				{
					restriction = ObjectRestrictionCollection.FirstOrDefault();
				}
				if (restriction == null)
				{
					restriction = new RObjectRestriction(true);
					ObjectRestrictionCollection.Add(restriction);
				}
				return restriction;
			}

			set
			{
				// Only the cached reference is replaced; ObjectRestrictionCollection is left
				// unchanged.
				restriction = value;
                RaisePropertyChanged<RObjectRestriction>(() => Restriction);
			}
		}
		/// <summary>
		/// Agent Creation et Approbation
		/// </summary>
		public IUser CreationUser
		{
			get
			{
				CheckLoad();
				// The user is loaded once and cached; a null OIDS leaves it null.
				if (creationUser == null && OIDS != null)
				{
					creationUser = RBusinessObjectFactory.Current.CreateObject<RUser>(OIDS.Value);
				}
				return creationUser;
			}
			set
			{
				creationUser = value;
				RaisePropertyChanged<IUser>(() => CreationUser);
				// Clearing the user stores 0 in OIDS, whereas CancellationUser stores null in
				// OIDB.
				OIDS = creationUser != null ? creationUser.ID : 0;
			}
		}
		/// <summary>
		/// Agent de Cancel ou Rejet
		/// </summary>
		public IUser CancellationUser
		{
			get
			{
				CheckLoad();
				if (cancellationUser == null && OIDB != null)
				{
					cancellationUser = RBusinessObjectFactory.Current.CreateObject<RUser>(OIDB.Value);
				}
				return cancellationUser;
			}
			set
			{
				cancellationUser = value;
				RaisePropertyChanged<IUser>(() => CancellationUser);
				OIDB = cancellationUser != null ? cancellationUser.ID : (decimal?)null;
			}
		}
		#endregion

		#region protected methods


		protected override void Initialize()
		{
			// The default type id is set only when none was assigned, before base initialization
			// runs.
			if(TypeID==0)
				TypeID = 1007;
			base.Initialize();
		}



		protected override void VirtSave(IRSaveProvider pConnection)
		{
			// The document is added to the history objects before the base save.
			pConnection.HistoryObjects.Add(this);
			base.VirtSave(pConnection);
		}

		protected override void VirtDelete(IRSaveProvider provider)
		{
			provider.HistoryObjects.Add(this);
			base.VirtDelete(provider);
		}
		#endregion
	}
}
