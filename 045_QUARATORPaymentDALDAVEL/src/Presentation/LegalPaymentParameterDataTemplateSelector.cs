using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Business.Payment;
using QUARATOR.Business.TypeManagement;
using System.Windows.Data;
using System.Globalization;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    /// <summary>
    /// Предоставляет механизм выбора DataTemplate для RProviderLegalPaymentParameter соответстующий типу параметра.
    /// </summary>
    /// <remarks><![CDATA[
    /// В зависимости от выбранного типа параметра, показывается:
    /// 1) Если это список (IsListParameter == true)
    ///     показывается список со значениями для параметра (POData).
    /// 
    /// ]]></remarks>
    public class LegalPaymentParameterDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// При вызове метода автоматически выбирается DataTemplate с ключом по типу параметра
        /// </summary>
        /// <param name="item">Текущий элемент</param>
        /// <param name="container">Контейнер</param>
        public override DataTemplate  SelectTemplate(object item, DependencyObject container)
        {
            // Any item that is not an RProviderLegalPaymentParameter, including null, falls
            // through and gets no template (null), so WPF uses its default presentation.
            if (item != null && item is RProviderLegalPaymentParameter)
            {
                RProviderLegalPaymentParameter parameter = (item as RProviderLegalPaymentParameter);

                // Order matters: the "@5" and "@2" names are matched before the list check, so
                // these two always get their own templates even when the typical parameter is a
                // list.
                if (parameter.Name == @"@5")
                {
                    // TryFindResource returns null instead of throwing when the key is not found
                    // up the container's resource tree, and the cast assumes the container is a
                    // FrameworkElement.
                    return ((FrameworkElement)container).TryFindResource("noListBudgetPeriodParameterTemplate") as DataTemplate;
                }
                else
                if (parameter.Name == @"@2")//КБК
                {
                    return ((FrameworkElement)container).TryFindResource("budgetKBKParameterTemplate") as DataTemplate;
                }
                else
                if (parameter.TypicalLegalPaymentParameter.IsListParameter)
                {
                    return ((FrameworkElement)container).TryFindResource("listParameterTemplate") as DataTemplate;                    
                }
                else
                {
                    return ((FrameworkElement)container).TryFindResource("noListParameterTemplate") as DataTemplate;                    
                }
            }

           return null;
        }
    }

    /// <summary>
    /// IsCardNumberLegalPaymentParameterToBoolConverter
    /// </summary>
    public class IsCardNumberLegalPaymentParameterToBoolConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            bool result = false;

            //getting legal payment parameter, 
            RProviderLegalPaymentParameter legalPaymentParameter = null;

            //we use to invert converter
            bool inverse = false;

            //default to the state when we show framework element we want and hide another
            Visibility result_show = Visibility.Visible;

            //check params for inverse relations
            if (parameter != null)
            {
                // Only the exact word "ShowThenTrue", in any case, turns inversion on; any other
                // or missing parameter keeps the default mapping.
                if (parameter.ToString().Equals("ShowThenTrue", StringComparison.InvariantCultureIgnoreCase))
                {
                    inverse = true;
                }
                else
                {
                    inverse = false;
                }
            }


            //we have 2 argiments here. first is RProviderLegalPaymentParameter and second is IsReadOnly
            bool? isReadOnly = false;

            //values
            if (values.Length > 0)
            {
                legalPaymentParameter = values[0] as RProviderLegalPaymentParameter;
            }

            if (values.Length > 1)
            {
                // If the second binding value is not a bool (for example unset or
                // DependencyProperty.UnsetValue), the as-cast gives null and isReadOnly
                // falls back to false.
                isReadOnly = (values[1] as bool?) ?? false;
            }

            // A template parameter marked read-only overrides whatever read-only state was bound
            // in values[1].
            if (legalPaymentParameter != null && legalPaymentParameter.TypicalLegalPaymentTemplateParameter.IsReadOnly)
            {
                isReadOnly = true;
            }

            // A card number is only recognised for read-only values whose template allows it;
            // editable fields never count as card numbers here.
            if (legalPaymentParameter != null && isReadOnly.Value && legalPaymentParameter.TypicalLegalPaymentTemplateParameter.IsPossiblyCardNumber)
            {
                //it can be a card number, massive of number from 13 to 19 digits
                if (!string.IsNullOrEmpty(legalPaymentParameter.Value))
                {
                    // Whole value must be 13 to 19 digits with nothing else: "4276123412341234"
                    // (16 digits) matches, "4276 1234 1234 1234" does not. IgnoreCase has no
                    // effect on \d.
                    Regex regex = new Regex(@"^\d{13,19}$", RegexOptions.IgnoreCase);
                    if (regex.IsMatch(legalPaymentParameter.Value))
                    {
                        result = true;
                    }
                }
            }

            //inverse 
            if (!inverse)
            {
                // Default mapping: a card number collapses the bound element (Collapsed) and
                // anything else shows it; with "ShowThenTrue" this is reversed.
                result_show = result ? Visibility.Collapsed : Visibility.Visible;
            }
            else
            {
                result_show = !result ? Visibility.Collapsed : Visibility.Visible;
            }

            return result_show;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Визибилити для кнопки Parse в депенденси от возможности парсинга параметра.
    /// 
    /// Берет из: 
    /// 1) RProviderLegalPaymentParameter
    /// 2) Структура методов для парсинга параметров
    /// </summary>
    public class IsParseParameterVisibilityConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility result = Visibility.Collapsed;

            RProviderLegalPaymentParameter legalPaymentParameter = null;
            Dictionary<string, IParseLegalPaymentParameterCommand> commands = null;
             
            bool? isReadOnly = false;

            //values
            if (values.Length > 0)
            {
                legalPaymentParameter = values[0] as RProviderLegalPaymentParameter;
            }

            if (values.Length > 1)
            {
                // A non-bool second value becomes null here and isReadOnly falls back to
                // false.
                isReadOnly = (values[1] as bool?) ?? false;
            }

            if (values.Length > 2)
            {
                commands = values[2] as Dictionary<string, IParseLegalPaymentParameterCommand>;
            }

            //if parameter is readonly, then we can't change it ans write card number in here
            //so we think that it is always like a string
            if (legalPaymentParameter != null && legalPaymentParameter.TypicalLegalPaymentTemplateParameter.IsReadOnly)
            {
                isReadOnly = true;
            }

            // The button shows only for editable parameters that have a parse command registered
            // under the parameter's Name; a missing command dictionary hides it.
            if (legalPaymentParameter != null && !isReadOnly.Value && commands != null)
            {
                if (commands.ContainsKey(legalPaymentParameter.Name))
                {
                    result = Visibility.Visible;
                }
            }

            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
