/*
 * Bounds the walk over an activity diagram. REntryNode.Generate starts it: it allows at most one
 * outgoing relation, opens the MAIN scope on it, passes down its own Conditions and calls Generate
 * on the sink. RExitNode.Generate does nothing, so the walk stops at an exit.
 */
using System;
using System.Linq.Expressions;
using QUARATOR.Core;
using QUARATOR.ViewModel.Diagram;

namespace QUARATOR.Business.TypeManager.TypicalActivity
{
	public class REntryNode : RActivityDiagramNode
	{
		public REntryNode()
		{
			Role = NodeRole.Start;
		}
		
		#region Internal methods
		
		/// <summary>
		/// Returns null when the entry has no outgoing relation, since the loop never runs.
		/// </summary>
		internal ActivityScope Generate()
		{
			ActivityScope scope = null;
			if( OutputRelations.Count > 1 ) {
				throw new InvalidOperationException( String.Format( "Для узла типа 'Entry' количество выходных веток должно быть не больше одной" ) );
			} else {
				foreach( IDiagramRelation r in OutputRelations ) {
					scope = new ActivityScope( r, "MAIN" );
					r.Scope = scope;
					r.Conditions = Conditions;
					RActivityDiagramNode node = r.Sink as RActivityDiagramNode;
					node.Generate( r );
				}
			}
			return scope;
		}
		
		#endregion
	}
	
	public class RExitNode : RActivityDiagramNode
	{
		public RExitNode()
		{
			Role = NodeRole.End;
		}
		
		#region Internal methods
		
		internal override void Generate(IDiagramRelation inputRelation)
		{
		}
		
		#endregion
	}
}
