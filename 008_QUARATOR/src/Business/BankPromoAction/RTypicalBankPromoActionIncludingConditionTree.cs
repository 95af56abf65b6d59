/*
 * Gives condition trees a single shared result, participates, by passing a static list to the base
 * class. A does-not-participate result with ID 2 also exists but is not in that list.
 */
namespace QUARATOR.Business.BankPromoAction
{
	using System.Collections.Generic;
	using QUARATOR.Business.Core;
	using QUARATOR.Business.TypeManager.Report;
	using QUARATOR.Common;
	using QUARATOR.TypeManager.ConditionTree;

	public class RTypicalBankPromoActionIncludingConditionTree : 
		RTypicalBankPromoActionConditionTree
	{

		#region Fields

		private static RPromoActionConditionTreeIncludingResult trueResult;

		private static RPromoActionConditionTreeIncludingResult falseResult;

		private static List<IBDObjectReference> results;
		
		#endregion

		#region Constructors

		public RTypicalBankPromoActionIncludingConditionTree(CydaLixReport report, RConditionTree tree)
			: base(report, tree, Results)
		{
		}

		#endregion

		public static RPromoActionConditionTreeIncludingResult TrueResult
		{
			get
			{
				// Created on first access and reused afterwards; the constructor already marks it
				// New.
				if (trueResult == null)
				{
					trueResult = new RPromoActionConditionTreeIncludingResult(1, "Участвует");
					trueResult.New = true;
				}
				return trueResult;
			}
		}

		public static RPromoActionConditionTreeIncludingResult FalseResult
		{
			get
			{
				if (falseResult == null)
				{
					falseResult = new RPromoActionConditionTreeIncludingResult(2, "Не участвует");
					falseResult.New = true;
				}
				return falseResult;
			}
		}

		public static List<IBDObjectReference> Results
		{
			get
			{
				// Built once and shared by every instance, so any change to this list is seen by
				// all trees.
				if (results == null)
				{
					results = new List<IBDObjectReference>();
					results.Add(TrueResult);
				}
				return results;
			}
		}
	}

	public class RPromoActionConditionTreeIncludingResult : RObject
	{

		

		#region Constructors

		/// <summary>
		/// Internal, so these result objects can be created only within this assembly, as the
		/// static properties above do.
		/// </summary>
		internal RPromoActionConditionTreeIncludingResult(decimal id, string name)
			: base(id, name)
		{
			this.New = true;
		}

		#endregion
	}
}
