/*
 * Declares the handler signature that receives a sender and NumberChangedEventArgs.
 */
namespace QUARATOR.Controls.Xaml
{
    public delegate void NumberChangedRoutedEventHandler(object sender, NumberChangedEventArgs e);
}
