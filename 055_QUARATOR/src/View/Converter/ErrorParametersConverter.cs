/*
 * Turns a validation result into a flat display list of template text pieces and parameters,
 * splitting the template at each '^' and putting the next parameter in each gap. Input that is not
 * a result gives null, and ConvertBack always returns null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using QUARATOR.Core.Metadata.ValidationRule;

namespace QUARATOR.View.Converter
{
    public class ErrorParametersConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            List<Object> parameters = null;
            ValidationRuleResult vrr = value as ValidationRuleResult;
            if (vrr != null)
            {
                parameters = new List<object>();
                var tmpl = vrr.Template.Split('^');
                // For the template "A ^ B ^" the pieces are "A ", " B " and "", which gives "A",
                // P0, "B", P1; blank pieces are dropped, but their parameter still goes in.
                for (int index = 0; index < tmpl.Length; index++)
                {
                    ValidationRuleParameter pt;
                    if (index > 0)
                    {
                        pt = vrr.Parameters[index - 1];
                        parameters.Add(pt);
                    }
                    var item = tmpl[index].Trim();
                    if (!String.IsNullOrWhiteSpace(item))
                    {
                        parameters.Add(item);
                    }
                }
            }
            return parameters;
        }
        public object ConvertBack(object value, Type targetTypes, object parameter,
            CultureInfo culture)
        {
            return null;
        }
    }
}
