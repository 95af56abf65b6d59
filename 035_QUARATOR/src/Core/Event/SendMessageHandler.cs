/*
 * Delegate type for callbacks that take one message string and return nothing.
 */
namespace QUARATOR.Core.Event {
    public delegate void SendMessageHandler(string message);
}
