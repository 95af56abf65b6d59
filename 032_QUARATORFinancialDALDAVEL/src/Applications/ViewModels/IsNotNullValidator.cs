/*
 * Rejects null values and empty strings with a required-field message; any other value, including
 * non-string types, passes.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    class IsNotNullValidator : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            bool failed = false;

            if(value == null)
            {
                failed = true;
            }
            else
                if(value.GetType() == typeof(String))
                {
                    // Only strings are checked for emptiness; a whitespace string such as " "
                    // still passes.
                    failed = String.IsNullOrEmpty((string)value);
                }

            if (!failed)
                return ValidationResult.ValidResult;
            else
                return new ValidationResult(false, "Поле обязательно к заполнению!");                
        }        
    }
}
