/*
 * Lists function keys F1 to F12 as selectable values, each labelled by its DisplayString
 * attribute, plus None labelled with a single space.
 */
using System.Windows;

namespace QUARATOR.PresentationCore.RViewModelResources
{
    using QUARATOR.ViewModel.Core;

    public enum OldStyleShiftModifierKeys
    {
        [DisplayString(" ")]
        None = -1,
        /// <summary>
        /// Key values run consecutively from 25, so Fn equals 24 + n: F5 is 29 and F12 is 36, while
        /// None stays at -1.
        /// </summary>
        [DisplayString("F1")]
        F1 = 25,
        [DisplayString("F2")]
        F2 = 26,
        [DisplayString("F3")]
        F3 = 27,
        [DisplayString("F4")]
        F4 = 28,
        [DisplayString("F5")]
        F5 = 29,
        [DisplayString("F6")]
        F6 = 30,
        [DisplayString("F7")]
        F7 = 31,
        [DisplayString("F8")]
        F8 = 32,
        [DisplayString("F9")]
        F9 = 33,
        [DisplayString("F10")]
        F10 = 34,
        [DisplayString("F11")]
        F11 = 35,
        [DisplayString("F12")]
        F12 = 36,
    }
}
