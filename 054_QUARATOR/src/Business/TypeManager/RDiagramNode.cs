/*
 * Represents a node of an operation's phase diagram as one stored row. VirtLoad fills the node
 * from a data record's columns. The node's position and size live in the inherited settings
 * dictionary and travel in the P06INFO column as the serialized NodeData string. VirtSave sends
 * the same fields to an insert or update service, and VirtDelete sends the ID to a delete service.
 * Property getters call CheckLoad before returning a value. The node also keeps its incoming and
 * outgoing relation lists and offers a command that starts the schedule-setting operation for this
 * node.
 */
using System;
using System.Collections.Generic;
using System.Data;
using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager.Service;
using QUARATOR.ViewModel.Diagram;
using QUARATOR.Core;
using System.ComponentModel;
using System.Linq.Expressions;

namespace QUARATOR.Business.TypeManager
{
    /// <summary>
    /// Вершина диаграммы, описывающей фазы операции
    /// </summary>
    [RSavedClassProperty("P06DESC", "Name")]
    [RSavedProcedure("DUMMY")]
    public abstract class RDiagramNode : RDiagramItem, IDiagramNode
    {
        #region Fields

        /// <summary>
        /// Built once, on the first read of SetScheduleCommand.
        /// </summary>
        private RDelegateCommand m_SetScheduleCommand;
        private List<IDiagramRelation> m_InputRelations;
        private List<IDiagramRelation> m_OutputRelations;
        private int m_ApplicationNodeID;
        private int m_Flags;
        private NodeRole m_Role;
        private int m_ShedulersCount;
        /// <summary>
        /// Cached result of the lookup by system name done in ScheduleOperation.
        /// </summary>
        private ITypicalOperation m_SetScheduleOperation;

        #endregion

        #region Properties

        public double Left
        {
            get
            {
                CheckLoad();
                return Convert.ToDouble(GetPropertyValue("Left", 0));
            }
            set
            {
                // Stores the double in the settings and clears the cached NodeData string, so the
                // next save serializes the new value.
                SetPropertyValue("Left", value);
                NotifyPropertyChanged(() => Left);
            }
        }

        public double Top
        {
            get
            {
                CheckLoad();
                // Same storage, default and rounding rules as Left, and likewise for Width and
                // Height.
                return Convert.ToDouble(GetPropertyValue("Top", 0));
            }
            set
            {
                SetPropertyValue("Top", value);
                NotifyPropertyChanged(() => Top);
            }
        }

        public double Width
        {
            get
            {
                CheckLoad();
                return Convert.ToDouble(GetPropertyValue("Width", 0));
            }
            set
            {
                SetPropertyValue("Width", value);
                NotifyPropertyChanged(() => Width);
            }
        }

        public double Height
        {
            get
            {
                CheckLoad();
                return Convert.ToDouble(GetPropertyValue("Height", 0));
            }
            set
            {
                SetPropertyValue("Height", value);
                NotifyPropertyChanged(() => Height);
            }
        }

        /// <summary>
        /// Серилизованные данные вершины
        /// </summary>
        [RSavedProperty("P06INFO")]
        private string NodeData
        {
            get
            {
                CheckLoad();
                // Rebuilt from the settings whenever they changed since the last load or read, so
                // VirtSave writes the current geometry.
                return GetSerializedPropertyValues();
            }
            set
            {
                // Replaces every setting with those parsed from the string.
                SetSerializedPropertyValues(value);
                NotifyPropertyChanged(() => NodeData);
            }
        }

        /// <summary>
        /// Идентификатор вершины в диаграмме
        /// </summary>
        [RSavedProperty("P06NODE")]
        public int ApplicationNodeID
        {
            get
            {
                CheckLoad();
                return m_ApplicationNodeID;
            }
            protected set
            {
                m_ApplicationNodeID = value;
                NotifyPropertyChanged(() => ApplicationNodeID);
            }
        }

