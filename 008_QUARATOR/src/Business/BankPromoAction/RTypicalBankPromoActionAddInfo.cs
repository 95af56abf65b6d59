/*
 * Wraps an additional-info object for a bank promotion that can be created as new with ID 0 and
 * later given an ID obtained from a service.
 */
namespace QUARATOR.Business.BankPromoAction
{
	using QUARATOR.BusinessFactory.Report;
	using QUARATOR.Business.BankPromoAction.Services;

	/// <summary>
	/// Дополнительная информация для банковской акции
	/// </summary>
	public class RTypicalBankPromoActionAddInfo : 
		QUARATOR.Common.RUserObject
	{
		#region Constructors

		public RTypicalBankPromoActionAddInfo(decimal id, long typeID)
			: base(id, typeID, true)
		{
		}

		public RTypicalBankPromoActionAddInfo(long typeID)
			: base(0, typeID, true)
		{
			this.New = true;
		}
		#endregion

		public void SetNewID()
		{
			GetBankPromoActionAddinfoObjectIDService service =
				new GetBankPromoActionAddinfoObjectIDService((decimal)this.TypeID);
			// Execute must run before Result is read, and that result then replaces the current
			// ID.
			service.Execute();
			this.SetID(service.Result);
		}

		/// <summary>
		/// Установка в состояние "новый"
		/// </summary>
		public void SetAsNew()
		{
			this.New = true;
			base.SetID(0);
		}
	}
}
