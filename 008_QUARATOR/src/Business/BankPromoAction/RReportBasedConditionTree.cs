namespace QUARATOR.Business.BankPromoAction
{
	using System.Collections.Generic;
	using QUARATOR.TypeManager.ConditionTree;
	using QUARATOR.Business.TypeManager.Report;
	using QUARATOR.Business.Errand;
	using QUARATOR.Core;
	using QUARATOR.BusinessFactory;
	using QUARATOR.Common;

	/// <summary>
	/// Дерево ограничений систем данных с заранее известным списком параметров
	/// </summary>
	public class RReportBasedConditionTree : 
		ObservableObject
	{
		#region Fields

		private CydaLixReport report;

		private RErrandParameter reportNameParameter;

		private RErrandParameter treeIDParameter;

		private RConditionTree tree;
		private RConditionTree replacementTree;
		#endregion

		public RReportBasedConditionTree(RErrandParameter reportNameParameter, RErrandParameter treeIDParameter)
		{
			this.reportNameParameter = reportNameParameter;
			this.treeIDParameter = treeIDParameter;
		}

		/// <summary>
		/// Системное имя отчета
		/// </summary>
		public string ReportName
		{
			get
			{
				if (this.reportNameParameter == null)
				{
					return null;
				}
				return this.reportNameParameter.Expression;
			}
			// The setter does nothing when there is no report name parameter, and in that case
			// raises no change event.
			private set
			{
				if (this.reportNameParameter != null)
				{
					this.reportNameParameter.Expression = value;
					this.RaisePropertyChanged(() => this.ReportName);
				}
			}
		}

		/// <summary>
		/// Отчет по которому строится дерево ограничений
		/// </summary>
		public CydaLixReport Report
		{
			get
			{
				// Loaded lazily by short name and cached; an empty name leaves Report null.
				if (this.report == null && !string.IsNullOrEmpty(this.ReportName))
				{
					this.report = CydaLixReport.GetReport(this.ReportName);
				}
				return report;
			}
			set
			{
				report = value;
				// Clearing the report stores an empty string rather than null, so ReportName
				// becomes empty, not null.
				this.ReportName = (report == null)? string.Empty : report.ShortName;
				this.RaisePropertyChanged(() => this.Report);
			}
		}

		/// <summary>
		/// ID параметра ссылки на дерево
		/// </summary>
		public decimal? TreeID
		{
			get
			{
				if (this.treeIDParameter == null)
				{
					return null;
				}
				return this.treeIDParameter.ExpressionNumber;
			}
			private set
			{
				if (this.treeIDParameter != null)
				{
					this.treeIDParameter.ExpressionNumber = value;
					this.RaisePropertyChanged(() => this.TreeID);
				}
			}
		}

		/// <summary>
		/// Дерево ограничений к системе данных с известным списком параметров
		/// </summary>
		public RConditionTree Tree
		{
			get
			{
				// Cached after the first read: an existing tree comes from the factory by id,
				// otherwise a new unsaved tree is made.
				if (this.tree == null)
				{
					if (this.TreeID != null)
					{
						this.tree = RBusinessObjectFactory.Current.GetObject(this.TreeID, typeof(RConditionTree)) as RConditionTree;
					}
					else
					{
						this.tree = this.getNewConditionTree();
					}
				}
				return tree;
			}
			internal set
			{
				tree = value;
			}
		}

		/// <summary>
		/// Создает новое дерево
		/// </summary>
		private RConditionTree getNewConditionTree()
		{
			RConditionTree newTree = new RConditionTree();
			newTree.New = true;
			return newTree;
		}

		/// <summary>
		/// Сохраняет изменения
		/// </summary>
		public void SaveTree(IRSaveProvider pConnection)
		{
			if (this.Tree.NeedToSave)
			{
				this.Tree.Save(pConnection);
				// A deleted tree leaves TreeID null, so the parameter no longer points at it.
				this.TreeID = this.Tree.Deleted ? (decimal?)null : this.Tree.ID;
			}
			// The replaced tree is deleted only when the current id no longer refers to it; for
			// example, ReplaceTree followed by a save removes the old tree.
			if (this.replacementTree != null && 
				(this.replacementTree.ID != this.TreeID.GetValueOrDefault() || this.TreeID == null))
			{
				this.replacementTree.Delete(pConnection);
			}
		}

		/// <summary>
		/// Удаляет дерево ограничений
		/// </summary>
		public void DeleteTree(IRSaveProvider pConnection)
		{
			// Uses the field so that deleting does not create a new tree through the lazy getter.
			if (this.tree != null)
			{
				this.Tree.Delete(pConnection);
			}
			if (this.replacementTree != null &&
				(this.replacementTree.ID != this.TreeID.GetValueOrDefault() || this.TreeID == null))
			{
				this.replacementTree.Delete(pConnection);
			}
		}

		/// <summary>
		/// Заменяет дерево ограничений
		/// </summary>
		public void ReplaceTree()
		{
			// Only the first replacement is kept, so repeated replacements still delete the tree
			// that was originally stored.
			if (this.replacementTree == null && this.TreeID != null)
			{
				this.replacementTree = this.Tree;
			}
			this.tree = this.getNewConditionTree();
			// TreeID is cleared so the next save writes the new tree's id.
			this.TreeID = null;
			this.RaisePropertyChanged(() => this.Tree);
		}

		/// <summary>
		/// Проверяет пустоту дерева ограничений. Если дерево пустое, то помещает заново созданное дерево
		/// для последующего удаления.
		/// </summary>
		public void CheckEmpty()
		{
			if (this.Tree != null)
			{
				// A tree with no conditions or no report is marked deleted, so SaveTree deletes it
				// and clears TreeID.
				if (this.Tree.IsEmpty || this.Report == null)
				{
					this.Tree.Deleted = true;
				}
			}
		}

		/// <summary>
		/// Очищает ссылки на дерево и отчет
		/// </summary>
		public void Clear()
		{
			this.ReportName = string.Empty;
			this.TreeID = null;
		}

		/// <summary>
		/// Установка в состояние "новый"
		/// </summary>
		public void SetAsNew()
		{
			// Loads the full tree before its id is reset, so the copy is saved with all its
			// contents.
			if (!this.Tree.New && this.Tree.ID != 0)
			{
				this.Tree.Load();
			}
			this.Tree.New = true;
			this.Tree.ID = 0;
			this.TreeID = null;
			if (this.reportNameParameter != null)
			{
				this.reportNameParameter.New = true;
			}
			if (this.treeIDParameter != null)
			{
				this.treeIDParameter.New = true;
			}
		}
	}
}
