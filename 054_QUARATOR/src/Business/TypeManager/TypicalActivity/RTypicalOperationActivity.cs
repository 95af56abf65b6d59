/*
 * Turns the branch conditions that lead to activity-diagram nodes into condition text, and
 * arranges those nodes in a tree of nested scopes that write a typical operation. A ConditionChain
 * is one path of decision outcomes joined by "and". A ConditionTrace holds alternative chains
 * joined by "or", simplifies them and caches the text it builds. ActivityScope objects link to
 * their parent and register themselves as its children, so building them builds the tree.
 * GetNearestActivityScope finds the deepest scope shared by several incoming relations, and
 * GenerateTo writes a scope's steps in PlainNodeList order.
 */
using System;
using System.Collections.Generic;
using System.Text;

using QUARATOR.Utility.Data;
using QUARATOR.Common;
using QUARATOR.ViewModel.Diagram;

namespace QUARATOR.Business.TypeManager.TypicalActivity
{
    /// <summary>
    /// One outcome of a decision: the decision node and whether its true or false branch was taken.
    /// </summary>
    internal class ConditionItem
    {
		public RDecisionNode DecisionNode { get; set; }
		public bool IfTrue { get; set; }
	}

	internal class ConditionChain : List<ConditionItem>
	{
		public ConditionChain(IEnumerable<ConditionItem> collection) : base(collection)
		{
		}

		public ConditionChain()
		{
		}

		/// <summary>
		/// Cuts the chain at the first item for the node, removing that item and every item after
		/// it; for example [A,B,C] cut at B leaves [A]. The node must be in the chain, because
		/// otherwise startIndex stays -1 and RemoveRange throws. Optimize only passes nodes it
		/// found in the chain.
		/// </summary>
		public void RemoveDecisionNodeAndRest(RDecisionNode node)
		{
			int startIndex = -1;
			for (int i = 0; i < Count; i++)
			{
				if(this[i].DecisionNode == node)
				{
					startIndex = i;
					break;
				}
			}
			RemoveRange(startIndex, Count - startIndex);
		}

		/// <summary>
		/// Compares the chains as sets: the counts must match, and each item here must have an item
		/// in the other chain with the same node and branch, in any order.
		/// </summary>
		public bool IsIdentical(ConditionChain chain)
		{
			bool result = true;

			if(Count != chain.Count)
			{
				result = false;

			}
			if(result)
			{
				bool isFound;
				foreach (ConditionItem cur in this)
				{
					isFound = false;
					foreach (ConditionItem candidate in chain)
					{
						if (cur.DecisionNode == candidate.DecisionNode && cur.IfTrue == candidate.IfTrue)
						{
							isFound = true;
							break;
						}
					}
					if(!isFound)
					{
						result = false;
						break;
					}
				}
			}
			return result;
		}
	}

	internal class ConditionTrace
	{
		private List<ConditionChain> m_TraceList;
		private string m_ConditionText;

		public ConditionTrace()
		{
			m_TraceList = new List<ConditionChain>();
		}

		/// <summary>
		/// Each chain is copied into a new list, so Optimize can cut chains in place without
		/// changing the source trace; the ConditionItem objects are still shared.
		/// </summary>
		public void Merge(ConditionTrace trace)
		{
			foreach (ConditionChain conditionList in trace.TraceList)
			{
				ConditionChain newConditionList = new ConditionChain(conditionList);
				Add(newConditionList);
			}
		}

		public void Add(ConditionChain newList)
		{
			// Clears the cached text so that the next read of ConditionText optimises and builds
			// it again.
			m_ConditionText = null;
			TraceList.Add(newList);
		}

		internal List<ConditionChain> TraceList
		{
			get
			{
				return m_TraceList;
			}
		}

