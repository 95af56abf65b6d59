/*
 * Supplies a condition builder with a tree, the variables of a report and a fixed list of
 * selectable result objects; each subclass chooses that list.
 */
namespace QUARATOR.Business.BankPromoAction
{
	using System.Collections.Generic;
	using QUARATOR.Business.Core;
	using QUARATOR.Business.TypeManager;
	using QUARATOR.Business.TypeManager.Report;
	using QUARATOR.Common;
	using QUARATOR.TypeManager.ConditionTree;
	using QUARATOR.TypeManager.Common;

	/// <summary>
	/// Договр-специфичное дерево ограничений к банковским акциям поиска договоров или системных данных
	/// </summary>
	public abstract class RTypicalBankPromoActionConditionTree : IConditionBuilderDataProvider
	{

		#region Fields

		private RConditionTree tree;
		private CydaLixReport report;
		private RVariableDescriptionCollection variables;
		private List<IBDObjectReference> result;

		#endregion

		#region Constructors

		public RTypicalBankPromoActionConditionTree(CydaLixReport report, RConditionTree tree, List<IBDObjectReference> result)
		{
			this.tree = tree;
			this.report = report;
			this.variables = new RVariableDescriptionCollection(this.report);
			this.result = result;
			// An existing tree is loaded here so its data is ready before the builder reads
			// ConditionTree; a new tree is left as it is.
			if (this.tree != null && !this.tree.New)
			{
				this.tree.Load();
			}
		}
		#endregion

		#region IConditionBuilderDataProvider Members

		public System.Collections.Generic.ICollection<QUARATOR.Business.TypeManager.IFunctionDescription> AvailableFunctions
		{
			// No functions are offered to the builder.
			get { return null; }
		}

		public System.Collections.Generic.ICollection<QUARATOR.Business.Core.IBDObjectReference> AvailableObjects
		{
			// Returns the same list instance that was passed to the constructor.
			get { return result; }
		}

		public System.Collections.Generic.ICollection<QUARATOR.Business.TypeManager.IVariableDescription> AvailableVariables
		{
			get { return variables; }
		}

		public IConditionTree ConditionTree
		{
			get { return tree; }
		}

		public int? MaxObjectCount
		{
			// At most one result object may be chosen, and none is required.
			get { return 1; }
		}

		public int MinObjectCount
		{
			get { return 0; }
		}

		#endregion
	}

}
