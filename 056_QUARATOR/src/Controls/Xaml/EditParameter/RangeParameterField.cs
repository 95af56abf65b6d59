/*
 * Edits a range given by two CydaLixParameter bounds, with captions that default to "от" and "до"
 * and one check flag per bound. Each flag change is mirrored into the
 * RParameterAdapter.IsCheckedProperty value on this control. That value turns true as soon as
 * either bound is checked and false only once both are cleared. The number and date subclasses
 * change nothing but the default style key, so each gets its own template from the theme.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Collection.Builder;
using QUARATOR.Common;

namespace QUARATOR.Controls.Xaml.EditParameter
{
    public class RRangeParameterField : Control
    {
        public static readonly DependencyProperty Parameter1Property =
                DependencyProperty.Register("Parameter1", typeof(CydaLixParameter), typeof(RRangeParameterField), new UIPropertyMetadata(null));

        public static readonly DependencyProperty Parameter2Property =
                DependencyProperty.Register("Parameter2", typeof(CydaLixParameter), typeof(RRangeParameterField), new UIPropertyMetadata(null));

        public static readonly DependencyProperty Text1Property =
                DependencyProperty.Register("Text1", typeof(string), typeof(RRangeParameterField), new UIPropertyMetadata("от"));

        public static readonly DependencyProperty Text2Property =
                DependencyProperty.Register("Text2", typeof(string), typeof(RRangeParameterField), new UIPropertyMetadata("до"));

        /// <summary>
        /// Changing this flag runs OnIsChecked1Changed, which keeps the shared RParameterAdapter
        /// flag in step with both bounds.
        /// </summary>
        public static readonly DependencyProperty IsChecked1Property =
                DependencyProperty.Register("IsChecked1", typeof(bool), typeof(RRangeParameterField), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnIsChecked1Changed)));

        public static readonly DependencyProperty IsChecked2Property =
                DependencyProperty.Register("IsChecked2", typeof(bool), typeof(RRangeParameterField), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnIsChecked2Changed)));


        public CydaLixParameter Parameter1
        {
            get { return (CydaLixParameter)GetValue(Parameter1Property); }
            set { SetValue(Parameter1Property, value); }
        }

        public CydaLixParameter Parameter2
        {
            get { return (CydaLixParameter)GetValue(Parameter2Property); }
            set { SetValue(Parameter2Property, value); }
        }

        public string Text1
        {
            get { return (string)GetValue(Text1Property); }
            set { SetValue(Text1Property, value); }
        }

        public string Text2
        {
            get { return (string)GetValue(Text2Property); }
            set { SetValue(Text2Property, value); }
        }

        public bool IsChecked1
        {
            get { return (bool)GetValue(IsChecked1Property); }
            set { SetValue(IsChecked1Property, value); }
        }

        public bool IsChecked2
        {
            get { return (bool)GetValue(IsChecked2Property); }
            set { SetValue(IsChecked2Property, value); }
        }


        /// <summary>
        /// Checking the first bound sets the adapter flag true and returns. Unchecking it resets
        /// the flag only when the second bound is also unchecked. For example, with both checked,
        /// clearing the first leaves the flag true.
        /// </summary>
        private static void OnIsChecked1Changed(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            RRangeParameterField ctrl = dependencyObject as RRangeParameterField;
            if ((bool)e.NewValue)
            {
                ctrl.SetValue(RParameterAdapter.IsCheckedProperty, true);
                return;
            }
            if (!ctrl.IsChecked2)
            {
                ctrl.SetValue(RParameterAdapter.IsCheckedProperty, false);
            }
        }

        /// <summary>
        /// Mirror of OnIsChecked1Changed for the second bound, so the order in which the two are
        /// cleared does not matter.
        /// </summary>
        private static void OnIsChecked2Changed(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            RRangeParameterField ctrl = dependencyObject as RRangeParameterField;
            if ((bool)e.NewValue)
            {
                ctrl.SetValue(RParameterAdapter.IsCheckedProperty, true);
                return;
            }
            if (!ctrl.IsChecked1)
            {
                ctrl.SetValue(RParameterAdapter.IsCheckedProperty, false);
            }
        }

        /// <summary>
        /// With Changed false, both bounds are unchecked and the callbacks set the adapter flag
        /// false. With Changed true, nothing is touched.
        /// </summary>
        public void SetParametersVaules(bool Changed)
        {
            if (Changed)
            {
                return;
            }
            IsChecked1 = false;
            IsChecked2 = false;
        }
    }


    public class RNumberRangeParameterField : RRangeParameterField
    {
        static RNumberRangeParameterField()
        {
            // Points the default style key at this subclass, so WPF looks up a style keyed by
            // RNumberRangeParameterField rather than the base type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RNumberRangeParameterField), new FrameworkPropertyMetadata(typeof(RNumberRangeParameterField)));
        }
    }

    public class RDateRangeParameterField : RRangeParameterField
    {
        static RDateRangeParameterField()
        {
            // Same override for dates, so this subclass is styled separately from the number
            // range.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RDateRangeParameterField), new FrameworkPropertyMetadata(typeof(RDateRangeParameterField)));
        }
    }
}
