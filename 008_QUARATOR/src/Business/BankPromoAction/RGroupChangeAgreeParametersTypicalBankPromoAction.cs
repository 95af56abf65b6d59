/*
 * Pairs a parameter group value with a lazily built collection of that group's changeable
 * parameters, and derives a display name for the group from the enum's dictionary.
 */
namespace QUARATOR.Business.BankPromoAction
{
	using System.Linq;
	using QUARATOR.Common;
	using QUARATOR.Core;
	using QUARATOR.Business.Errand;

	/// <summary>
	/// Группа доп.параметров, изменяемых в действии массовой акции.
	/// </summary>
	public class RGroupChangeAgreeParametersTypicalBankPromoAction : 
		QUARATOR.Common.RBaseObject
	{

		#region Fields

		private RChangeAgreeParametersTypicalBankPromoActionGroups group;
		private RChangeAgreeParametersTypicalBankPromoActionCollection parameters;
		private RTypicalErrandParameterCollection typicalParameters;
		
		#endregion

		#region Constructors

		public RGroupChangeAgreeParametersTypicalBankPromoAction(
			RChangeAgreeParametersTypicalBankPromoActionGroups group, RTypicalErrandParameterCollection typicalParameters)
		{
			this.Group = group;
			this.typicalParameters = typicalParameters;
		}

		#endregion

		#region Properties

		public RChangeAgreeParametersTypicalBankPromoActionGroups Group
		{
			get
			{
				return this.group; 
			}
			set
			{
				this.group = value;
				this.RaisePropertyChanged(() => this.Group);
				this.RaisePropertyChanged(() => this.GroupName);
			}
		}

		public string GroupName
		{
			get
			{
				// Recomputed on every read; the Group setter raises GroupName so that bindings
				// pick up the new name.
				return
					EnumUtility.GetDictionary<RChangeAgreeParametersTypicalBankPromoActionGroups>(false).Where(
						p => p.Key == this.Group).FirstOrDefault().Value;
			}
		}

		public RChangeAgreeParametersTypicalBankPromoActionCollection Parameters
		{
			get
			{
				// Created on first read with the typical parameters given to the constructor; the
				// same collection is returned afterwards, so items added to it persist for this
				// group.
				if (this.parameters == null)
				{
					this.parameters = new RChangeAgreeParametersTypicalBankPromoActionCollection(this.typicalParameters);
				}
				return this.parameters;
			}
		}
		#endregion 
	}
}