        /// <summary>
        /// Флаги вершины диаграммы
        /// </summary>
        [RSavedProperty("P06FLAG")]
        protected int Flags
        {
            get
            {
                CheckLoad();
                return m_Flags;
            }
            set
            {
                m_Flags = value;
                NotifyPropertyChanged(() => Flags);
            }
        }

        /// <summary>
        /// Количество расписаний, привязанных к данной вершине
        /// </summary>
        [RSavedProperty("SHEDULERSCOUNT")]
        public int ShedulersCount
        {
            get
            {
                CheckLoad();
                return m_ShedulersCount;
            }
            protected set
            {
                m_ShedulersCount = value;
                NotifyPropertyChanged(() => ShedulersCount);
            }
        }

        /// <summary>
        /// Есть ли расписание, привязанное к данной вершине
        /// </summary>
        public bool SchedulerIsPresent
        {
            // Reads through ShedulersCount, so it triggers CheckLoad too; any non-zero count, not
            // only a positive one, counts as present.
            get { return ShedulersCount != 0; }
        }

        /// <summary>
        /// Роль вершины в графе
        /// </summary>
        [RSavedProperty("P06ROLE")]
        public NodeRole Role
        {
            get
            {
                CheckLoad();
                return m_Role;
            }
            protected set
            {
                m_Role = value;
                NotifyPropertyChanged(() => Role);
            }
        }

        /// <summary>
        /// Команда выбора нового расписания
        /// </summary>
        private bool CanExecuteScheduleCommand(object param)
        {
            // Only a saved node qualifies, and only when the schedule operation grants the right;
            // reading ScheduleOperation here also performs its lookup on first use.
            return (!New) && (ScheduleOperation.HasRight);
        }

        private void ExecuteScheduleCommand(object param)
        {
            // Checked again because Execute may be called without a prior CanExecute query.
            if (CanExecuteScheduleCommand(param))
            {
                var operationEngineHelper = REnvironment.Current.OperationEngineHelper;

                // The operation receives this node's ID and type ID as the named parameters
                // ObjectId and ObjectType.
                var objectIdParam = new RNamedNullableValue("ObjectId", new NumberWrapper(ID));
                var objectTypeParam = new RNamedNullableValue("ObjectType", new NumberWrapper(TypeID));

                var scheduleParameterList = new RNamedNullableValueList();

                scheduleParameterList.Add(objectIdParam);
                scheduleParameterList.Add(objectTypeParam);
                
                // The node's ViewModel is passed along with the operation's ID and the two
                // parameters.
                operationEngineHelper.StartServiceBankOperation(ViewModel, ScheduleOperation.ID, scheduleParameterList);
            }
        }

        private ITypicalOperation ScheduleOperation
        {
            get
            {
                // A non-null result is looked up only once per node; a null result is looked up
                // again on the next read.
                if (m_SetScheduleOperation == null)
                {
                    m_SetScheduleOperation = RTypicalOperation
                        .GetOperation(TypicalOperationSystemName.SetScheduleOnDiagNode);
                }
                return m_SetScheduleOperation;
            }
        }

        public RDelegateCommand SetScheduleCommand
        {
            get
            {
                if (m_SetScheduleCommand == null)
                {
                    // Both delegates point at this node, so the command's enabled state follows
                    // New and the operation's right.
                    m_SetScheduleCommand = new RDelegateCommand(ExecuteScheduleCommand, CanExecuteScheduleCommand);
                    m_SetScheduleCommand.Text = "Настроить расписание";
                }
                return m_SetScheduleCommand;
            }
        }

        /// <summary>
        /// Вершины, ведущие к данной вершине
        /// </summary>
        public List<IDiagramNode> InputNodes
        {
            get
            {
                // A new list is built on every read, so changing it does not alter the relations,
                // and a source linked by two relations appears twice.
                List<IDiagramNode> retval = new List<IDiagramNode>();
                foreach (IDiagramRelation relation in InputRelations)
                {
                    retval.Add(relation.Source);
                }
                return retval;
            }
        }