		/// <summary>
		/// Simplifies the trace in place. A decision whose true and false outcomes both appear
		/// across the chains no longer matters, so every chain holding it is cut at that node. For
		/// example, [A=1,B=1] and [A=1,B=0] both become [A=1]. Identical chains are then merged and
		/// empty chains are dropped, so [A=1] and [A=0] leave no chains at all.
		/// </summary>
		internal void Optimize()
		{
			if (TraceList.Count > 0)
			{
				HashSet<RDecisionNode> decisionNodeSet = new HashSet<RDecisionNode>();
				foreach (ConditionChain traceCandidates in TraceList)
				{
					foreach (ConditionItem condition in traceCandidates)
					{
						decisionNodeSet.Add(condition.DecisionNode);
					}
				}

				foreach (RDecisionNode decisionNode in decisionNodeSet)
				{
					List<ConditionChain> containingCandidates = new List<ConditionChain>();
					bool ifTrueFound = false;
					bool ifFalseFound = false;
					// Chains are checked as they stand after the cuts made for nodes handled
					// earlier in this loop, and only the first item for the node in each chain is
					// counted.
					foreach (ConditionChain traceCandidates in TraceList)
					{
						foreach (ConditionItem condition in traceCandidates)
						{
							if(condition.DecisionNode == decisionNode)
							{
								ifTrueFound |= condition.IfTrue;
								ifFalseFound |= !condition.IfTrue;
								containingCandidates.Add(traceCandidates);
								break;
							}
						}
					}
					if(ifTrueFound)
					{
						if(ifFalseFound)
						{
							foreach (ConditionChain containingCandidate in containingCandidates)
							{
								containingCandidate.RemoveDecisionNodeAndRest(decisionNode);
							}
						}
					}
				}

				// Удалить одинаковые
				List<ConditionChain> reducedTraceList = new List<ConditionChain>();
				bool found;
				foreach (ConditionChain curCandidate in TraceList)
				{
					found = false;
					foreach (ConditionChain candidate in reducedTraceList)
					{
						if(candidate != curCandidate)
						{
							if(curCandidate.IsIdentical(candidate))
							{
								found = true;
								break;
							}
						}
					}
					// A chain is kept only if no chain already kept matches it and it still has at
					// least one item.
					if(!found && curCandidate.Count > 0)
					{
						reducedTraceList.Add(curCandidate);
					}
				}
				m_TraceList = reducedTraceList;
			}
		}

		/// <summary>
		/// Builds the text lazily and caches it until Add clears it; Optimize runs first, so
		/// reading ConditionText changes TraceList. Each chain's conditions are joined with " and "
		/// and wrapped in parentheses, and the chains are joined with " or ". Each condition
		/// compares the parameter named after the decision node with 1 for true or 0 for false. A
		/// trace with no chains gives an empty string.
		/// </summary>
		private string GetConditionText()
		{
			if (m_ConditionText == null)
			{
				Optimize();

				StringBuilder Builder = new StringBuilder();
				foreach (List<ConditionItem> conditionList in TraceList)
				{
					StringBuilder listBuilder = new StringBuilder();
					foreach (ConditionItem condition in conditionList)
					{
						if (listBuilder.Length > 0)
						{
							listBuilder.Append(" and ");
						}
						listBuilder.Append("(");
						listBuilder.Append("RPARAM.GetParamN(SS.m_nOPID,'");
						listBuilder.Append(condition.DecisionNode.Name);
						listBuilder.Append("') = ");
						if (condition.IfTrue)
						{
							listBuilder.Append("1)");
						}
						else
						{
							listBuilder.Append("0)");
						}
					}

					if (listBuilder.Length > 0)
					{
						if (Builder.Length > 0)
						{
							Builder.Append(" or ");
						}
						Builder.Append("(");
						Builder.Append(listBuilder.ToString());
						Builder.Append(")");
					}
				}
				m_ConditionText = Builder.ToString();
			}
			return m_ConditionText;
		}

		public string ConditionText
		{
			get
			{
				return GetConditionText();
			}
		}
	}

	internal class ActivityScope
	{
		private List<ActivityScope> m_Children;
		private ActivityScope m_Parent;
		private List<IDiagramNode> m_PlainNodeList;
		private IDiagramRelation m_EntryRelation;
		private string m_Name;
		private Stack<ConditionItem> m_ConditionStack;

		internal static int AutoNameIndex { get; set; }

		public ActivityScope(IDiagramRelation entryRelation, string name) : this(entryRelation, name, null)
		{
		}

		/// <summary>
		/// Passing a parent adds this scope to the parent's Children, so constructing the scopes is
		/// enough to build the tree.
		/// </summary>
		public ActivityScope(IDiagramRelation entryRelation, string name, ActivityScope parent)
		{
			m_EntryRelation = entryRelation;
			m_Children = new List<ActivityScope>();
			m_PlainNodeList = new List<IDiagramNode>();
			m_Name = name;
			m_ConditionStack = new Stack<ConditionItem>();
			m_Parent = parent;
			if (parent != null)
			{
				parent.Children.Add(this);
			}
		}

