/*
 * Models a graph diagram. A diagram holds an observable list of items and read-only lists of nodes
 * and relations. Nodes and relations are both items, so they share New and Deleted flags, the
 * owning business object, a name and an optional view model. A relation joins a Source node to a
 * Sink node through named connectors. A node has a position, a size and a role, and it lists its
 * incoming and outgoing relations and the nodes at their other ends.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace QUARATOR.ViewModel.Diagram
{
    public interface IDiagram
    {
        /// <summary>
        /// Nodes and Relations are ReadOnlyCollection, so callers cannot add or remove through
        /// them.
        /// </summary>
        ObservableCollection<IDiagramItem> Items { get; }
        ReadOnlyCollection<IDiagramNode> Nodes { get; }
        ReadOnlyCollection<IDiagramRelation> Relations { get; }
    }

    public interface IDiagramItem : System.ComponentModel.INotifyPropertyChanged
    {
        bool New { set; get; }
        bool Deleted { set; get; }
        QUARATOR.Business.Core.IObject Diagram { set; get; }
        string Name { get; }

        ViewModel.Core.IViewModel ViewModel { set; get; }
    }

    public interface IDiagramNode : IDiagramItem
    {
        double Left { get; set; }
        double Top { get; set; }
        double Width { get; set; }
        double Height { get; set; }
        int ApplicationNodeID { get; }
        QUARATOR.ViewModel.Diagram.NodeRole Role { get; }

        List<IDiagramRelation> InputRelations { get; }
        List<IDiagramRelation> OutputRelations { get; }
        List<IDiagramNode> InputNodes { get; }
        List<IDiagramNode> OutputNodes { get; }
    }

    public interface IDiagramRelation : IDiagramItem
    {
        IDiagramNode Source { set; get; }
        IDiagramNode Sink { set; get; }
        string SourceConnectorName { get; set; }
        string SinkConnectorName { get; set; }
        object Scope { get; set; }
        object Conditions { get; set; }
    }

    /// <summary>
    /// Roles without an explicit value are numbered from 0 in order, so None is 0 and Task is 10.
    /// </summary>
    public enum NodeRole
    {
        None,
        Entry,
        Activity,
        Decision,
        ForkOrJoin,
        Exit,
        Merge,
        Group,
        Object,
        // Nodes of a reglament diagram; no database id is given for them in the code
        Schedule,
        Task,
        // Other names of the same roles
        Start = Entry,
        START = Entry,
        End = Exit,
        ForkJoin = ForkOrJoin,
        GROUP = Group,
        OBJECT = Object,
    }
}
