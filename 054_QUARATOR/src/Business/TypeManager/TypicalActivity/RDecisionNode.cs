/*
 * Models a decision node. While the diagram is walked, it splits the incoming condition trace into
 * a TRUE branch and a FALSE branch. At generation time it emits one phase that stores the
 * evaluated expression as a named operation parameter. Generate runs once per incoming relation,
 * but does the real work only on the last one, then recurses into each sink. GenerateTo turns the
 * boolean result into 1 or 0 for C# and JavaScript, and passes other languages through unchanged.
 */
using System;
using System.Text;
using System.Linq.Expressions;
using QUARATOR.Core;
using QUARATOR.ViewModel.Diagram;

namespace QUARATOR.Business.TypeManager.TypicalActivity
{
	public class RDecisionNode : RActivityDiagramNode
	{
		internal static Int32 AutoNameIndex { get; set; }
		
		public RDecisionNode()
		{
			Role = NodeRole.Decision;
		}

		/// <summary>
		/// Stored in the node's property bag under "Expression"; reads as an empty string when
		/// nothing is stored.
		/// </summary>
		public String Expression
		{
			get {
				return Convert.ToString( GetPropertyValue( "Expression", String.Empty ) );
			}
			set {
				SetPropertyValue( "Expression", value );
				NotifyPropertyChanged( () => Expression );
			}
		}

		/// <summary>
		/// Parses the stored value's text as a LanguagesOfScript name, defaulting to CSharp. It
		/// returns the matching presenter from RTypicalPhase.LanguagesOfScripts, or null when no
		/// presenter has that key.
		/// </summary>
		public LanguagesOfScriptPresenter ExpressionLanguage
		{
			get {
				LanguagesOfScriptPresenter result = null;
				Object item = GetPropertyValue( "ExpressionLanguage", LanguagesOfScript.CSharp );
				LanguagesOfScript key = (LanguagesOfScript)System.Enum.Parse( typeof( LanguagesOfScript ), item.ToString() );
				foreach( LanguagesOfScriptPresenter presenter in RTypicalPhase.LanguagesOfScripts ) {
					if( presenter.Key == key ) {
						result = presenter;
						break;
					}
				}
				return result;
			}
			set {
				// Only the Key is stored, which is what the getter parses back; value must not be
				// null because its Key is read.
				SetPropertyValue( "ExpressionLanguage", value.Key );
				NotifyPropertyChanged( () => ExpressionLanguage );
			}
		}
		
		/// <summary>
		/// The phase number comes from GetNextPhaseNumber before the phase is added to the
		/// collection, so the new phase takes the next free number.
		/// </summary>
		internal override void GenerateTo( RTypicalOperation typicalOperation )
		{
			RTypicalPhaseInOperation phase = new RTypicalPhaseInOperation( typicalOperation, true );
			phase.New = true;
			phase.TypicalPhaseID = 303;
			phase.PhaseStartCondition = ConditionText;
			phase.DescriptionPhaseInOperation = String.Empty;
			if( !String.IsNullOrEmpty( Name ) ) {
				phase.DescriptionPhaseInOperation += "Узел: " + Name + ", ";
			}
			phase.DescriptionPhaseInOperation += "Установка результата вычисления выражения: " + Expression;
			phase.IdInOperation = (typicalOperation.TypicalPhasesInOperation as RTypicalPhaseInOperationCollection).GetNextPhaseNumber();
			foreach( RTypicalPhaseParameterInOperation parameter in phase.ExecutionPhaseParameters ) {
				switch( parameter.Name ) {
					case "НазваниеПараметра":
						// Wraps the node name in quotes so it becomes a string literal, e.g. name
						// D1 gives "D1".
						parameter.Expression = "\"" + Name + "\"";
						parameter.Language = LanguagesOfScript.None;
						break;
					case "ЗначениеПараметра":
						// Example: Expression x > 5 becomes SERV.Bool2Number(x > 5) in C#, or (x >
						// 5) ? 1 : 0 in JavaScript. Any other language keeps x > 5 with its own
						// key.
						switch( ExpressionLanguage.Key ) {
							case LanguagesOfScript.CSharp:
								parameter.Expression = "SERV.Bool2Number(" + Expression + ")";
								parameter.Language = LanguagesOfScript.CSharp;
								break;
							case LanguagesOfScript.JavaScript:
								parameter.Expression = "(" + Expression + ") ? 1 : 0";
								parameter.Language = LanguagesOfScript.JavaScript;
								break;
							default:
								parameter.Expression = Expression;
								parameter.Language = ExpressionLanguage.Key;
								break;
						}
						break;
				}
			}
			typicalOperation.TypicalPhasesInOperation.Add( phase );
		}
		
