/*
 * Event for operation documents that carries a Stopped flag.
 */
namespace QUARATOR.Core.OperationEngine {
    using QUARATOR.Core.Event;

    public interface IOperationDocumentEvent : IEvent{
        bool Stopped { get;}
    }
}
