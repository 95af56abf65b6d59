using System.Text;
using System.Text.RegularExpressions;

namespace QUARATOR.BankTopology.DALDAVEL.Presentation
{
    /// <summary>
    /// Search mask of the accounts filter: '*' stands for any run of characters, a leading '^'
    /// and a trailing '$' tie the mask to the start and the end of the text, and every other
    /// character stands for itself, letter case aside. Example: "^4070*" matches
    /// "40702810..." but not "30102...".
    /// </summary>
    public class RRegMask
    {
        private readonly Regex regex;

        public RRegMask(string mask)
        {
            StringBuilder pattern = new StringBuilder();
            for (int i = 0; i < mask.Length; i++)
            {
                char c = mask[i];
                if (c == '*')
                    pattern.Append(".*");
                else if ((c == '^' && i == 0) || (c == '$' && i == mask.Length - 1))
                    pattern.Append(c);
                else
                    pattern.Append(Regex.Escape(c.ToString()));
            }
            regex = new Regex(pattern.ToString(), RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }

        /// <summary>
        /// True when the text fits the mask; a null text is taken as empty.
        /// </summary>
        public bool IsMatch(string text)
        {
            return regex.IsMatch(text ?? string.Empty);
        }
    }
}
