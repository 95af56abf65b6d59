using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Document
{
    /// <summary>
    /// СОответствует свойству FLAGS типового документа "Папка реестра платежных требований".
    /// </summary>
    public enum ClipSource
    {
        /// <summary>
        /// The numeric value is what the folder's FLAGS property holds, so 0 and 1 must not change.
        /// </summary>
        [DisplayString("Папка создана по ВИРТУАЛЬНОМУ платежному поручению")]
        VirtualPp = 0,
        [DisplayString("Папка создана по РЕАЛЬНОМУ платежному поручению")]
        RealPp = 1,
        // A folder made by hand gathers its payment orders by hand: the one the screens call manual
        Manual = VirtualPp
    }
}