		public List<ActivityScope> Children
		{
			get
			{
				return m_Children;
			}
		}

		/// <summary>
		/// Collects the descendants depth-first, each subtree before its root, and adds this scope
		/// last.
		/// </summary>
		private List<ActivityScope> GetAllChildren()
		{
			List<ActivityScope> Result = new List<ActivityScope>();
			foreach (ActivityScope child in Children)
			{
				Result.AddRange(child.AllChildren);
			}
			Result.Add(this);
			return Result;
		}

		public List<ActivityScope> AllChildren
		{
			get
			{
				return GetAllChildren();
			}
		}

		public ActivityScope Parent
		{
			get
			{
				return m_Parent;
			}
		}

		public String Name
		{
			get
			{
				return m_Name;
			}
		}

		public IDiagramRelation EntryRelation
		{
			get
			{
				return m_EntryRelation;
			}
		}

		public List<IDiagramNode> PlainNodeList
		{
			get
			{
				return m_PlainNodeList;
			}
		}

		public RTypicalOperation TypicalOperation { get; set; }

		/// <summary>
		/// Returns the path from the root down to this scope, with both ends included, so its
		/// length is the depth plus one.
		/// </summary>
		private List<ActivityScope> GetAllParents()
		{
			List<ActivityScope> result = new List<ActivityScope>();
			if(this.Parent != null)
			{
				result.AddRange(this.Parent.GetAllParents());
			}
			result.Add(this);
			return result;
		}

		public List<ActivityScope> AllParents
		{
			get
			{
				return GetAllParents();
			}
		}

		/// <summary>
		/// Records the operation and writes a header that marks this scope as the main (root)
		/// operation or a child one. It then numbers each step from 1 and lets the node write its
		/// text and its part of the operation. Only this scope's own nodes are written; child
		/// scopes are not visited here.
		/// </summary>
		internal void GenerateTo(RTypicalOperation typicalOperation, StringBuilder strBuilder)
		{
			TypicalOperation = typicalOperation;

			if (Parent != null)
			{
				strBuilder.AppendLine("");
				strBuilder.AppendLine("Дочерняя типовая операция: " + Name);
			}
			else
			{
				strBuilder.AppendLine("Основная типовая операция: " + Name);
			}
			strBuilder.AppendLine("Этапы: ");
			for (int i = 0; i < PlainNodeList.Count; i++)
			{
				strBuilder.AppendLine("  " + (i + 1).ToString() + ":");
				RActivityDiagramNode actNode = PlainNodeList[i] as RActivityDiagramNode;
				actNode.GenerateTextTo(strBuilder);
				actNode.GenerateTo(typicalOperation);
				strBuilder.AppendLine("  -------------------");
			}
		}

		/// <summary>
		/// Finds the deepest scope that all the relations' root paths share. For example, paths
		/// [R,A,B] and [R,A,C] give minCount 3; index 2 holds B and C, so index 1 returns A. With
		/// no relations minCount is 0 and null is returned; with one relation its own scope is
		/// returned.
		/// </summary>
		internal static ActivityScope GetNearestActivityScope(List<IDiagramRelation> inputRelations)
		{
			ActivityScope result = null;
			List<List<ActivityScope>> parents = new List<List<ActivityScope>>();
			int minCount = inputRelations.Count > 0 ? int.MaxValue : 0;
			foreach (IDiagramRelation relation in inputRelations)
			{
				// Each relation's Scope is cast to ActivityScope through object.
				ActivityScope scope = (ActivityScope)(object)relation.Scope;
				List<ActivityScope> allParents = scope.AllParents;
				minCount = Math.Min(minCount, allParents.Count);
				parents.Add(allParents);
			}
			for (int i = minCount - 1; i >= 0; i--)
			{
				result = null;
				foreach (List<ActivityScope> parentsList in parents)
				{
					if(result == null)
					{
						result = parentsList[i];
					}
					else
					{
						if(result != parentsList[i])
						{
							result = null;
							break;
						}
					}
				}
				if(result != null)
				{
					break;
				}
			}
			return result;
		}
	}
}
