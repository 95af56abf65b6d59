/*
 * Keeps a saved, directed link between two diagram nodes consistent in memory and in storage.
 * Assigning Source or Sink moves the relation between the nodes' OutputRelations and
 * InputRelations lists. It also copies each node's ApplicationNodeID into a saved ID field and
 * subscribes to the node's change events so that ID stays current. Loading from a data record
 * fills only those IDs, the name, flags, owner and the serialized property string. Saving sends
 * the same values through the insert or update relation service, and deletion goes through the
 * delete service. Marking the relation deleted detaches it from both nodes first.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.ViewModel.Diagram;
using QUARATOR.Business.TypeManager.Service;
using System.ComponentModel;
using System.Data;
using System.Xml.Serialization;
using System.Dynamic;

namespace QUARATOR.Business.TypeManager
{
    [RSavedClassProperty("P05DESC", "Name")]
    [RSavedProcedure("DUMMY")]
    public abstract class RDiagramRelation : RDiagramItem, IDiagramRelation 
    {
        private int m_Flags;
        /// <summary>
        /// Saved end IDs, stored as P05STND and P05FNND; they mirror ApplicationNodeID of the
        /// attached nodes, or 0 when an end is empty.
        /// </summary>
        private int m_SourceApplicationID;
        private int m_SinkApplicationID;
        /// <summary>
        /// Node references at each end; VirtLoad fills only the ID fields above, so these stay null
        /// until assigned through Source and Sink.
        /// </summary>
        private IDiagramNode m_Source;
        private IDiagramNode m_Sink;
        private object m_Scope;

        public IDiagramNode Source
        {
            get
            {
                CheckLoad();

                return m_Source;
            }

            set
            {
                // Detach from the previous node first so it no longer lists this relation and no
                // longer raises Source_PropertyChanged for it; the cast throws
                // InvalidCastException for any IDiagramNode that is not an RDiagramNode.
                if (m_Source != null)
                {
                    ((RDiagramNode)m_Source).OutputRelations.Remove(this);
                    ((INotifyPropertyChanged)m_Source).PropertyChanged -= new PropertyChangedEventHandler(Source_PropertyChanged);
                }

                m_Source = value;

                if (m_Source != null)
                {
                    ((RDiagramNode)m_Source).OutputRelations.Add(this);
                    // Copying the ID here puts it in the saved field at once, even if the node
                    // never raises PropertyChanged afterwards.
                    SourceApplicationNodeID = m_Source.ApplicationNodeID;
                    ((INotifyPropertyChanged)m_Source).PropertyChanged += new PropertyChangedEventHandler(Source_PropertyChanged);
                }
                else
                {
                    // Clearing the end also zeroes its saved ID, so a relation saved with no
                    // source stores 0.
                    SourceApplicationNodeID = 0;
                }

                NotifyPropertyChanged(() => Source);
            }
        }

        public IDiagramNode Sink
        {
            get
            {
                CheckLoad();

                return m_Sink;
            }

            set
            {
                // Same steps as the Source setter, using the node's InputRelations list and
                // Sink_PropertyChanged.
                if (m_Sink != null)
                {
                    ((RDiagramNode)m_Sink).InputRelations.Remove(this);
                    ((INotifyPropertyChanged)m_Sink).PropertyChanged -= new PropertyChangedEventHandler(Sink_PropertyChanged);
                }

                m_Sink = value;

                if (m_Sink != null)
                {
                    ((RDiagramNode)m_Sink).InputRelations.Add(this);
                    SinkApplicationNodeID = m_Sink.ApplicationNodeID;
                    ((INotifyPropertyChanged)m_Sink).PropertyChanged += new PropertyChangedEventHandler(Sink_PropertyChanged);
                }
                else
                {
                    SinkApplicationNodeID = 0;
                }

                NotifyPropertyChanged(() => Sink);
            }
        }

        public string SourceConnectorName
        {
            get
            {
                // Kept in the item's generic property store rather than a field; an unset name
                // reads back as an empty string.
                return Convert.ToString(this.GetPropertyValue("SourceConnectorName", string.Empty));
            }

            set
            {
                this.SetPropertyValue("SourceConnectorName", value);

                NotifyPropertyChanged(() => SourceConnectorName);
            }
        }

        public string SinkConnectorName
        {
            get
            {
                return Convert.ToString(this.GetPropertyValue("SinkConnectorName", string.Empty));
            }

            set
            {
                this.SetPropertyValue("SinkConnectorName", value);

                NotifyPropertyChanged(() => SinkConnectorName);
            }
        }

        public object Scope
        {
            get
            {
                return m_Scope;
            }

            set
            {
                // A scope can be assigned only while none is set: replacing a non-null scope with
                // another non-null value throws InvalidOperationException, while assigning null
                // always succeeds, so changing scope takes a null assignment first.
                if (Scope != null && value != null)
                {
                    throw new InvalidOperationException("Зацикливание");
                }

                m_Scope = value;
            }
        }

        public object Conditions { get; set; }

        protected override void OnDeletedChanged()
        {
            // Setting Sink and Source to null removes the relation from both nodes' lists,
            // unsubscribes its handlers and zeroes both saved IDs before the base class reacts to
            // the deletion.
            if (Deleted == true)
            {
                Sink = null;
                Source = null;
            }

            base.OnDeletedChanged();
        }


        /// <summary>
        /// Kept in memory only; it is not a saved property and raises no notification.
        /// </summary>
        internal bool Processed
        {
            get;
            set;
        }


        private void Source_PropertyChanged(
            object sender,
            System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Any property change on the source, not only ApplicationNodeID, re-reads the node's
            // ID into the saved field.
            SourceApplicationNodeID = m_Source.ApplicationNodeID;
        }


        private void Sink_PropertyChanged(
            object sender,
            System.ComponentModel.PropertyChangedEventArgs e)
        {
            SinkApplicationNodeID = m_Sink.ApplicationNodeID;
        }

        #region Методы доступа к свойствам

        /// <summary>
        /// Private setter: the ID changes only through Source, the source node's change event or
        /// VirtLoad.
        /// </summary>
        [RSavedProperty("P05STND")]
        internal int SourceApplicationNodeID
        {
            get
            {
                CheckLoad();

                return m_SourceApplicationID;
            }

            private set
            {
                m_SourceApplicationID = value;

                NotifyPropertyChanged(() => SourceApplicationNodeID);
            }
        }


        [RSavedProperty("P05FNND")]
        internal int SinkApplicationNodeID
        {
            get
            {
                CheckLoad();

                return m_SinkApplicationID;
            }

            private set
            {
                m_SinkApplicationID = value;

                NotifyPropertyChanged(() => SinkApplicationNodeID);
            }
        }


        [RSavedProperty("P05FLAG")]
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
        /// Сериализованные данные типового узла
        /// </summary>
        [RSavedProperty("P05INFO")]
        private string NodeData
        {
            get
            {
                CheckLoad();

                // Built from the item's current property values on every read, so VirtSave sends
                // the latest values.
                return GetSerializedPropertyValues();
            }
            set
            {
                SetSerializedPropertyValues(value);

                NotifyPropertyChanged(() => NodeData);
            }
        }

        #endregion

        #region Загрузка и сохранение

        protected override void VirtLoad(IDataRecord reader)
        {
            // Columns are read by name; Convert throws if P05FLAG, P05STND, P05FNND, P05MBID or
            // P05MBST is DBNull, while P05INFO alone maps DBNull to an empty string.
            SetID(Convert.ToDecimal(reader["P05OBID"]));
            Name = Convert.ToString(reader["P05DESC"]);
            Flags = Convert.ToInt32(reader["P05FLAG"]);
            SourceApplicationNodeID = Convert.ToInt32(reader["P05STND"]);
            SinkApplicationNodeID = Convert.ToInt32(reader["P05FNND"]);
            OwnedObjectID = Convert.ToDecimal(reader["P05MBID"]);
            OwnedObjectTypeID = Convert.ToInt64(reader["P05MBST"]);
            object oNodeData = reader["P05INFO"];
            SetSerializedPropertyValues(
                oNodeData == DBNull.Value ? string.Empty : Convert.ToString(oNodeData));
            SavedPropColl.SetDinProp(this);
        }

        protected override void VirtDelete(IRSaveProvider provider)
        {
            RDiagramRelationDeleteService service = new RDiagramRelationDeleteService();
            // The service's NodeID parameter carries this relation's own ID.
            service.NodeID = ID;
            service.Execute(provider);
        }


        protected override void VirtSave(IRSaveProvider provider)
        {
            RDiagramRelationInsertService service = null;

            // Existing relations with no changes are skipped and no service call runs.
            if (New == true || Changed == true)
            {
                if (New == true)
                {
                    service = new RDiagramRelationInsertService();
                }
                else
                {
                    // The update service derives from the insert service, so both take the
                    // parameter assignments below and differ only in the procedure they call.
                    service = new RDiagramRelationUpdateService();
                }

                service.NodeID = ID;
                service.Flags = Flags;
                service.Description = Name;
                service.SourceNode = SourceApplicationNodeID;
                service.SinkNode = SinkApplicationNodeID;
                service.NodeData = NodeData;
                service.OwnerID = OwnedObjectID;
                service.OwnerTypeID = OwnedObjectTypeID;

                service.Execute(provider);

                if (New == true)
                {
                    // NodeID is an input-output parameter, so after an insert it holds the ID
                    // returned by the procedure, which becomes this relation's ID.
                    ID = service.NodeID;
                }
            }
        }

        #endregion
        #region Члены IDiagramRelation

        /// <summary>
        /// Explicit interface member exposing the inherited Name read-only through IDiagramItem.
        /// </summary>
        string IDiagramItem.Name
        {
            get { return Name; }
        }

        #endregion
    }
}
