/*
 * Accepts only string values that parse as a decimal greater than zero, reporting any cast or
 * parse failure as a format error.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    class IsNotZeroValidator : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            try
            {
                string check = (string)value;
                // A null string converts to 0 and so fails the positive check rather than the
                // format check.
                decimal sum = Convert.ToDecimal(check); 
                if (sum <= 0)
                    return new ValidationResult(false, "Значение должно быть больше нуля!");
                else
                    return ValidationResult.ValidResult;   
            }
            catch
            {
                 return new ValidationResult(false, "Входная строка имела неверный формат!");   
            }   
        }
    }
}
