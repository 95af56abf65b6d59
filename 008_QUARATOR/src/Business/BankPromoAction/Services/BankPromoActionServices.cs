/*
 * Declares database-procedure adapters for promo actions. The attributes map each property to a
 * named procedure parameter. A caller builds an adapter from a promo action or from ids, executes
 * it, and then reads the output properties. The adapters cover the save check, the delete check,
 * the count of participating agreements, loading future promos for an agreement, and getting an
 * object id for a type.
 */
using System;
using System.Data;

using QUARATOR.Common;

namespace QUARATOR.Business.BankPromoAction.Services
{
    /// <summary>
    /// AutoAddErrorParam is off, so the error outputs are declared below as explicit properties.
    /// </summary>
    [RServiceName("PROMO.PROMO_CheckOnSave", AutoAddErrorParam = false)]
    internal class CheckBankPromoActionParametesService : RExecServiceAdapter
    {
		private RTypicalBankPromoAction promoAction;

		public CheckBankPromoActionParametesService(RTypicalBankPromoAction promoAction)
		{
			this.promoAction = promoAction;
		}

		[RServiceProperty("p_nRDID")]
		private decimal ID
		{
			get { return promoAction.ID; }
		}

		[RServiceProperty("p_nNew")]
		private decimal IsNew
		{
			// The boolean New flag is passed as the number 1 or 0.
			get { return promoAction.New ? 1m : 0m; }
		}

		/// <summary>
		/// The error text comes back through an output parameter sized up to 32000 characters, and
		/// ErrorParams follows the same pattern.
		/// </summary>
		[RServiceProperty("p_Error", OutDbType = DbParameterType.Char, Size = 32000, Direction = ParameterDirection.Output)]
		public string Error { get; set; }

		[RServiceProperty("p_Error_Param", OutDbType = DbParameterType.Char, Size = 32000, Direction = ParameterDirection.Output)]
		public string ErrorParams { get; set; }
    }


	[RServiceName("PROMO.CHECK_DELETE", AutoAddErrorParam = false)]
	internal class GetBankPromoActionParticipatorCountService : RExecServiceAdapter
	{
		private RTypicalBankPromoAction promoAction;

		public GetBankPromoActionParticipatorCountService(RTypicalBankPromoAction promoAction)
		{
			this.promoAction = promoAction;
		}

		[RServiceProperty("PRDID")]
		private decimal ID
		{
			get { return promoAction.ID; }
		}

		/// <summary>
		/// This property has no parameter name and uses the ReturnValue direction, so it receives
		/// the function result, declared as Int32, in a decimal property.
		/// </summary>
		[RServiceProperty(OutDbType = DbParameterType.Int32, Direction = ParameterDirection.ReturnValue)]
		public decimal AgreeCount{ get; set; }
	}

    [RServiceName("PROMO.PROMO_CheckOnDelete", AutoAddErrorParam = false)]
    internal class CheckBankPromoActionDeleteService : RExecServiceAdapter
    {
		private RTypicalBankPromoAction promoAction;

		public CheckBankPromoActionDeleteService(RTypicalBankPromoAction promoAction)
		{
			this.promoAction = promoAction;
		}

		[RServiceProperty("p_nRDID")]
		private decimal ID
		{
			get { return promoAction.ID; }
		}

		[RServiceProperty("p_Error", OutDbType = DbParameterType.Char, Size = 32000, Direction = ParameterDirection.Output)]
		public string Error { get; set; }

		[RServiceProperty("p_Error_Param", OutDbType = DbParameterType.Char, Size = 32000, Direction = ParameterDirection.Output)]
		public string ErrorParams { get; set; }
    }

	/// <summary>
	/// The procedure returns rows, which are read as a collection with N50RDID given as ColID.
	/// </summary>
	[RReadCollection("PROMO.PROMO_GetFutureInclPromosCRS", AutoAddErrorParam = false, ColID = "N50RDID")]
	internal class RLoadFutureTypicalBankPromoActionForAgreeCollectionAdapter: RCollectionServiceAdapter
	{
		public RLoadFutureTypicalBankPromoActionForAgreeCollectionAdapter(decimal agreeID, DateTime oDDT, RTypicalBankPromoActionCategories? category)
		{
			AgreeID = agreeID;
			ODDT = oDDT;
			Category = category;
		}


		[RServiceProperty("p_nAgreeID")]
		public decimal AgreeID { get; set; }

		[RServiceProperty("p_dtODDT")]
		public DateTime ODDT { get; set; }

		/// <summary>
		/// Category is kept out of the parameter mapping. CategoryID below sends its numeric enum
		/// value instead.
		/// </summary>
		[RNonServiceProperty]
		public RTypicalBankPromoActionCategories? Category { get; set; }

		[RServiceProperty("p_nPromoCategory")]
		private int? CategoryID
		{
			// A null category sends a null number, and any other category is cast to its integer
			// value.
			get { return Category == null ? null : (int?)Category; }
		}
	}

    [RServiceName("RCARD_NET.Service_GetObjectID", AutoAddErrorParam = false)]
    internal class GetBankPromoActionAddinfoObjectIDService : RExecServiceAdapter
    {
        public GetBankPromoActionAddinfoObjectIDService(decimal typeID)
        {
            TypeID = typeID;
        }

        [RServiceProperty("p_nTypeID")]
        private decimal TypeID { get; set; }

        /// <summary>
        /// The id is filled from the output parameter after execution and can only be set inside
        /// the class.
        /// </summary>
        [RServiceProperty("p_nID", OutDbType = DbParameterType.Int32, Direction = ParameterDirection.Output)]
        public decimal Result { get; private set; }
    }
}
