/*
 * Carries the previous and new nullable values of a number box's change through a routed event.
 */
using System.Windows;

namespace QUARATOR.Controls.Xaml
{
    /// <summary>
    /// Data of a change of a number box's value.
    /// </summary>
    public class NumberChangedEventArgs : RoutedEventArgs
    {
        public NumberChangedEventArgs(RoutedEvent routedEvent, decimal? oldValue, decimal? newValue)
            : base(routedEvent)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public decimal? OldValue { get; private set; }

        public decimal? NewValue { get; private set; }

        /// <summary>
        /// Calls the handler as the typed delegate the event is registered with, instead of going
        /// through the base's general invocation.
        /// </summary>
        protected override void InvokeEventHandler(System.Delegate genericHandler, object genericTarget)
        {
            ((NumberChangedRoutedEventHandler)genericHandler)(genericTarget, this);
        }
    }
}