        /// <summary>
        /// Вершины, ведущие от данной вершины
        /// </summary>
        public List<IDiagramNode> OutputNodes
        {
            get
            {
                // Same as InputNodes, using each outgoing relation's Sink.
                List<IDiagramNode> retval = new List<IDiagramNode>();
                foreach (IDiagramRelation relation in OutputRelations)
                {
                    retval.Add(relation.Sink);
                }
                return retval;
            }
        }

        /// <summary>
        /// Связи, ведущие к данной вершине
        /// </summary>
        public List<IDiagramRelation> InputRelations
        {
            get
            {
                // Created on first read and returned by reference, so callers add and remove
                // relations directly in this list.
                if (m_InputRelations == null)
                {
                    m_InputRelations = new List<IDiagramRelation>();
                }
                return m_InputRelations;
            }
        }

        /// <summary>
        /// Связи, ведущие от данной вершины
        /// </summary>
        public List<IDiagramRelation> OutputRelations
        {
            get
            {
                if (m_OutputRelations == null)
                {
                    m_OutputRelations = new List<IDiagramRelation>();
                }
                return m_OutputRelations;
            }
        }

        string IDiagramItem.Name
        {
            get { return base.Name; }
        }

        #endregion

        #region Methods

        protected override void Initialize()
        {
            base.Initialize();
            // Every node gets the diagram-node standard type after the base setup.
            SetTypeID(QUARATOR.Core.RObjectStandardTypes.TOPIC_TYPCL_OP_DIAG);
        }

        protected override void VirtLoad(System.Data.IDataRecord reader)
        {
            // Values go through the property setters, so each raises a change notification during
            // the load.
            SetID(Convert.ToDecimal(reader["P06OBID"]));
            Name = Convert.ToString(reader["P06DESC"]);
            Flags = Convert.ToInt32(reader["P06FLAG"]);
            ApplicationNodeID = Convert.ToInt32(reader["P06NODE"]);
            OwnedObjectID = Convert.ToDecimal(reader["P06MBID"]);
            OwnedObjectTypeID = Convert.ToInt64(reader["P06MBST"]);
            Role = (NodeRole)Convert.ToInt32(reader["P06ROLE"]);
            ShedulersCount = Convert.ToInt32(reader["SHEDULERSCOUNT"]);

            object value = reader["P06INFO"];
            // A database null becomes an empty string, which clears the settings so the geometry
            // reads as 0.
            SetSerializedPropertyValues(value == DBNull.Value ? string.Empty : Convert.ToString(value));
            SavedPropColl.SetDinProp(this);
        }

        protected override void VirtDelete(IRSaveProvider provider)
        {
            // Deletion needs only the node's ID.
            var service = new RDiagramNodeDeleteService()
            {
                NodeID = ID
            };
            service.Execute(provider);
        }

        protected override void VirtSave(IRSaveProvider provider)
        {
            RDiagramNodeInsertService service = null;

            // Nothing is sent when the node is neither new nor changed.
            if (New || Changed)
            {
                if (New)
                {
                    service = new RDiagramNodeInsertService();
                }
                else
                {
                    // The update service can be assigned to the insert-service variable, so both
                    // share the parameter set filled below.
                    service = new RDiagramNodeUpdateService();
                }

                service.NodeID = ID;
                service.Flags = Flags;
                service.Description = Name;
                service.OrdinalNumber = ApplicationNodeID;
                // Reading NodeData serializes the current settings, with fractional geometry
                // rounded to whole numbers.
                service.NodeData = NodeData;
                service.OwnerID = OwnedObjectID;
                service.OwnerTypeID = OwnedObjectTypeID;
                service.Role = (int)Role;
                service.Execute(provider);

                if (New)
                {
                    // After an insert, the node takes back the ID and ordinal number the service
                    // holds after Execute, replacing the values it was sent.
                    ID = service.NodeID;
                    ApplicationNodeID = service.OrdinalNumber;
                }
            }
        }

        #endregion
    }
}
