/*
 * Loads standard bank promotion actions through the query named in RReadCollection, sending the
 * private IDTP and OBTP properties as its parameters, then filters actions by which contract
 * parameters they change. The instance method searches only the items already loaded. The static
 * method loads actions for one contract and date through a separate adapter and groups them by
 * parameter.
 */
namespace QUARATOR.Business.BankPromoAction
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using QUARATOR.Common;
	using QUARATOR.Collection;
	using QUARATOR.Business.Errand;
	using QUARATOR.Business.BankPromoAction.Services;

	/// <summary>
	/// Коллекция стандартных действий в банковской акции
	/// </summary>
	[RReadCollection("IQ_BASE.T50_GetListCRS", AutoAddErrorParam = false, Method = RReadMethod.Query, ColID = "T50RDID")]
	public class RTypicalBankPromoActionCollection :
		RObjectCollection<RTypicalBankPromoAction>
	{
		
		/// <summary>
		/// Sets the category that IDTP sends to the query.
		/// </summary>
		public RTypicalBankPromoActionCollection(RTypicalBankPromoActionCategories category)
			: base() 
		{
			this.Category = category;
		}

		/// <summary>
		/// Leaves Category null, so IDTP sends null.
		/// </summary>
		public RTypicalBankPromoActionCollection()
			: base() 
		{
		}

		/// <summary>
		/// Категория поиска
		/// </summary>
		[RNonServiceProperty]
		public RTypicalBankPromoActionCategories? Category { get; set; }

		[RServiceProperty("p_nIDTP")]
		private decimal? IDTP
		{
			get
			{
				// The nullable enum is cast to its numeric value; with no category, the parameter
				// is null.
				return (this.Category == null) ? 
					null : (decimal?)this.Category;
				
			}
		}

		[RServiceProperty("p_nOBTP")]
		private decimal? OBTP
		{
			get
			{
				// Constant value sent for p_nOBTP on every load.
				return 907;
			}
		}

		#region ChangeAgreeParameters

		/// <summary>
		/// Получить список возможных действий для определенного параметра изменения договора
		/// </summary>
		public List<RTypicalBankPromoAction> GetChangedAgreeParameterBankPromoActionList(
			RChangeAgreeParametersTypicalBankPromoActionGroups agreeParameterGroup, RTypicalErrandParameter parameter)
		{
			List<RTypicalBankPromoAction> list = new List<RTypicalBankPromoAction>();
			// Only items already in this collection are searched, and only those in the
			// ChangeAgreeParameters category.
			foreach (RTypicalBankPromoAction bankPromoAction in this.Where(p => p.Category == RTypicalBankPromoActionCategories.ChangeAgreeParameters))
			{
				foreach (RGroupChangeAgreeParametersTypicalBankPromoAction parameterGroup in bankPromoAction.AgreeParameters)
				{
					if (parameterGroup.Group == agreeParameterGroup)
					{
						RChangeAgreeParametersTypicalBankPromoActionCollection parameters = parameterGroup.Parameters;
						// An action qualifies when a group of the requested kind has a filled item
						// with the same code as parameter.
						if (parameters.Where(
							p => p.TypicalErrandParameter.Code.Equals(parameter.Code) && p.IsFilled).FirstOrDefault()
							!=
							null)
						{
							list.Add(bankPromoAction);
							// Stops scanning this action's groups, so each action is added at most
							// once.
							break;
						}
					}
				}
			}

			return list;
		}

		/// <summary>
		/// Получить список коллекций изменений доп.параметров договора. 
		/// Для каждого доп.параметра указывается список договоров,
		/// которым нужно проставить в дату действия акции заданное значение.
		/// </summary>
		/// <param name="AgreeID">ID договора, на который развешено действие.</param>
		/// <param name="Date">Дата, с которой начинается действие акции.</param>
		/// <param name="groupParameters">группа параметров в действии акции.</param>
		public static Dictionary<RTypicalErrandParameter, RTypicalBankPromoActionCollection>
			GetFutureTypicalBankPromoActionCollectionForChangeAgreeParameters(decimal AgreeID, DateTime Date,
			RChangeAgreeParametersTypicalBankPromoActionGroups groupParameters, bool addEmpty)
		{
			Dictionary<RTypicalErrandParameter, RTypicalBankPromoActionCollection> actionDict =
				new Dictionary<RTypicalErrandParameter, RTypicalBankPromoActionCollection>();
			// Each parameter of the requested group becomes a candidate key of the result.
			List<RTypicalErrandParameter> parameters = RTypicalBankPromoAction.GetGroupChangedAgreeParameters(groupParameters);
			RTypicalBankPromoActionCollection allActions = new RTypicalBankPromoActionCollection();
			// The adapter is set before Load, so Load reads through it using AgreeID, Date and the
			// ChangeAgreeParameters category.
			allActions.Adapter = new RLoadFutureTypicalBankPromoActionForAgreeCollectionAdapter(AgreeID, Date,
				RTypicalBankPromoActionCategories.ChangeAgreeParameters);
			allActions.Load();
			foreach (RTypicalErrandParameter parameter in parameters)
			{
				KeyValuePair<RTypicalErrandParameter, RTypicalBankPromoActionCollection> keyValue = new KeyValuePair<RTypicalErrandParameter, RTypicalBankPromoActionCollection>(parameter,
					new RTypicalBankPromoActionCollection());
				foreach (RTypicalBankPromoAction action in allActions)
				{
					foreach (RGroupChangeAgreeParametersTypicalBankPromoAction parameterGroup in action.AgreeParameters)
					{
						if (parameterGroup.Group == groupParameters)
						{
							RChangeAgreeParametersTypicalBankPromoActionCollection innerParameters = parameterGroup.Parameters;
							// Unlike the instance method, there is no break here, so an action is
							// added once for each group of this kind that has the parameter
							// filled.
							if (innerParameters.Where(
								p => p.TypicalErrandParameter.Code.Equals(parameter.Code) && p.IsFilled).FirstOrDefault()
								!=
								null)
							{
								keyValue.Value.Add(action);
							}
						}
					}
				}
				// Parameters with no matching action are kept only when addEmpty is true;
				// Dictionary.Add throws if the same parameter object appears twice.
				if ((keyValue.Value.Count > 0) || addEmpty)
					actionDict.Add(keyValue.Key, keyValue.Value);
			}
			return actionDict;
		}

		#endregion

	}

}
