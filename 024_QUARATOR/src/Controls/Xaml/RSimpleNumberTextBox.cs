/*
 * Configures the RRegexTextBox base for signed decimal input, turning EnableIncorrectInput off.
 */
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace QUARATOR.Controls.Xaml
{
    /// <summary>
    /// Этот масив Текст должен проерять....
    /// </summary>
    public class RSimpleNumberTextBox : RRegexTextBox
    {
        public RSimpleNumberTextBox()
        {
            EnableIncorrectInput = false;
            // Matches an optional minus and then any run of digits and dots.
            _testRegExp = new Regex(@"[-]{0,1}[\d.]*");
            // For example, "5-" matches \d- and "1..2" matches \.\d*\., so both are rejected.
            _unTestRegExp = new Regex(@"--|\d-|-\.|\.-|\.\d*\.|[^-\d.]");
        }

        public string NotOkRegExp { get; private set; }
        public string OkRegExp { get; private set; }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);


        }
    }
}
