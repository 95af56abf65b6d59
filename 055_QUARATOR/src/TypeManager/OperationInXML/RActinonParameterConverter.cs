/*
 * One-way WPF value converter that displays, for a typical bank promo action, the expression of
 * the parameter whose code matches the converter parameter.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using QUARATOR.Business.BankPromoAction;
namespace QUARATOR.TypeManager.OperationInXML
{
    public class RActinonParameterConverter : IValueConverter
    {
        /// <summary>
        /// Returns the expression of the first parameter whose Code equals parameter.ToString(). It
        /// returns an empty string when value is not an ITypicalBankPromoAction or no code matches.
        /// A null converter parameter throws as soon as one parameter is compared.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ITypicalBankPromoAction action = value as ITypicalBankPromoAction;            

            string res = string.Empty;
            if (action == null)
            {
                return res;
            }
            foreach (IRErrandParameter prm in action.Parameters)
            {
                if (prm.Code == parameter.ToString())
                {
                    res = prm.Expression;
                    break;
                }
            }
            return res;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only source-to-target binding is supported.
            throw new NotSupportedException();
        }
    }
}
