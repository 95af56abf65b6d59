/*
 * Models a node that starts one stored typical operation as a child of the operation being
 * generated. Its settings live in the node's property bag under TypicalOperationID, OperDateShift
 * and WaitFinished. The operation object is loaded lazily from the ID and cached. Generate applies
 * the same one-scope, one-output rule as the merge node. GenerateTo emits one phase with ID 145,
 * which carries the operation ID, the wait flag and the date shift, and fixes the copy and link
 * flags at 1.
 */
using System;
using System.Linq;
using System.Text;
using System.Linq.Expressions;
using QUARATOR.Core;
using QUARATOR.Business.Core;
using QUARATOR.ViewModel.Diagram;

namespace QUARATOR.Business.TypeManager.TypicalActivity
{
	public class RRunOperationNode : RActivityNode
	{
		public RRunOperationNode()
		{
			Role = NodeRole.Activity;
		}
		
		#region Public properties

		public ITypicalOperation TypicalOperation
		{
			// Loads once from the stored ID and falls back to RTypicalOperation.Empty when the ID
			// is 0 or missing. The cached object is returned until the setter replaces it.
			get {
				if( m_TypicalOperation == null ) {
					long typicalOperationID = Convert.ToInt64( GetPropertyValue( "TypicalOperationID", 0L ) );
					if( typicalOperationID != 0 ) {
						m_TypicalOperation = RTypicalOperation.GetOperation( typicalOperationID );
					} else {
						m_TypicalOperation = RTypicalOperation.Empty;
					}
				}
				return m_TypicalOperation;
			}
			
			set {
				m_TypicalOperation = value;
				// Copies the operation's name only when the node is still unnamed and the
				// operation has a nonzero ID.
				if( String.IsNullOrEmpty( Name ) && (m_TypicalOperation != null) && (m_TypicalOperation.ID != 0) ) {
					Name = m_TypicalOperation.Name;
				}
				// Null is stored as 0M; the getter's Convert.ToInt64 reads that back as 0, which
				// selects RTypicalOperation.Empty.
				SetPropertyValue( "TypicalOperationID", (m_TypicalOperation == null) ? 0M : m_TypicalOperation.ID );
				NotifyPropertyChanged( () => TypicalOperation );
				// TypicalOperationIsPresent is derived from TypicalOperation, so bindings to it
				// are notified too.
				NotifyPropertyChanged( () => TypicalOperationIsPresent );
			}
		}

		public Int32 OperDateShift
		{
			get {
				return Convert.ToInt32( GetPropertyValue( "OperDateShift", 0 ) );
			}
			set {
				SetPropertyValue( "OperDateShift", value );
				NotifyPropertyChanged( () => OperDateShift );
				// OperDateShiftIsPresent is derived from this value, so it is notified as well.
				NotifyPropertyChanged( () => OperDateShiftIsPresent );
			}
		}

		public Boolean OperDateShiftIsPresent
		{
			get {
				return !(OperDateShift == 0);
			}
		}
		
		public Boolean WaitFinished
		{
			get {
				// Defaults to true when the property bag has no value.
				return Convert.ToBoolean( GetPropertyValue( "WaitFinished", true ) );
			}
			set {
				SetPropertyValue( "WaitFinished", value );
				NotifyPropertyChanged( () => WaitFinished );
			}
		}
		
		public Boolean TypicalOperationIsPresent
		{
			get {
				// Requires a positive ID, while GenerateTextTo only tests ID against 0.
				return (TypicalOperation != null) && (TypicalOperation.ID > 0);
			}
		}
		#endregion
		
		#region Internal methods
		
		internal override void GenerateTo( RTypicalOperation typicalOperation )
		{
			RTypicalPhaseInOperation phase = new RTypicalPhaseInOperation( typicalOperation, true );
			phase.New = true;
			phase.TypicalPhaseID = 145;
			phase.PhaseStartCondition = ConditionText;
			phase.DescriptionPhaseInOperation = String.Empty;
			if( !String.IsNullOrEmpty( Name ) ) {
				phase.DescriptionPhaseInOperation += "Узел: " + Name + ", ";
			}
			// Uses Convert.ToInt32 for the description, while the ТиповаяОперация parameter below
			// uses Convert.ToInt64.
			phase.DescriptionPhaseInOperation += "Запуск дочерней операции " + Convert.ToInt32( TypicalOperation.ID ).ToString();
			phase.IdInOperation = (typicalOperation.TypicalPhasesInOperation as RTypicalPhaseInOperationCollection).GetNextPhaseNumber();
			ITypicalPhase typicalPhase = phase.TypicalPhase;
			foreach( RTypicalPhaseParameterInOperation parameter in phase.ExecutionPhaseParameters ) {
				switch( parameter.Name ) {
					case "ТиповаяОперация":
						parameter.Expression = Convert.ToInt64( TypicalOperation.ID ).ToString();
						parameter.Language = LanguagesOfScript.None;
						break;
					case "ОжидатьЗавершения":
						// The flag becomes a literal: WaitFinished true gives "1", false gives
						// "0".
						parameter.Expression = WaitFinished ? "1" : "0";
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
						// Written as a signed integer literal, e.g. a shift of -1 becomes "-1".
						parameter.Expression = OperDateShift.ToString();
						parameter.Language = LanguagesOfScript.None;
						break;
				}
			}
			typicalOperation.TypicalPhasesInOperation.Add( phase );
		}
		
		internal override void GenerateTextTo( StringBuilder strBuilder )
		{
			base.GenerateTextTo( strBuilder );
			strBuilder.AppendLine( "  Запуск дочерней операции" );
			strBuilder.Append( "  Типовая операция: " );
			// Both a null operation and the Empty operation with ID 0 print the <Нет> placeholder.
			if( (TypicalOperation == null) || (TypicalOperation.ID == 0) ) {
				strBuilder.Append( "<Нет>" );
			} else {
				strBuilder.Append( TypicalOperation.ID.ToString() + ", " + TypicalOperation.Name );
			}
			strBuilder.AppendLine( String.Empty );
			strBuilder.AppendLine( "  Ожидать завершения: " + (WaitFinished ? "Да" : "Нет") );
			strBuilder.AppendLine( "  Установлено расписание: " + (SchedulerIsPresent ? "Да" : "Нет") );
		}
		
		internal override void Generate(IDiagramRelation inputRelation)
		{
			(inputRelation as RDiagramRelation).Processed = true;
			ActivityScope scope = inputRelation.Scope as ActivityScope;
			Conditions.Merge( inputRelation.Conditions as ConditionTrace );
			// Unlike RDecisionNode, this node needs no name; it checks the same scope rule as a
			// merge but allows at most one output.
			if( GetNonProcessedInputRelationsCount() == 0 ) {
				ActivityScope inputScope = InputRelations[0].Scope as ActivityScope;
				for( Int32 i = 1; i < InputRelations.Count; i++ ) {
					if( inputScope != InputRelations[i].Scope ) {
						throw new InvalidOperationException( String.Format( "Для узла типа 'Activity' все входящие ветки должны принадлежать одной области видимости" ) );
					}
				}
				if( OutputRelations.Count > 1 ) {
					throw new InvalidOperationException( String.Format( "Для узла типа 'Activity' количество выходных веток должно быть не больше одной" ) );
				}
				scope.PlainNodeList.Add( this );
				base.Generate( inputRelation );
			}
		}
		
		#endregion
		
		#region Private fields, properties and methods

		private ITypicalOperation m_TypicalOperation;
		#endregion
	}
}
