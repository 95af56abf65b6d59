/*
 * Formats a card number string into four-character groups separated by spaces. When the binding
 * parameter parses as true, it may first ask the card manager for the visible form.
 */
using System;
using System.Linq;
using System.Windows.Data;
using QUARATOR.Business.Card;
using System.Text;
using QUARATOR.Common;

namespace QUARATOR.View.Converter
{
    /// <summary>
    /// PAN Converter
    /// </summary>
    [ValueConversion(typeof(String), typeof(String))]
    public class  PANConverter : IValueConverter
    {
        #region IValueConverter Members
        /// <summary>
        /// Конвертирует номера карты в строку c прорезкой цифр по 4 выводитя последние 3 цифры
        /// </summary>
        /// <param name="value">string с номером карты</param>
        /// <param name="parameter">crypt; если true то вызывается карт-менеджер </param>
        /// <returns>string со строкой </returns>
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // The cast requires a string value; null or empty gives an empty string.
            string lStr = (string)value;
            string lRetVal = string.Empty;
            
            if (string.IsNullOrEmpty(lStr) == false)
            {
                // Each 'X' takes one input character and each space is inserted before the next
                // one, so at most 19 characters are kept as 4+4+4+4+3. For example,
                // "1234567812345678" becomes "1234 5678 1234 5678".
                string lMask = "XXXX XXXX XXXX XXXX XXX";
                StringBuilder lSB = new StringBuilder();
                char lChar ;
                char lMaskChar ;
                int lMaskPointer = 0 ;
                bool lCrypted = false;
                bool lOutCrypted ;
                if ((parameter != null) && bool.TryParse(parameter.ToString(), out lOutCrypted))
                {
                    lCrypted = lOutCrypted;
                }

                if (lCrypted)
                {
                    ICardManager lCM = REnvironment.Current.SystemPreferences.CardManager;

                    // The card manager is asked only when the user lacks full-number access and
                    // the text has no '*', so an already masked number is left as it is.
                    if (!lCM.IsVisibleFullCardNumberAccess && lStr.IndexOf('*') == -1)
                    {
                        lStr = lCM.VisibleCardNumber(lStr);
                    }
                }
                for (int i = 0; i < lStr.Length; i++)
                {
                    if (i == lMask.Length)
                    {
                        break;
                    }
                    lChar = lStr[i];
                    lMaskChar = lMask[lMaskPointer];
                    // A non-'X' mask character is copied and the pointer moves past it, so the
                    // input character appended below lands on the next 'X'.
                    if (lMaskChar != 'X')
                    {
                        lSB.Append(lMaskChar);
                        lMaskPointer++;
                    }
                    lSB.Append(lChar);
                    lMaskPointer++;
                    // Stops once the mask is used up, dropping any further input characters.
                    if (lMaskPointer >= lMask.Length)
                    {
                        break;
                    }
                }
                lRetVal = lSB.ToString();
            }
            return lRetVal;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
