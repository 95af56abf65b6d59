/*
 * WPF value converters that turn binding values into display text, each casting its input with
 * "as" and falling back to a fixed placeholder when the input is null, of the wrong type or has no
 * match. Pinpad types are looked up by ID in a standard collection, and terminal attributes are
 * looked up by their current index in lists the terminal carries. Firms, authorization services
 * and terminal types are formatted as "ID, Name", and POS data codes as their name. The converters
 * keep no state, and all but the last are one-way. The office ID converter maps a nullable decimal
 * to -1 and back so that null can take part in a two-way binding.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

using QUARATOR.Business.BankTopology;
using QUARATOR.Business.ExternalSystem;

namespace QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels
{
    #region POSTopology

    /// <summary>
    /// Конвертер типов эквайрингов в текст
    /// </summary>
    [ValueConversion(typeof(int), typeof(string))]
    public class RPinpadTypeIdToTextConverter : IValueConverter
    {
        /// <summary>
        /// Looks up the pinpad type by its integer ID and returns that entry's name. For example,
        /// an input of 3 gives the name of the first collection element whose ID is 3.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Stays the result when the value is not an int or when no collection entry has the
            // ID.
            string res = "<Не задана>";

            // "as int?" accepts only a boxed int, so a long or a string also yields null and
            // leaves the placeholder.
            int? ptKey = value as int?;
            if (ptKey != null)
            {
                // The pinpad type list is requested on every conversion, and an item with ID 0 is
                // passed along with the collection type.
                var std = Collection.RStandardCollectionPull.GetStandardCollection(
                    Collection.RStandardCollectionTypes.PINPAD_TYPES,
                    new Collection.RStandardCollectionItem(0, "0", "<Не задан>", "<Не задан>"));
                // If IDs repeat, FirstOrDefault takes the first match, and it returns null when
                // nothing matches.
                var pinPad = std.FirstOrDefault(elm => elm.ID == ptKey.Value);
                if (pinPad != null)
                {
                    res = pinPad.Name;
                }
            }

            return res;
        }

        /// <summary>
        /// Gives null for any input, so the converter suits one-way bindings only.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }


    /// <summary>
    /// Конвертер службы авторизации в текст
    /// </summary>
    [ValueConversion(typeof(IExternalSystem), typeof(string))]
    public class RAuthServiceToTextConverter : IValueConverter
    {
        /// <summary>
        /// Formats an authorization service as "ID, Name", so ID 7 with name "Main" gives "7,
        /// Main".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            IExternalSystem authService = value as IExternalSystem;
            string strRes = "<Не задан>";

            if (authService != null)
            {
                // Any exception thrown while reading ID or Name, or while formatting them, is
                // caught here and turned into the placeholder, so the binding always receives a
                // string.
                try
                {
                    strRes = string.Format(
                        "{0}, {1}",
                        authService.ID,
                        authService.Name);
                }
                catch (Exception)
                {
                    // Ошибка генерации сообщения - возвращаем стандартный текст.
                    strRes = "<Не задан>";
                }
            }
            return strRes;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Конвертер Firm в текст
    /// </summary>
    [ValueConversion(typeof(IFirm), typeof(string))]
    public class RFirmToTextConverter : IValueConverter
    {
        /// <summary>
        /// Formats a firm the same way, "ID, Name", but with no try block, so an exception from
        /// reading either property reaches the caller.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            IFirm firm = value as IFirm;
            string strRes = "<Не задана>";

            if (firm != null)
            {
                strRes = string.Format(
                    "{0}, {1}",
                    firm.ID,
                    firm.Name);
            }
            return strRes;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
    #endregion // POSTopology

    #region RTerminal
    /// <summary>
    /// Преобразует интерфейс RTerminal в текст доступности наличных
    /// </summary>
    [ValueConversion(typeof(RTerminal), typeof(string))]
    public class RTerminalToCashInTextConverter : IValueConverter
    {
        /// <summary>
        /// Resolves the terminal's cash-in index to a display name by scanning CashInList. With
        /// CashInIndex 2 and items whose Values are 1, 2 and 3, the second item's Name is returned.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            RTerminal terminal = value as RTerminal;

            string res = "<не задано>";

            if (terminal != null)
            {
                decimal index = terminal.CashInIndex;
                // Each item's Value is converted to decimal before comparing, so items of any
                // numeric type can match. A Value that cannot be converted throws here, and a null
                // Value converts to 0, which matches an index of 0.
                var item = terminal.CashInList.FirstOrDefault(itm => System.Convert.ToDecimal(itm.Value) == index);

                if (item != null)
                {
                    res = item.Name;
                }
            }

            return res;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Преобразует интерфейс RTerminal в текст подозрительности
    /// </summary>
    [ValueConversion(typeof(RTerminal), typeof(string))]
    public class RTerminalToSuspectTextConverter : IValueConverter
    {
        /// <summary>
        /// Same lookup as the cash-in converter, but it pairs SuspectIndex with SuspectList, and a
        /// missing terminal or an unmatched index returns the placeholder.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            RTerminal terminal = value as RTerminal;

            string res = "<не задано>";

            if (terminal != null)
            {
                decimal index = terminal.SuspectIndex;
                // The first item whose converted Value equals the index wins, so a duplicate Value
                // later in the list is never shown.
                var item = terminal.SuspectList.FirstOrDefault(itm => System.Convert.ToDecimal(itm.Value) == index);

                if (item != null)
                {
                    res = item.Name;
                }
            }

            return res;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Преобразует интерфейс RTerminal в текст использования и владения
    /// </summary>
    [ValueConversion(typeof(RTerminal), typeof(string))]
    public class RTerminalToOwnsAndUsesTextConverter : IValueConverter
    {
        /// <summary>
        /// Resolves OwnsAndUsesIndex against OwnsAndUsesList with the same decimal comparison and
        /// placeholder fallback.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            RTerminal terminal = value as RTerminal;

            string res = "<не задано>";

            if (terminal != null)
            {
                decimal index = terminal.OwnsAndUsesIndex;
                var item = terminal.OwnsAndUsesList.FirstOrDefault(itm => System.Convert.ToDecimal(itm.Value) == index);

                if (item != null)
                {
                    res = item.Name;
                }
            }

            return res;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Преобразует интерфейс RTerminal в текст использования состояния
    /// </summary>
    [ValueConversion(typeof(RTerminal), typeof(string))]
    public class RTerminalToStateUsesTextConverter : IValueConverter
    {
        /// <summary>
        /// Resolves StateUsesIndex against StateUsesList. Each terminal converter reads one index
        /// and one list, so a new attribute needs its own matching pair.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            RTerminal terminal = value as RTerminal;

            string res = "<не задано>";

            if (terminal != null)
            {
                decimal index = terminal.StateUsesIndex;
                var item = terminal.StateUsesList.FirstOrDefault(itm => System.Convert.ToDecimal(itm.Value) == index);

                if (item != null)
                {
                    res = item.Name;
                }
            }

            return res;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Преобразует интерфейс RTerminal в текст типа устройства выдачи и расходования денег
    /// </summary>
    [ValueConversion(typeof(RTerminal), typeof(string))]
    public class RTerminalToTypeSettlementDeviceTextConverter : IValueConverter
    {
        /// <summary>
        /// Resolves TypeSettlementDeviceIndex against TypeSettlementDeviceList, and this
        /// converter's placeholder uses a different word ending from the three above.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            RTerminal terminal = value as RTerminal;

            string res = "<не задан>";

            if (terminal != null)
            {
                decimal index = terminal.TypeSettlementDeviceIndex;
                var item = terminal.TypeSettlementDeviceList.FirstOrDefault(itm => System.Convert.ToDecimal(itm.Value) == index);

                if (item != null)
                {
                    res = item.Name;
                }
            }

            return res;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
    
    /// <summary>
    /// Преобразует интерфейс RTerminal в текст местоположения устройства
    /// </summary>
    [ValueConversion(typeof(RTerminal), typeof(string))]
    public class RTerminalToLocationDeviceTextConverter : IValueConverter
    {
        /// <summary>
        /// Resolves LocationDeviceIndex against LocationDeviceList, with a first match and the
        /// placeholder otherwise.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            RTerminal terminal = value as RTerminal;

            string res = "<не задан>";

            if (terminal != null)
            {
                decimal index = terminal.LocationDeviceIndex;
                var item = terminal.LocationDeviceList.FirstOrDefault(itm => System.Convert.ToDecimal(itm.Value) == index);

                if (item != null)
                {
                    res = item.Name;
                }
            }

            return res;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
    #endregion // RTerminal

    #region RTypeTerminal

    /// <summary>
    /// Convertion RTypeTerminal :IValueConverter
    /// </summary>
    [ValueConversion(typeof(RTypeTerminal), typeof(string))]
    public class RTypeTerminalToStringConverter : IValueConverter
    {
        /// <summary>
        /// Formats a terminal type as "ID, Name", so ID 4 with name "ATM" gives "4, ATM". Anything
        /// that is not an RTypeTerminal gives the placeholder.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            RTypeTerminal typeTerminal = value as RTypeTerminal;
            string strRes = "<Не задан>";

            if (typeTerminal != null)
            {
                strRes = string.Format(
                    "{0}, {1}",
                    typeTerminal.ID,
                    typeTerminal.Name);
            }
            return strRes;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    #endregion // RTypeTerminal

    #region POSDataCode
    /// <summary>
    /// Convertion POSDataCode :IValueConverter
    /// </summary>
    [ValueConversion(typeof(POSDataCode), typeof(string))]
    public class POSDataCodeToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            POSDataCode posDataCode = value as POSDataCode;
            string strRes = "<Не задан>";

            if (posDataCode != null)
            {
                // Only the name is shown. A null Name formats as an empty string rather than the
                // placeholder.
                strRes = string.Format(
                    "{0}",
                    posDataCode.Name);
            }
            return strRes;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
    #endregion //POSDataCode

    /// <summary>
    /// Конвертирует  значение типа Nullable decimal в значение по умолчанию = -1
    /// </summary>
    [ValueConversion(typeof(decimal?), typeof(decimal))]
    public class OficeIDToDecimalConverter : IValueConverter
    {
        /// <summary>
        /// Turns a nullable decimal office ID into a plain decimal, using -1 when the value is
        /// null. For example, null gives -1 and 42 gives 42.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            decimal rVal = -1;
            // Only a boxed decimal passes this cast, so a boxed int also becomes -1.
            decimal? tempVal = value as decimal?;
            if (tempVal != null)
            {
                rVal = (decimal)tempVal;
            }
            return rVal;
        }

        /// <summary>
        /// Reverses Convert, so -1 becomes null again and any other decimal passes through
        /// unchanged. A value that is not a decimal also gives null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            decimal? rVal = value as decimal?;
            if (rVal != null)
            {
                // -1 is the marker that Convert produces for a missing ID, so it is the only value
                // turned back into null, and a real office ID of -1 cannot be stored.
                if (rVal == -1)
                {
                    rVal = null;
                }
            }
            return rVal;
        }
    }

}
