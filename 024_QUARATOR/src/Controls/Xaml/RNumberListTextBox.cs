/*
 * A regex text box for a comma-separated list of decimal numbers. The constructor supplies the
 * pattern pair that the RRegexTextBox base uses. OnTextChanged turns line breaks into commas
 * before the base handling runs. Values parses Text again each time it is read.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace QUARATOR.Controls.Xaml
{
    /// <summary>
    /// Этот масив Текст должен проерять....
    /// </summary>
    public class RNumberListTextBox : RRegexTextBox
    {
        /// <summary>
        /// Cleared while OnTextChanged rewrites Text, so the nested text change skips the
        /// replacement.
        /// </summary>
        internal bool chan = true;
        private List<decimal> values = new List<decimal>();
        /// <summary>
        /// Returns the same list instance on every read and clears it first, so a list from an
        /// earlier read changes too. Items that fail to parse under the current culture, such as
        /// the empty item in "1,,2", are dropped.
        /// </summary>
        public List<decimal> Values
        {
            get
            {
                values.Clear();
                string[] list = this.Text.Split(',');
                foreach (string item in list)
                {
                    decimal val;
                    if (decimal.TryParse(item.Trim(), out val))
                    {
                        values.Add(val);
                    }
                }
                return values;
            }
        }

        public RNumberListTextBox()
        {
            EnableIncorrectInput = false;
            // The first pattern allows spaces, digits, commas, dots and minus signs. The second
            // matches two commas or two dots in a row.
            _testRegExp  = new Regex(@"[ \d,\.-]*");
            _unTestRegExp = new Regex(@",,|\.\.");            
        }

        public string NotOkRegExp { get; private set; }
        public string OkRegExp { get; private set; }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            if (chan)
            {
                chan = false;
                Text = Text.Replace("\r\n", ",");
                chan = true;
            }
            base.OnTextChanged(e);

          
        }
    }
}
