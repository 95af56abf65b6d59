/*
 * A WPF converter that turns an RSimpleAccPlanAccount into a Visibility. Accounts whose element
 * level parses below 9 are collapsed and all others are visible. A parameter of INVERSE, in any
 * letter case, swaps both results.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using QUARATOR.AccountPlan.Models;
using QUARATOR.TranslationServices;

namespace QUARATOR.AccountPlan.Applications.ViewModels
{
    [ValueConversion(typeof(RSimpleAccPlanAccount), typeof(Visibility))]
    public class AccAccPlanToControlVisibilityConvertor: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string param = parameter == null ? "" : parameter.ToString();
            bool inverse = param.ToUpper() == "INVERSE";

            Visibility ret = inverse ? Visibility.Collapsed : Visibility.Visible;

            // Values that are not accounts, null included, keep the default: visible normally,
            // collapsed when inverted. A level string that fails to parse counts as 0, so that
            // account is hidden.
            if (value != null && value is RSimpleAccPlanAccount)
            {
                RSimpleAccPlanAccount simpleAccPlan = value as RSimpleAccPlanAccount;
                int level = 0;
                if (!int.TryParse(simpleAccPlan.ElementLevel.ShortName, out level)) { level = 0; }
                if (level < 9)
                {
                    ret = inverse ? Visibility.Visible : Visibility.Collapsed;
                }
            }

            return ret;
        }

        /// <summary>
        /// One-way only: converting back yields null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
