using System;

namespace QUARATOR.Core.Event
{
    /// <summary>
    /// Represents end-point of events subscribe and propagation.
    /// </summary>
    public interface IEventManager
    {
        /// <summary>
        /// Occurs when some event is raised.
        /// </summary>
        event OnEventHandler OnEvent;

        /// <summary>
        /// Occurs when event is raised which interesting for operation controller.
        /// </summary>
        event OnEventHandler OnOperationEvent;
        /// <summary>
        /// Metadata change events, one set each for classes, attributes, methods, states,
        /// transitions, validation rules and audit rules. Each set has added, deleted and modified
        /// events, all of type OnEventHandler.
        /// </summary>
        event OnEventHandler OnClassAdded;
        event OnEventHandler OnClassDeleted;
        event OnEventHandler OnClassModified;
        event OnEventHandler OnAttributeAdded;
        event OnEventHandler OnAttributeDeleted;
        event OnEventHandler OnAttributeModified;
        event OnEventHandler OnMethodAdded;
        event OnEventHandler OnMethodDeleted;
        event OnEventHandler OnMethodModified;
        event OnEventHandler OnStateAdded;
        event OnEventHandler OnStateDeleted;
        event OnEventHandler OnStateModified;
        event OnEventHandler OnTransitionAdded;
        event OnEventHandler OnTransitionDeleted;
        event OnEventHandler OnTransitionModified;
        event OnEventHandler OnValidationRuleAdded;
        event OnEventHandler OnValidationRuleDeleted;
        event OnEventHandler OnValidationRuleModified;
        event OnEventHandler OnAuditRuleAdded;
        event OnEventHandler OnAuditRuleDeleted;
        event OnEventHandler OnAuditRuleModified;

        /// <summary>
        /// Subscribes EventManager to events.
        /// </summary>
        void Register();

        /// <summary>
        /// Un-subscribes EventManager from events.
        /// </summary>
        void Unregister();

        /// <summary>
        /// Sends (sets) the information about event.
        /// </summary>
        void SetEvent(IEvent ev);

        /// <summary>
        /// Asynchronous form of SetEvent. Every BeginSetEvent must be paired with an EndSetEvent
        /// call that passes the same IAsyncResult.
        /// </summary>
        IAsyncResult BeginSetEvent(IEvent ev, AsyncCallback callback, object state);

        /// <summary>
        /// Completes the call started by BeginSetEvent. Waits if the call has not finished yet.
        /// </summary>
        void EndSetEvent(IAsyncResult ar);

        /// <summary>
        /// Sends a plain text message to subscribers instead of a typed IEvent.
        /// </summary>
        void SendMessage(string message);

        /// <summary>
        /// Operation message, raised through OnOperationEvent rather than OnEvent.
        /// </summary>
        void SendOperationMessage(string message);
        /// <summary>
        /// Asynchronous forms of SendMessage and SendOperationMessage. This interface has no
        /// matching End methods for them.
        /// </summary>
        IAsyncResult BeginSendMessage(string message, AsyncCallback callback, object state);

        IAsyncResult BeginSendOperationMessage(string message, AsyncCallback callback, object state);

        /// <summary>
        /// Creates instance of IEvent.
        /// </summary>
        /// <param name="sender">Sender of event.</param>
        /// <param name="eventType">Event type of raised event.</param>
        /// <param name="objectID">Event target - object ID.</param>
        /// <param name="parentObjectID">Event target - parent object ID.</param>
        /// <param name="objectTypeID">Source object type.</param>
        IEvent CreateEvent(object sender, REventType eventType, long objectID, long parentObjectID, long objectTypeID);
    }
}
