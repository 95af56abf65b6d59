/*
 * A WPF control whose decimal Value defaults to 0 and binds two-way. A coercion callback clamps
 * Value to the bounds, which default to 0 and 100, and changing either bound runs that coercion
 * again.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace QUARATOR.Controls
{
    /// <summary>
    /// Поле ввода числа. The value is kept between Minimum and Maximum.
    /// </summary>
    public class NumericUpDown : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(decimal), typeof(NumericUpDown),
            new FrameworkPropertyMetadata(0m, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, null, CoerceValue));

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(decimal), typeof(NumericUpDown),
            new PropertyMetadata(0m, OnRangeChanged));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(decimal), typeof(NumericUpDown),
            new PropertyMetadata(100m, OnRangeChanged));

        public decimal Value
        {
            get { return (decimal)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public decimal Minimum
        {
            get { return (decimal)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public decimal Maximum
        {
            get { return (decimal)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        private static object CoerceValue(DependencyObject d, object value)
        {
            NumericUpDown control = (NumericUpDown)d;
            // The upper bound is applied first, then the lower. With bounds 0 and 100, 150 gives
            // 100 and -5 gives 0. If Minimum exceeds Maximum, Minimum wins: with bounds 10 and 5,
            // 7 becomes 10.
            return Math.Max(control.Minimum, Math.Min(control.Maximum, (decimal)value));
        }

        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // WPF coerces again from the value last set. A Value of 150 shown as 100 therefore
            // becomes 150 once Maximum is raised to 200.
            d.CoerceValue(ValueProperty);
        }
    }
}
