/*
 * Defines two button kinds with fixed numeric values: Image is 0 and Brush is 1.
 */
namespace QUARATOR.Controls.Xaml
{
    public enum ButtonType
    {
        Image = 0,
        Brush = 1
    }
}
