/*
 * Represents a historical address built on RAddress. Its attributes map its properties to stored
 * procedures for load, save and delete, and it adds a history-cut value that the save can also
 * return. Create prepares an instance for a first save. DisableValidation turns both whole-address
 * and per-property checks into empty error collections. Separate services build an unsaved address
 * text from a template, and write or clear virtual tables through a caller's save provider.
 */
using System;
using System.Data;
using QUARATOR.Business.Address.Services;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Interfaces;

namespace QUARATOR.Business.Address
{
	/// <summary>
	/// ID is sent as input on load but input-output on save, so the save procedure can hand back
	/// the stored ID.
	/// </summary>
	[RSavedClassProperty("n40npad", "p_sNPAD", "Name")]
	[RSavedClassProperty("", "p_bNew", "New", SavedOraType = DbParameterType.Int64, SavedDirection = ParameterDirection.Input)]
	[RSavedProcedure("H_ADRESS.saveAddress", CallLoad = false, ThisOnly = true)]
	[RSavedClassProperty("p_nOBID", "ID", LoadOraType = DbParameterType.Int64, LoadDirection = ParameterDirection.Input, SavedOraType = DbParameterType.Int64, SavedDirection = ParameterDirection.InputOutput)]
	[RLoadProcedure("H_ADRESS.GetAddress", ThisOnly = true, AutoAddErrorParam = false)]
	[RDeleteProcedure("H_ADRESS.deleteAddress", ThisOnly = true)]
	public class RHistoricalAddress : RAddress
	{
		private decimal nHTID;
		/// <summary>
		/// Shared by every instance; created on the first ClearVirtualTables call and then reused.
		/// </summary>
		private static ClearVirtualH_N40Service clearSRV;

		public RHistoricalAddress()
			: base()
		{
			this.Initialization();
		}

		public RHistoricalAddress(decimal p_nID)
			: base(p_nID)
		{
			this.Initialization();
		}

		protected override void Initialization()
		{
			base.Initialization();
		}

		public void Create(RObject p_objOwner, RAddressType p_objAddressType, decimal p_nCutOfHistory)
		{
			// New feeds the p_bNew save parameter declared on the class.
			this.New = true;
			this.Owner = p_objOwner;
			this.AddressType = p_objAddressType;
			this.CutOfHistory = p_nCutOfHistory;
		}

		#region Properties

		public bool DisableValidation { get; set; }

		#region Saved properties

		/// <summary>
		/// Redeclared privately so the save mapping attaches here, while the value still lives in
		/// the base property.
		/// </summary>
		[RSavedProperty("n40adrt", "p_nADRT")]
		private new decimal ADRT
		{
			get { return base.ADRT; }
			set { base.ADRT = value; }
		}

		[RSavedProperty("n40mbid", "p_nMBID")]
		private new decimal MBID
		{
			get { return base.MBID; }
			set { base.MBID = value; }
		}

		[RSavedProperty("n40mbst", "p_nMBST")]
		private new long MBST
		{
			get { return base.MBST; }
			set { base.MBST = value; }
		}


		/// <summary>
		/// Backed by nHTID; also passed as p_nHTID on delete.
		/// </summary>
		[RSavedProperty("n40htid", "p_nHTID", SavedOraType = DbParameterType.Int64, SavedDirection = ParameterDirection.InputOutput, DeleteName = "p_nHTID")]
		public decimal CutOfHistory
		{
			get { return nHTID; }
			set { nHTID = value; }
		}

		public string GetNonSavedAddressByTemplate(decimal templateID)
		{
			RGetNonSavedHistoricalAddressByTemplateService service = new RGetNonSavedHistoricalAddressByTemplateService(this, templateID);
			service.Execute();
			return service.Result;
		}
		#endregion

		#endregion
		#region Validation methods
		public override RErrorCollection ValidateAddress()
		{
			// Skipping validation yields an empty collection, which callers treat as no errors.
			if (this.DisableValidation)
			{
				return new RErrorCollection();
			}
			else
			{
				return base.ValidateAddress();
			}
		}

		protected override IErrorCollection VirtCheckValue(string propName, object propValue)
		{
			if (this.DisableValidation)
			{
				return new RErrorCollection();
			}
			else
			{
				return base.VirtCheckValue(propName, propValue);
			}
		}
		#endregion

		public void SaveInVirtualTables(IRSaveProvider provider, decimal? HTID)
		{
			SaveVirtualH_N40Service srv = new SaveVirtualH_N40Service(this, HTID);
			srv.Execute(provider);
		}

		public static void ClearVirtualTables(IRSaveProvider provider)
		{
			// Lazy creation; later calls reuse the same service.
			if (clearSRV == null)
				clearSRV = new ClearVirtualH_N40Service();

			clearSRV.Execute(provider);
		}
	}
}
