using System;
using Culture = System.Globalization;
using System.Windows.Data;

using QUARATOR.Business.Payment;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Конвертация платежного поручения в переменную типа "true" или "false" для отслеживания
    /// задержки зачисления на счет более N_DAYS дней
    /// </summary>
    [ValueConversion(typeof(Business.Payment.RBaseExternalPayment), typeof(bool))]
    public class PayDocOnObscureSumsAccountNowDateCheckConverter : IValueConverter
    {

        /// <summary>
        /// True once at least MaxDaysOfStayOnObscureSumsAccount whole days have passed since
        /// CreateDate. For example, a document created 4 days 23 hours ago counts as 4. A null
        /// value counts as 0 days.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, Culture.CultureInfo culture)
        {
            decimal val = 0;
            if (value != null)
            {
                // The cast throws if the bound object is not an RBaseRemittance.
                val = (decimal)(DateTime.Now - ((RBaseRemittance)value).CreateDate).Days;
            }

            return val >= RObscureSummCreditDocument.MaxDaysOfStayOnObscureSumsAccount;
        }

        public object ConvertBack(object value, Type targetType, object parameter, Culture.CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Конвертация платежного поручения в переменную типа "true" или "false" для отслеживания
    /// необходимости отправки сообщения по документу, для которого сообщение еще не отправлялось
    /// </summary>
    [ValueConversion(typeof(Business.Payment.RBaseExternalPayment), typeof(bool))]
    public class PayDocOnObscureSumsAccountSendMessCheckConverter : IValueConverter
    {

        /// <summary>
        /// True only when the document is younger than MaxDaysOfToSendMessageFromObscureSumsAccount
        /// whole days and has no output ESIDs yet. A null value gives false.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, Culture.CultureInfo culture)
        {
            decimal val = 0;
            bool hasLastDateSendMessage = false;
            if (value != null)
            {
                // Cast to RObscureSummCreditDocument, so the converter throws for any other
                // payment type.
                RObscureSummCreditDocument doc = (RObscureSummCreditDocument)value;
                val = (decimal)(DateTime.Now - ((RBaseRemittance)doc).CreateDate).Days;

                if (val < RObscureSummCreditDocument.MaxDaysOfToSendMessageFromObscureSumsAccount)
                {
                    // A null ESID list is treated the same as an empty one.
                    if (doc.DocumentOutputESIDs == null || doc.DocumentOutputESIDs.Count == 0)
                        hasLastDateSendMessage = true;
                }
            }
            return hasLastDateSendMessage;
        }

        public object ConvertBack(object value, Type targetType, object parameter, Culture.CultureInfo culture)
        {
            return null;
        }
    }
}
