using System.Windows.Controls;

namespace QUARATOR.Controls.Base
{
    /// <summary>
    /// Base of the client's text boxes.
    /// </summary>
    public class RBaseTextBox : TextBox
    {
    }
}