		internal override void GenerateTextTo( StringBuilder strBuilder )
		{
			base.GenerateTextTo( strBuilder );
			strBuilder.AppendLine( "  Установка параметра банковской операции" );
			strBuilder.AppendLine( "     Имя параметра: " + Name );
			strBuilder.AppendLine( "     Выражение: " + Expression );
			strBuilder.AppendLine( "     Язык выражения: " + ExpressionLanguage.Key.ToString() );
		}
		
		internal override void Generate(IDiagramRelation inputRelation)
		{
			// The name is required up front because GenerateTo uses it as the parameter name.
			if( String.IsNullOrEmpty( Name ) ) {
				throw new InvalidOperationException( String.Format( "Для узла типа 'Decision' должно быть задано уникальное имя" ) );
			}
			(inputRelation as RDiagramRelation).Processed = true;
			ActivityScope scope = inputRelation.Scope as ActivityScope;
			// Each input's trace is merged on arrival, so by the last call Conditions holds the
			// traces of every incoming branch.
			Conditions.Merge( inputRelation.Conditions as ConditionTrace );
			// Validation and branching run only after every input relation is processed. The scope
			// variable comes from the current relation, which the check below forces to equal all
			// others.
			if( GetNonProcessedInputRelationsCount() == 0 ) {
				ActivityScope inputScope = InputRelations[0].Scope as ActivityScope;
				for( Int32 i = 1; i < InputRelations.Count; i++ ) {
					if( inputScope != InputRelations[i].Scope ) {
						throw new InvalidOperationException( String.Format( "Для узла типа 'Decision' все входящие ветки должны принадлежать одной области видимости" ) );
					}
				}
				if( OutputRelations.Count > 2 ) {
					throw new InvalidOperationException( String.Format( "Для узла типа 'Decision' количество выходных веток должно быть не больше двух" ) );
				}
				scope.PlainNodeList.Add( this );
				ConditionItem trueCondition = null;
				ConditionItem falseCondition = null;
				// The merged trace is optimized once, before its chains are copied into both
				// branches.
				Conditions.Optimize();
				foreach( IDiagramRelation ri in OutputRelations ) {
					ConditionItem newCondition = new ConditionItem();
					newCondition.DecisionNode = this;
					// Labels are compared upper-cased, so yes, Yes and YES all match. A second
					// TRUE or second FALSE label throws, and any other label throws. With at most
					// two outputs, this leaves one TRUE and one FALSE, or a single branch.
					String name = ri.Name.ToUpper();
					switch( name ) {
						case "ДА":
						case "YES":
						case "Y":
						case "TRUE":
							if( trueCondition != null ) {
								throw new InvalidOperationException( "Не может быть более одного перехода для ветки TRUE" );
							}
							newCondition.IfTrue = true;
							trueCondition = newCondition;
							break;
						case "НЕТ":
						case "NO":
						case "N":
						case "ИНАЧЕ":
						case "ELSE":
						case "FALSE":
							if( falseCondition != null ) {
								throw new InvalidOperationException( "Не может быть более одного перехода для ветки FALSE" );
							}
							newCondition.IfTrue = false;
							falseCondition = newCondition;
							break;
						default:
							throw new InvalidOperationException( "Неправильное название метки для исходящей связи в условии" );
					}
					ConditionTrace ct = new ConditionTrace();
					// Example: an incoming trace with chains A and B gives the TRUE branch A+T and
					// B+T, and the FALSE branch A+F and B+F. With no incoming chains, each branch
					// gets one chain holding just this decision.
					if( Conditions.TraceList.Count > 0 ) {
						foreach( ConditionChain ci in Conditions.TraceList ) {
							ConditionChain newChain = new ConditionChain( ci );
							newChain.Add( newCondition );
							ct.Add( newChain );
						}
					} else {
						ConditionChain newChain = new ConditionChain();
						newChain.Add( newCondition );
						ct.Add( newChain );
					}
					ri.Scope = scope;
					ri.Conditions = ct;
					RActivityDiagramNode node = ri.Sink as RActivityDiagramNode;
					// The walk continues depth-first into the sink before the next output relation
					// is handled.
					node.Generate( ri );
				}
			}
		}
	}
}
