using System.Windows.Controls;

namespace QUARATOR.Controls.Xaml
{
    /// <summary>
    /// Label of the client's forms.
    /// </summary>
    public class RLabel : Label
    {
    }
}
