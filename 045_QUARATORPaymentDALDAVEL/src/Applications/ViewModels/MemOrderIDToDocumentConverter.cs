/*
 * Turns a comma-separated string of numeric IDs into a list of loaded RMemorialOrder objects for
 * WPF binding. When the string is empty, it returns a list holding one new object marked New
 * instead, and any exception makes the result null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using QUARATOR.Business.Payment;
using System.Globalization;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.LegalEntity;
using QUARATOR.Common.EntityAttributes;
using QUARATOR.Common;
using System.Windows;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    public class MemOrderIDToDocumentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                string nswValue = System.Convert.ToString(value);
               List<RMemorialOrder> rMemOrder = new List<RMemorialOrder>(); 
                // Null input also reaches the else branch, because Convert.ToString returns an
                // empty string for null.
                if (nswValue.Length > 0)
                {
                    char[] chValue = { ',' };
                    string[] strArray;

                    strArray = nswValue.Split(chValue);
                    for (int i = 0; i < strArray.Count(); i++)
                    {
                        // Each piece must parse as a decimal, so "12,15" fetches IDs 12 and 15,
                        // while "12,,15" throws on the empty piece.
                        RMemorialOrder temp = RBusinessObjectFactory.Current.GetObject(System.Convert.ToDecimal(strArray[i]), typeof(RMemorialOrder)) as RMemorialOrder;
                        temp.Load();
                        rMemOrder.Add(temp);
                    }
                    return rMemOrder;
                }
                else
                {
                    RMemorialOrder temp = RBusinessObjectFactory.Current.CreateObject(typeof(RMemorialOrder)) as RMemorialOrder;
                    temp.New = true;
                    rMemOrder.Add(temp);
                    return rMemOrder;
                }

            }
            catch (Exception)
            {
                // One bad ID discards the whole list, not just that entry.
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
