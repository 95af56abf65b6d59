/*
 * Implements a node that forks a flow into child scopes and joins child scopes back. During the
 * walk, Generate waits for every input. Several inputs must come from distinct scopes opened by
 * one common node. Several outputs each open a new CHILD_n scope with an empty trace. GenerateTo
 * emits a wait phase per incoming child scope and a start phase per outgoing child scope. Child
 * operations may have no ID yet, so the operation parameter holds a placeholder until the child
 * raises PropertyChanged for ID. Reset undoes those subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Linq.Expressions;
using QUARATOR.Core;
using QUARATOR.Business.Core;
using QUARATOR.ViewModel.Diagram;

namespace QUARATOR.Business.TypeManager.TypicalActivity
{
	public class RForkJoinNode : RActivityNode
	{
		public RForkJoinNode()
		{
			Role = NodeRole.ForkJoin;
		}
		
		#region Internal methods
		
		/// <summary>
		/// Unsubscribes from every operation recorded in the map before dropping it. Without this,
		/// old operations would keep writing into parameters of discarded phases, and a new
		/// GenerateTo would see stale keys.
		/// </summary>
		internal override void Reset()
		{
			foreach( RTypicalOperation operation in Oper2ParamMap.Keys ) {
				operation.PropertyChanged -= new PropertyChangedEventHandler( WaitTypicalOperation_PropertyChanged );
			}
			m_Oper2ParamMap = null;
			base.Reset();
		}
		
		internal override void GenerateTo( RTypicalOperation typicalOperation )
		{
			RTypicalPhaseInOperation phase = null;
			// Wait phases are emitted only for a join, meaning more than one input. Each input
			// scope must already carry its child TypicalOperation, otherwise generation throws.
			if( InputRelations.Count > 1 ) {
				for( int i = 0; i < InputRelations.Count; i++ ) {
					ActivityScope inputScope = InputRelations[i].Scope as ActivityScope;
					RTypicalOperation childOperation = inputScope.TypicalOperation;
					if( childOperation == null ) {
						throw new InvalidOperationException( "Не установлена дочерняя типовая операция" );
					}
					//	Кодируем операцию ожидания завершения
					phase = new RTypicalPhaseInOperation( typicalOperation, true );
					phase.New = true;
					phase.TypicalPhaseID = 13;
					phase.PhaseStartCondition = ConditionText;
					phase.DescriptionPhaseInOperation = String.Empty;
					if( !String.IsNullOrEmpty( Name ) ) {
						phase.DescriptionPhaseInOperation += "Узел: " + Name + ", ";
					}
					phase.DescriptionPhaseInOperation += "Ожидание завершения дочерней операции: " + childOperation.Name;
					phase.IdInOperation = (typicalOperation.TypicalPhasesInOperation as RTypicalPhaseInOperationCollection).GetNextPhaseNumber();
					//	Устанавливаем ссылку на кодируемую операцию
					foreach( RTypicalPhaseParameterInOperation parameter in phase.ExecutionPhaseParameters ) {
						switch( parameter.Name ) {
							case "ТиповаяОперация":
								parameter.Expression = "<Ожидание идентификатора>";
								parameter.Language = LanguagesOfScript.None;
								// Dictionary.Add throws if this child operation is already mapped,
								// so a repeated GenerateTo needs Reset first. The placeholder is
								// replaced later by WaitTypicalOperation_PropertyChanged.
								Oper2ParamMap.Add( childOperation, parameter );
								childOperation.PropertyChanged += new PropertyChangedEventHandler( WaitTypicalOperation_PropertyChanged );
								break;
						}
					}
					typicalOperation.TypicalPhasesInOperation.Add( phase );
				}
			}
			// Start phases are emitted only for a fork, meaning more than one output. Unlike the
			// wait phase, the parameters are built fresh from the phase template and added to the
			// phase one by one.
			if( OutputRelations.Count > 1 ) {
				for( int i = 0; i < OutputRelations.Count; i++ ) {
					ActivityScope outputScope = OutputRelations[i].Scope as ActivityScope;
					RTypicalOperation childOperation = outputScope.TypicalOperation;
					if( childOperation == null ) {
						throw new InvalidOperationException( "Не установлена дочерняя типовая операция" );
					}
					//	Кодируем операцию запуска дочерней операции
					phase = new RTypicalPhaseInOperation( typicalOperation, true );
					phase.New = true;
					phase.TypicalPhaseID = 145;
					phase.PhaseStartCondition = ConditionText;
					phase.DescriptionPhaseInOperation = String.Empty;
					if( !String.IsNullOrEmpty( Name ) ) {
						phase.DescriptionPhaseInOperation += "Узел: " + Name + ", ";
					}
					phase.DescriptionPhaseInOperation += "Запуск дочерней операции: " + childOperation.Name;
					phase.IdInOperation = (typicalOperation.TypicalPhasesInOperation as RTypicalPhaseInOperationCollection).GetNextPhaseNumber();
					//	Устанавливаем ссылку на кодируемую операцию
					ITypicalPhase typicalPhase = phase.TypicalPhase;
					foreach( ITypicalPhaseParameter typicalPhaseParameter in typicalPhase.PhaseParameters ) {
						RTypicalPhaseParameterInOperation parameter = new RTypicalPhaseParameterInOperation( phase, typicalPhaseParameter );
						switch( typicalPhaseParameter.Name ) {
							case "ТиповаяОперация":
								parameter.Expression = "<Ожидание идентификатора>";
								parameter.Language = LanguagesOfScript.None;
								Oper2ParamMap.Add( childOperation, parameter );
								childOperation.PropertyChanged += new PropertyChangedEventHandler( WaitTypicalOperation_PropertyChanged );
								break;
							case "ОжидатьЗавершения":
								// Fixed at 0 here, whereas RRunOperationNode takes this value from
								// WaitFinished.
								parameter.Expression = "0";
								parameter.Language = LanguagesOfScript.None;
								break;
							case "КопироватьОперДокументыРодителя":
								parameter.Expression = "1";
								parameter.Language = LanguagesOfScript.None;
								break;
							case "КопироватьПараметры":
								parameter.Expression = "1";
								parameter.Language = LanguagesOfScript.None;
								break;
							case "СвязатьСРодительской":
								parameter.Expression = "1";
								parameter.Language = LanguagesOfScript.None;
								break;
							case "ТолькоОднаДочерняя":
								parameter.Expression = "1";
								parameter.Language = LanguagesOfScript.None;
								break;
							case "СмещениеОпердня":
								parameter.Expression = "0";
								parameter.Language = LanguagesOfScript.None;
								break;
						}
						phase.ExecutionPhaseParameters.Add( parameter );
					}
					typicalOperation.TypicalPhasesInOperation.Add( phase );
				}
			}
		}
		
		/// <summary>
		/// Created on first use and dropped by Reset; maps each child operation to the parameter
		/// waiting for its ID.
		/// </summary>
		private Dictionary<RTypicalOperation, RTypicalPhaseParameterInOperation> Oper2ParamMap {
			get {
				if( m_Oper2ParamMap == null ) {
					m_Oper2ParamMap = new Dictionary<RTypicalOperation, RTypicalPhaseParameterInOperation>();
				}
				return m_Oper2ParamMap;
			}
		}

		private void WaitTypicalOperation_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Ignores every property except ID. Example: a child operation receiving ID 42 turns
			// its parameter's placeholder into "42". The indexer throws if the sender was never
			// mapped.
			if( e.PropertyName == "ID" ) {
				RTypicalOperation operation = (RTypicalOperation)sender;
				RTypicalPhaseParameterInOperation parameter = Oper2ParamMap[ operation ];
				parameter.Expression = Convert.ToInt64( operation.ID ).ToString();
			}
		}

		/// <summary>
		/// Replaces the base text instead of extending it, and reads Conditions.ConditionText
		/// rather than ConditionText.
		/// </summary>
		internal override void GenerateTextTo( StringBuilder strBuilder )
		{
			strBuilder.Append( "  " + this.GetType().ToString() );
			strBuilder.Append( ", Имя узла: " );
			if( String.IsNullOrEmpty( Name ) ) {
				strBuilder.Append( "<NoName>" );
			} else {
				strBuilder.Append( Name );
			}
			strBuilder.AppendLine( String.Empty );
			strBuilder.AppendLine( "Входящих веток: " + InputRelations.Count.ToString() );
			strBuilder.AppendLine( "Исходящих веток: " + OutputRelations.Count.ToString() );
			strBuilder.Append( "  Условие запуска: " );
			String strConditions = Conditions.ConditionText;
			if( String.IsNullOrEmpty( strConditions ) ) {
				strBuilder.Append( "<Нет>" );
			} else {
				strBuilder.Append( strConditions );
			}
			strBuilder.AppendLine( String.Empty );
		}
		
		/// <summary>
		/// Each call marks one input processed; everything else runs only on the call that
		/// completes the last input.
		/// </summary>
		internal override void Generate(IDiagramRelation inputRelation)
		{
			(inputRelation as RDiagramRelation).Processed = true;
			if( GetNonProcessedInputRelationsCount() == 0 ) {
				ActivityScope scope = null;
				// A single input is a pass-through: the node inherits that relation's scope and
				// conditions.
				if( InputRelations.Count == 1 ) {
					scope = inputRelation.Scope as ActivityScope;
					Conditions.Merge( inputRelation.Conditions as ConditionTrace );
					scope.PlainNodeList.Add( this );
				} else {
					HashSet<ActivityScope> scopes = new HashSet<ActivityScope>();
					for( int i = 0; i < InputRelations.Count; i++ ) {
						scopes.Add( InputRelations[i].Scope as ActivityScope );
					}
					// Two inputs sharing a scope shrink the set below the input count. Example:
					// scopes S1, S1, S2 give a set of 2 against 3 inputs, so it throws.
					if( scopes.Count != InputRelations.Count ) {
						throw new InvalidOperationException( String.Format( "Для узла типа 'ForkOrJoin' все входящие ветки должны принадлежать разным областям видимости" ) );
					}
					HashSet<IDiagramNode> forkNodeList = new HashSet<IDiagramNode>();
					RActivityDiagramNode sourceNode = null;
					foreach( ActivityScope subscope in scopes ) {
						// The source of a scope's entry relation is the node that opened it, so a
						// single source means the join closes child scopes of exactly one fork.
						sourceNode = subscope.EntryRelation.Source as RActivityDiagramNode;
						forkNodeList.Add( sourceNode );
					}
					if( forkNodeList.Count > 1 ) {
						throw new InvalidOperationException( String.Format( "Для узла типа 'ForkOrJoin' все синхронизируемые области видимости должны начинаться из одного узла" ) );
					}
					// Child branches start with empty traces, so the join's conditions are taken
					// from the fork node rather than from its inputs.
					Conditions.Merge( sourceNode.Conditions );
					scope = GetNearestScope();
					scope.PlainNodeList.Add( this );
				}
				if( OutputRelations.Count > 1 ) {
					foreach( IDiagramRelation ri in OutputRelations ) {
						RActivityDiagramNode node = ri.Sink as RActivityDiagramNode;
						// The counter is static and shared by all nodes. Example: at 4, two
						// outputs become CHILD_5 and CHILD_6 under the current scope.
						ActivityScope.AutoNameIndex++;
						ActivityScope newScope = new ActivityScope( ri, "CHILD_" + ActivityScope.AutoNameIndex.ToString(), scope );
						ri.Scope = newScope;
						ri.Conditions = new ConditionTrace();
						node.Generate( ri );
					}
				} else {
					// With zero or one output, the scope and the accumulated conditions pass
					// through unchanged.
					foreach( IDiagramRelation ri in OutputRelations ) {
						RActivityDiagramNode node = ri.Sink as RActivityDiagramNode;
						ri.Scope = scope;
						ri.Conditions = Conditions;
						node.Generate( ri );
					}
				}
			}
		}
		#endregion

		#region Private fields, properties and methods
		private Dictionary<RTypicalOperation, RTypicalPhaseParameterInOperation> m_Oper2ParamMap;
		#endregion
	}
}
