/*
 * Declares two WPF attached properties that any DependencyObject can carry: a nullable boolean
 * UseSetting and a string PresentationValue. Each has static Get and Set accessors that follow the
 * naming pattern XAML uses to resolve attached properties. Both default to null and share one
 * change callback whose body is empty, so setting them only stores the value on the element.
 */
using System.Windows;

namespace QUARATOR.TypeManager.Common
{
    public static class UserSettingAttached
    {
        #region UseColumnSetting
        public static DependencyProperty UseSettingProperty =
            DependencyProperty.RegisterAttached("UseSetting", typeof (bool?), typeof (UserSettingAttached),
                                                new FrameworkPropertyMetadata(null, OnCommandChanged));
        /// <summary>
        /// The cast to bool? accepts null, which is what an element returns when the property was
        /// never set on it.
        /// </summary>
        public static bool? GetUseSetting(DependencyObject dependencyObject)
        {
            return (bool?) dependencyObject.GetValue(UseSettingProperty);
        }
        public static void SetUseSetting(DependencyObject dependencyObject, bool? useSetting)
        {
            dependencyObject.SetValue(UseSettingProperty, useSetting);
        }
        #endregion UseColumnSetting

        #region PresentationValue
        /// <summary>
        /// Registered with a string type and a null default, so an unset element returns null from
        /// GetPresentationValue.
        /// </summary>
        public static DependencyProperty PresentationValueProperty =
            DependencyProperty.RegisterAttached("PresentationValue", typeof(string), typeof(UserSettingAttached),
                                                new FrameworkPropertyMetadata(null, OnCommandChanged));
        public static string GetPresentationValue(DependencyObject dependencyObject)
        {
            return (string)dependencyObject.GetValue(PresentationValueProperty);
        }
        public static void SetPresentationValue(DependencyObject dependencyObject, string PresentationValue)
        {
            dependencyObject.SetValue(PresentationValueProperty, PresentationValue);
        }
        #endregion PresentationValue

        /// <summary>
        /// Both properties use this callback. Because it does nothing, a change has no side effect
        /// beyond storing the value.
        /// </summary>
        private static void OnCommandChanged(DependencyObject dependencyObject,
                                             DependencyPropertyChangedEventArgs e)
        {
        }
    }
}
