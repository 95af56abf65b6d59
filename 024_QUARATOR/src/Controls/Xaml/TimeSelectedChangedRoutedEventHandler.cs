/*
 * Declares the handler signature that receives a sender and TimeSelectedChangedRoutedEventArgs.
 */
namespace QUARATOR.Controls.Xaml
{
    public delegate void TimeSelectedChangedEventHandler(object sender, TimeSelectedChangedRoutedEventArgs e);
}
