/*
 * Sets up the RRegexTextBox base for a signed decimal number, with EnableIncorrectInput off and a
 * pair of allow and reject patterns.
 */
namespace QUARATOR.Controls.Xaml
{
    using System.Text.RegularExpressions;
    using System.Windows.Controls;

    /// <summary>
    /// Этот масив Текст должен проерять....
    /// </summary>
    public class RSimpleNumberTextBox : RRegexTextBox
    {
        #region Constructors and Destructors

        public RSimpleNumberTextBox()
        {
            EnableIncorrectInput = false;
            // Allows an optional leading minus followed by digits and dots, such as "-12.5".
            _testRegExp = new Regex(@"[-]{0,1}[\d.]*");
            // Rejects doubled minus, a minus after a digit, a minus next to a dot, a second dot
            // (as in "1.2.3"), or any other character.
            _unTestRegExp = new Regex(@"--|\d-|-\.|\.-|\.\d*\.|[^-\d.]");
        }

        #endregion

        #region Public Properties

        public string NotOkRegExp { get; private set; }

        public string OkRegExp { get; private set; }

        #endregion

        #region Methods

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
        }

        #endregion
    }
}
