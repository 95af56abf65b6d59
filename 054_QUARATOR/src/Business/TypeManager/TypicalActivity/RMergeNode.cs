/*
 * Models a merge node that rejoins branches of one operation. Generate merges each incoming
 * condition trace as it arrives. After the last input, it requires one common scope and at most
 * one output before passing control to the base walk. GenerateTo emits a single phase with ID 326
 * and sets none of its parameters.
 */
using System;
using System.Linq.Expressions;
using QUARATOR.Core;
using QUARATOR.ViewModel.Diagram;

namespace QUARATOR.Business.TypeManager.TypicalActivity
{
	public class RMergeNode : RActivityNode
	{
		public RMergeNode()
		{
			Role = NodeRole.Merge;
		}
		
		#region Internal methods
		
		internal override void GenerateTo( RTypicalOperation typicalOperation )
		{
			RTypicalPhaseInOperation phase = new RTypicalPhaseInOperation( typicalOperation, true );
			phase.New = true;
			phase.TypicalPhaseID = 326;
			phase.PhaseStartCondition = ConditionText;
			phase.DescriptionPhaseInOperation = String.Empty;
			if( !String.IsNullOrEmpty( Name ) ) {
				phase.DescriptionPhaseInOperation += "Узел: " + Name + ", ";
			}
			phase.DescriptionPhaseInOperation += "Объединение разных веток одной операции";
			phase.IdInOperation = (typicalOperation.TypicalPhasesInOperation as RTypicalPhaseInOperationCollection).GetNextPhaseNumber();
			typicalOperation.TypicalPhasesInOperation.Add( phase );
		}
		
		internal override void Generate(IDiagramRelation inputRelation)
		{
			(inputRelation as RDiagramRelation).Processed = true;
			ActivityScope scope = inputRelation.Scope as ActivityScope;
			// Merging happens on every call, before the completion check. By the last input,
			// Conditions holds the union of all branch traces.
			Conditions.Merge( inputRelation.Conditions as ConditionTrace );
			if( GetNonProcessedInputRelationsCount() == 0 ) {
				// Comparing every input's scope with the first throws on the first mismatch; a
				// merge never crosses scope boundaries.
				ActivityScope inputScope = InputRelations[0].Scope as ActivityScope;
				for( Int32 i = 1; i < InputRelations.Count; i++ ) {
					if( inputScope != InputRelations[i].Scope ) {
						throw new InvalidOperationException( String.Format( "Для узла типа 'Merge' все входящие ветки должны принадлежать одной области видимости" ) );
					}
				}
				if( OutputRelations.Count > 1 ) {
					throw new InvalidOperationException( String.Format( "Для узла типа 'Merge' количество выходных веток должно быть не больше одной" ) );
				}
				// Added to the scope's node list once, on the call that completes the last input.
				scope.PlainNodeList.Add( this );
				base.Generate( inputRelation );
			}
		}
		#endregion
	}
}
