/*
 * Base for diagram nodes that execute one phase, carrying a condition trace while the diagram is
 * turned into phase start conditions. Generate walks forward from a node, hands its scope and
 * condition trace to every outgoing relation, and recurses into each target node. Reset clears
 * that per-pass state. ConditionText renders the collected conditions as a PL/SQL-prefixed string,
 * adding a schedule check when the node has schedules.
 */
using System;
using System.Text;
using QUARATOR.ViewModel.Diagram;
using QUARATOR.Core;
using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager.TypicalActivity
{
    /// <summary>
    /// Выполнение одной фазы операции
    /// </summary>
    public abstract class RActivityDiagramNode : RDiagramNode
    {
        private ConditionTrace m_Conditions;

        internal ConditionTrace Conditions
        {
            get
            {
                // Created on first access and dropped by Reset, so each pass starts with an empty
                // trace.
                if (m_Conditions == null)
                {
                    m_Conditions = new ConditionTrace();
                }
                return m_Conditions;
            }
        }

        public string ConditionText
        {
            get
            {
                var retval = Conditions.ConditionText;
                if (SchedulerIsPresent)
                {
                    if (retval.Length > 0)
                    {
                        retval += " and ";
                    }
                    // Example: trace text X with ID 15 and type ID 7 gives "X and
                    // OBJECT_SCHEDULE.IsValidTimeForSchedule(15,7,...)", followed by the schedule
                    // type and SS.m_dtODDT arguments.
                    retval += "OBJECT_SCHEDULE.IsValidTimeForSchedule"+
                        "(" + Convert.ToInt64(ID) + "," + Convert.ToInt64(TypeID) + "," +
                        "OBJECT_SCHEDULE.GetScheduleTypeId('SCHEDULE_REGLAMENT'), SS.m_dtODDT)";
                }
                // The prefix is added only to non-empty text, so a node with no conditions and no
                // schedule yields an empty string.
                if (retval.Length > 0)
                {
                    retval = "PLSQL:" + retval;
                }
                return retval;
            }
        }

        internal virtual void Reset()
        {
            foreach (IDiagramRelation relation in OutputRelations)
            {
                // Every outgoing relation must be an RDiagramRelation, or the cast throws.
                RDiagramRelation outputRelation = (RDiagramRelation)relation;
                outputRelation.Scope = null;
                outputRelation.Processed = false;
                outputRelation.Conditions = null;
            }

            m_Conditions = null;
        }

        /// <summary>
        /// Вычисление наиболее близкой области для вершины
        /// </summary>
        /// <returns>Область, выявленная для данной вершины</returns>
        internal ActivityScope GetNearestScope()
        {
            return ActivityScope.GetNearestActivityScope(InputRelations);
        }

        /// <summary>
        /// Количество необработанных связей, входящих в данную вершину
        /// </summary>
        /// <returns>Количество</returns>
        internal int GetNonProcessedInputRelationsCount()
        {
            // Example: three incoming relations with one marked processed give 2.
            int relationCount = 0;
            foreach (IDiagramRelation relation in InputRelations)
            {
                RDiagramRelation outputRelation = (RDiagramRelation)relation;
                if (!outputRelation.Processed)
                {
                    relationCount++;
                }
            }
            return relationCount;
        }

        /// <summary>
        /// Формация элемента выполнения диаграммы (фазы операции) в классе типовой операции (для устанаовки условий входа в фазу)
        /// </summary>
        /// <param name="typicalOperation">Типовая операция</param>
        internal virtual void GenerateTo(RTypicalOperation typicalOperation)
        {
        }

        /// <summary>
        /// Формирует текстовое описание вершины с целью вывода информации при превышении размера стека
        /// </summary>
        /// <param name="strBuilder">Строка с описанием вершины</param>
        internal virtual void GenerateTextTo(StringBuilder strBuilder)
        {
            // Produces one line holding the indented type name, then the node name, or <NoName>
            // when the name is empty.
            strBuilder.Append("  " + GetType().ToString());
            strBuilder.Append(", Имя узла: ");
            if (string.IsNullOrEmpty(Name))
            {
                strBuilder.Append("<NoName>");
            }
            else
            {
                strBuilder.Append(Name);
            }

            strBuilder.AppendLine(string.Empty);
        }

        internal virtual void Generate(IDiagramRelation inputRelation)
        {
            // Optimized once before the loop, and the same trace object is handed to every
            // outgoing relation.
            Conditions.Optimize();
            foreach (IDiagramRelation relation in OutputRelations)
            {
                relation.Scope = inputRelation.Scope;
                relation.Conditions = Conditions;
                // Targets must be activity nodes, and the recursion goes as deep as the longest
                // outgoing path.
                RActivityDiagramNode outputNode = relation.Sink as RActivityDiagramNode;
                outputNode.Generate(relation);
            }
        }
    }
}
