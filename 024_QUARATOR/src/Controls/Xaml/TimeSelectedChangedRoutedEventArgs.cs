/*
 * Routed event arguments for a change of the selected time; they carry no data beyond the routed
 * event itself and call their handlers with a typed delegate.
 */
using System.Windows;

namespace QUARATOR.Controls.Xaml
{
    /// <summary>
    /// Data of a change of the selected time.
    /// </summary>
    public class TimeSelectedChangedRoutedEventArgs : RoutedEventArgs
    {
        public TimeSelectedChangedRoutedEventArgs(RoutedEvent routedEvent)
            : base(routedEvent)
        {
        }

        /// <summary>
        /// The cast requires each handler to be a TimeSelectedChangedEventHandler; a handler of any
        /// other delegate type throws InvalidCastException here.
        /// </summary>
        protected override void InvokeEventHandler(System.Delegate genericHandler, object genericTarget)
        {
            ((TimeSelectedChangedEventHandler)genericHandler)(genericTarget, this);
        }
    }
}
