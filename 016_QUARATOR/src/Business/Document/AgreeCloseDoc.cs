/*
 * Reads and derives values for an agreement-closing document. The creator properties turn stored
 * user ids into user objects. CBAccount and TempAgreeBalans call database adapters through
 * GetCBAccount and GetTempBalans to fetch an account name and a balance. GenerateNew runs a
 * creation adapter on a caller-supplied save provider and reports whether a new record was made.
 * Reading CBAccount has a side effect: it overwrites CLID with the account id the adapter returns.
 */
using System;
using QUARATOR.Business.Core;
using QUARATOR.Core.Metadata.Validity;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Utils;
using QUARATOR.Extension;
using System.Linq.Expressions;
using QUARATOR.Financial;
using QUARATOR.Interfaces;
using QUARATOR.Business.BankTopology;

namespace QUARATOR.Business.Document
{
	public partial class AgreeCloseDoc: RDocument<AgreeCloseDocState>, IDocument
	{
		public AgreeCloseDoc()
		{
			this.ApplicationState = AgreeCloseDocState.Created;
		}

		public AgreeCloseDoc(bool bNew): this()
		{
			this.New = true;
		}

		public IUser DocumentCreator
		{
			get
			{
				// Returns null when OIDS is null or not positive, so 0 and negative ids never
				// reach RUser.GetUser.
				return this.OIDS != null && this.OIDS>0 ? RUser.GetUser(this.OIDS.Value): null;
			}
		}

		public IUser NotifyCreator
		{
			get
			{
				return this.OIDC != null && this.OIDC>0 ? RUser.GetUser(this.OIDC.Value): null;
			}
		}

		public IUser CloseCreator
		{
			get
			{
				return this.OIDB != null && this.OIDB > 0 ? RUser.GetUser(this.OIDB.Value) : null;
			}
		}

		public string CBAccount
		{
			get
			{
				string accname;
				// When the service department has an id, the adapter fills the name and the
				// returned id is stored in CLID. Otherwise CLID keeps its old value and the name
				// is the fixed text below.
				if (this.Agreement.ServiceDepartment.ID != null)
					this.CLID = this.GetCBAccount(this.Agreement.ServiceDepartment.ID, out accname);
				else
					accname = "Неизвестен";
				return accname;
			}
		}

		/// <summary>
		/// Текущий баланс по счету временного владельца в пересчете в валюту соглашения которое закрывается
		/// </summary>
		public decimal TempAgreeBalans
		{
			get
			{
				var agreeid = this.Agreement.ID;
				// The adapter's balance is multiplied by the agreement currency's CRCF. For
				// example, a balance of 100 with CRCF 2 gives 200.
				return this.GetTempBalans(agreeid) * this.Agreement.AgreeCurrency.CRCF;
			}
		}

		protected override void Initialize()
		{
			// The standard type is assigned only when no type id has been set yet, and this
			// happens before the base initialization runs.
			if (TypeID == 0)
				TypeID = (long) RObjectStandardTypes.AgreeCloseDoc;

			base.Initialize();
		}

		public decimal GenerateNew(IRSaveProvider p, decimal agid, DateTime dreg, decimal? wait, decimal pemid, out bool bnew)
		{
			CreateAgreeCloseDocAdapter cr = new CreateAgreeCloseDocAdapter();
			cr.PAGID = agid;
			cr.PDREG = dreg;
			cr.PWAIT = wait;
			// PGENNUM is always sent as 0; the document number is produced separately by
			// GenerateNumber.
			cr.PGENNUM = 0;
			cr.PEMID = pemid;

			cr.Execute(p);

			// Any non-zero PNEW from the adapter counts as a newly created document; RetValue is
			// returned as the document id.
			bnew = (cr.PNEW != 0) ;
			return cr.RetValue;
		}

		public override void GenerateNumber(DateTime p_dtOperDate)
		{
			// The operation date is ignored, and the name is just the current ID as text.
			Name = ID.ToString();
		}

		public decimal GetCBAccount(decimal owid, out string accname)
		{
			ReadCBAccountAdapter cr = new ReadCBAccountAdapter();
			cr.POWID = owid;

			cr.Execute();

			accname = cr.ACCNAME;
			return cr.RetValue;
		}

		public decimal GetTempBalans(decimal agid)
		{
			ReadTempAgreeBalans cr = new ReadTempAgreeBalans();
			cr.PAGID = agid;

			cr.Execute();

			return cr.RetValue;
		}
	}
}
