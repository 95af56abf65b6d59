using System.Windows;
using System.Windows.Controls;

namespace QUARATOR.Controls.Xaml
{
    /// <summary>
    /// Поле ввода с подсказками из возможных значений параметра отчета. The filter forms of the reports,
    /// built at run time (XamlBuilder), show it for a string parameter that offers its possible values.
    /// </summary>
    public class RAutoCompleteBox : AutoCompleteBox
    {
        /// <summary>
        /// Set by the style of the report parameter forms; nothing in the code reads it.
        /// </summary>
        public static readonly DependencyProperty UseSavedValuesProperty = DependencyProperty.Register("UseSavedValues", typeof(bool), typeof(RAutoCompleteBox),
                                                                new UIPropertyMetadata(false));

        public bool UseSavedValues
        {
            get { return (bool)GetValue(UseSavedValuesProperty); }
            set { SetValue(UseSavedValuesProperty, value); }
        }
    }
}
