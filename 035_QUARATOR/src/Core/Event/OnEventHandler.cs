/*
 * Delegate type for callbacks that take one IEvent and return nothing.
 */
namespace QUARATOR.Core.Event {
    public delegate void OnEventHandler(IEvent e);
}
