using System.Windows.Controls;

namespace QUARATOR.BankTopology.DALDAVEL.Controls
{
    /// <summary>
    /// Style selector of the department tree; it leaves every item its default style.
    /// </summary>
    public class TreeSkyStyleSelector : StyleSelector
    {
    }
}
