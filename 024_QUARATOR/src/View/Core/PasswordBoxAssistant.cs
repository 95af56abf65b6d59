using System.Windows;
using System.Windows.Controls;

namespace QUARATOR.View.Core
{
    /// <summary>
    /// Attached property that carries a PasswordBox's text to and from a binding, since
    /// PasswordBox.Password is not a dependency property and cannot be bound itself.
    /// </summary>
    public class PasswordBoxAssistant
    {
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.RegisterAttached("Psw", typeof(string), typeof(PasswordBoxAssistant), 
            new FrameworkPropertyMetadata(null, OnPasswordChanged, OnCoercePassword));

        public static string GetPsw(UIElement obj)
        {
            return (string)obj.GetValue(PasswordProperty);
        }

        public static void SetPsw(UIElement obj, string value)
        {
            obj.SetValue(PasswordProperty, value);
        }

        private static void OnPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is PasswordBox passwordBox)
            {
                // A change raised by the box's own typing is not written back into the box.
                if (!_isValueSetFromTextBox)
                {
                    // Detached while assigning so the handler does not push the same value
                    // straight back.
                    passwordBox.PasswordChanged -= box_PasswordChanged;
                    passwordBox.Password = e.NewValue as string;
                    passwordBox.PasswordChanged += box_PasswordChanged;
                }
            }
        }

        /// <summary>
        /// Coercion runs for every value set or bound on a box, also for a null equal to the default,
        /// which raises no change callback, so each box gets its typing handler here.
        /// </summary>
        private static object OnCoercePassword(DependencyObject d, object baseValue)
        {
            if (d is PasswordBox passwordBox)
            {
                // Detached first so that a box never holds the handler twice.
                passwordBox.PasswordChanged -= box_PasswordChanged;
                passwordBox.PasswordChanged += box_PasswordChanged;
            }
            return baseValue;
        }

        private static bool _isValueSetFromTextBox = false;

        private static void box_PasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordBox fakePasswordBox = sender as PasswordBox;
            
            try
            {
                // Reset in finally so a throwing setter cannot leave model-to-box updates blocked.
                _isValueSetFromTextBox = true;
                SetPsw(fakePasswordBox, fakePasswordBox.Password);
            }
            finally
            {
                _isValueSetFromTextBox = false;
            }
        }
    }
}
