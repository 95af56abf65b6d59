/*
 * Declares eight mask options with implicit values 0 through 7, Simple first and RegularExpression
 * last.
 */
namespace QUARATOR.Controls.Xaml
{
    using System.Windows;
    using System.Windows.Controls;

    #region Nested Types

    public enum RRegMaskOptions
    {
        Simple,
        Exactly,
        WholeWord,
        Begin,
        End,
        WordBegin,
        WordEnd,
        RegularExpression,
    }
    #endregion
}
