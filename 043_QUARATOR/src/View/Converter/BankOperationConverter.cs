/*
 * Converts a bank operation value from a WPF binding into display data, with the converter
 * parameter choosing the output. "STATE_NAME" turns an integer state into a Russian label, and
 * "PARAMETERS" loads the operation's parameter collection from its ID. Parameter matching ignores
 * case, and any other parameter or a null value yields null. ConvertBack returns null.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Collections.Generic;
using QUARATOR.Business.BankOperation;
using QUARATOR.BankOperation;

namespace QUARATOR.View.Converter
{
    public class BankOperationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object result = null;
            String type = parameter as String;
            if (String.IsNullOrEmpty(type))
            {
                type = string.Empty;
            }
            if (value == null)
            {
                type = string.Empty;
            }
            if (String.Compare(type, "STATE_NAME", true) == 0)
            {
                // DBNull and DependencyProperty.UnsetValue come from data rows and unresolved
                // bindings, so they are excluded before conversion. States other than 1, 2 and 3
                // leave the result null.
                if (value != null && value != DBNull.Value && value != DependencyProperty.UnsetValue)
                {
                    int state = System.Convert.ToInt32(value);
                    switch (state)
                    {
                        case 1:
                            result = "Обрабатывается";
                            break;
                        case 3:
                            result = "Завершена";
                            break;
                        case 2:
                            result = "Создана";
                            break;
                    }
                }
            }
            else if (String.Compare(type, "PARAMETERS", true) == 0)
            {
                if (value != null && value != DBNull.Value && value != DependencyProperty.UnsetValue)
                {
                    long opID = System.Convert.ToInt64(value);
                    // The ID is widened to decimal for the RBankOperation constructor; for
                    // example, 42 becomes 42m.
                    RBankOperation bankOper = new RBankOperation((decimal)opID);

                    IBankOperationParametersCollection parameters = bankOper.Parameters;
                    // An empty collection is treated like no parameters: the result stays null, so
                    // a bound list shows nothing rather than an empty collection.
                    if (parameters != null && (parameters as System.Collections.ICollection).Count > 0)
                    {
                        result = parameters;
                    }
                }

            }
            return result;
        }

        public object ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {

            return null;
        }

    }
}
