/*
 * Packs the values of a multi-binding into a named value list, taking the names from a
 * comma-separated binding parameter matched to the values by position. Each value is wrapped by
 * its type as a date, a boolean or a string, and values of any other kind are left out.
 */
using System;
using System.Windows.Data;
using QUARATOR.Core;
using QUARATOR.Common;

namespace QUARATOR.View.Converter
{    
    [ValueConversion(typeof(Object), typeof(RNamedNullableValueListBase))]
    public class RObjectToNamedNullableValueListConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            RNamedNullableValueListBase lRetVal = new RNamedNullableValueList();
            RNamedNullableValue lRVal;
            string[] lNames;
            string lStr = parameter as string;
            if (lStr != null)
            {
                // Names are split on commas without trimming, so "a, b" yields the second name "
                // b".
                lNames = lStr.Split(new char[] { ',' });
            }
            else
            {
                throw new RGeneralException("Не задан перечень наименований параметров");
            }
            // The counts must match: parameter "From,To" needs exactly two bound values, or an
            // RGeneralException is thrown.
            if (value.Length != lNames.Length)
            {
                throw new RGeneralException("Количество наименований параметров (" + lNames.Length + ") не совпадает с количеством переданных значений (" + value.Length + ")");
            }

            if (value != null)
            {
                for (int i = 0; i < value.Length; i++)
                {
                    Object lObj = value[i];
                    // The exact runtime type picks the wrapper; a bound DateTime? arrives boxed as
                    // DateTime, so it takes the first branch.
                    Type lType = lObj == null ? null : lObj.GetType();
                    if (lType == typeof(DateTime))
                    {
                        DateTime? lNDate = lObj as DateTime?;
                        if (lNDate.HasValue)
                        {
                            lRVal = new RNamedNullableValue(lNames[i], new DateWrapper(lNDate));
                            lRetVal.Add(lRVal);
                        }
                    }
                    else if (lType == typeof(bool))
                    {
                        bool? lNBool = lObj as bool?;
                        if (lNBool.HasValue)
                        {
                            lRVal = new RNamedNullableValue(lNames[i], new BoolWrapper(lNBool));
                            lRetVal.Add(lRVal);
                        }
                    }
                    else
                    {
                        // Nulls, empty strings and non-string values such as numbers fall through
                        // here and are skipped, so the list can hold fewer entries than there are
                        // names.
                        string lNStr = lObj as string;
                        if (String.IsNullOrEmpty(lNStr) == false)
                        {
                            lRVal = new RNamedNullableValue(lNames[i], new StringWrapper(lNStr));
                            lRetVal.Add(lRVal);
                        }
                    }
                }
            }
            return lRetVal;
        }
        object[] IMultiValueConverter.ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
