/*
 * A text box that keeps a decimal in its text. Value parses the text on each read, returning null
 * for empty or unparsable text, and formats the number back into the text on each write.
 * OnTextChanged filters typing: text that parses, or that holds only digits, dots, commas and
 * minus signs, is kept and remembered. Any other text is replaced by the last kept text and by the
 * selection ProcessKeyMessage saved before the keystroke. OnValidating then blocks leaving the
 * field while the text still fails to parse.
 */
namespace QUARATOR.Controls
{
    using System;
    using System.ComponentModel;
	using System.Windows.Forms; 

    /// <summary>
    /// EditField для отображения и ввода исключительно цифровых значений 
    /// </summary>
    public class RNumberEditField : TextBox
    {
        public RNumberEditField()
        {
            this.Text = string.Empty;
        }
        /// <summary>
        /// Returns null for empty text or text that decimal.TryParse rejects under the current
        /// culture, also after swapping dots for commas, so the null case covers both.
        /// </summary>
        private decimal? GetValue()
        {
            decimal? res = null;
            if (this.Text.Length > 0)
            {
                decimal val;
                bool ok = decimal.TryParse(this.Text, out val);
                if (!ok)
                {
                    ok = decimal.TryParse(this.Text.Replace('.', ','), out val);
                }
                if (ok)
                {
                    res = val;
                }
            }
            return res;
        }
        /// <summary>
        /// Null clears the text; a number is written with the current culture, the same culture
        /// GetValue parses with first.
        /// </summary>
        private void  SetValue(decimal? value)
        {
            if (value.HasValue)
                this.Text = value.Value.ToString();
            else
                this.Text = string.Empty;
        }
        
        public decimal? Value
        {
            get
            {
                return GetValue();
            }
            set
            {
                SetValue(value);
            }

        }
        /// <summary>
        /// Cancelling keeps focus in the field while partial input such as "-" still fails to
        /// parse; the short beep is the only feedback.
        /// </summary>
        protected override void OnValidating(CancelEventArgs e)
        {
            if (!IsValidNumber())
            {
                e.Cancel = true;
                Console.Beep(5000, 1);
            }
            base.OnValidating(e);
        }
        /// <summary>
        /// Runs before the key changes the text, so the selection saved here is what OnTextChanged
        /// restores if it rejects the resulting text.
        /// </summary>
        protected override bool ProcessKeyMessage(ref Message m)
        {
            m_SelStart = this.SelectionStart;
            m_SelLength = this.SelectionLength;
            return base.ProcessKeyMessage (ref m);
        }
        /// <summary>
        /// Last text accepted by OnTextChanged; it is the rollback target when a change is
        /// rejected.
        /// </summary>
        private string m_PrevText;
        /// <summary>
        /// Uses the same two-pass parse as GetValue, current culture first and then dots turned
        /// into commas, but only reports success; empty text counts as valid so the field can be
        /// cleared.
        /// </summary>
        private bool IsValidNumber()
        {
            bool res = true;
            string text = this.Text;
            if (text.Length > 0)
            {
                decimal val;
                res = decimal.TryParse(text, out val);
                if (!res)
                {
                    text = text.Replace('.',',');
                    res = decimal.TryParse(text, out val);                    
                }
            }
            return res;
        }

        protected override void OnTextChanged(EventArgs e)
        {
            bool ok = true;
            if (this.Text.Length > 0)
            {
                ok = IsValidNumber();
                if (!ok)
                {
                    // Unparsable text such as "-" is still allowed while every character is a
                    // digit, dot, comma or minus, so partly typed numbers survive; only other
                    // characters cause a rollback.
                    ok = true;
                    char chChar;
                    foreach (char ch in this.Text)
                    {
                        chChar = ch;
                        if (!Char.IsDigit(chChar) && chChar != '.' && chChar != ',' && chChar != '-')
                        {
                            ok = false;
                            break;
                        }
                    }
                    if (!ok)
                    {
                        // Assigning Text re-enters OnTextChanged with the old text, which passed
                        // this filter before; the caret and selection then go back to where they
                        // were before the key.
                        this.Text = m_PrevText;
                        this.SelectionStart = m_SelStart;
                        this.SelectionLength = m_SelLength;
                        this.Invalidate();
                        this.Update();
                        Console.Beep(5000, 1);
                    }
                }
            }
            // Only accepted text is remembered, so a rejected edit never becomes the rollback
            // target.
            if (ok)
            {
                m_PrevText = this.Text;
            }
            base.OnTextChanged(e);
        }
        /// <summary>
        /// Selection recorded by ProcessKeyMessage before each key; both stay 0 until the first key
        /// arrives.
        /// </summary>
        private int m_SelStart = 0;
        private int m_SelLength = 0;
    }
}
