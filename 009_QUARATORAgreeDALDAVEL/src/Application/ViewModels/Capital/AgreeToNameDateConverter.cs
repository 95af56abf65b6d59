/*
 * WPF value converter that turns an agreement into a one-line caption: "№ " and its name, then "
 * от " and its subscription date when that date is set.
 */
using System;
using System.Linq;
using System.Text;
using QUARATOR.Business.Agree;
using System.Windows.Data;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels.Capital
{
    public class AgreeToNameDateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any value that is not an RBaseAgree, including null, is shown as "--".
            string result = "--";
            RBaseAgree editValue = value as RBaseAgree;
            if (editValue != null)
            {
                StringBuilder strBuilder = new StringBuilder();
                strBuilder.Append("№ ");
                strBuilder.Append(editValue.Name);
                if (editValue.AgreeSubscriptionDate != null)
                {
                    strBuilder.Append(" от ");
                    // ToShortDateString formats with the current thread culture, not the culture
                    // argument passed to Convert.
                    strBuilder.Append(editValue.AgreeSubscriptionDate.Value.ToShortDateString());
                }
                result = strBuilder.ToString();
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The caption is never parsed back; the incoming value is returned as it is.
            return value;
        }
    }
}
