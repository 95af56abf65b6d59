using System.Windows.Controls;

namespace QUARATOR.Controls.Base
{
    /// <summary>
    /// Base of the client's combo boxes.
    /// </summary>
    public class RBaseComboBox : ComboBox
    {
    }
}
