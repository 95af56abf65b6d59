/*
 * Shows one check box per non-zero named value of EnumType and keeps a long Value in step with
 * them. Changing EnumType rebuilds the boxes. Changing Value re-checks the boxes and raises
 * ValueChangedEvent. Toggling a box rebuilds Value from all checked boxes, which loops back
 * through the Value callback. A flag keeps the boxes' own events from writing Value while it is
 * being shown.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace QUARATOR.View.Core
{
    /// <summary>
    /// Edits a flags value as one check box per flag of EnumType; Value is the sum of the checked
    /// flags, and ValueChangedEvent is raised whenever it changes.
    /// </summary>
    public class REnumFlagView : ItemsControl
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(long), typeof(REnumFlagView),
                new FrameworkPropertyMetadata(0L, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));
        public static readonly DependencyProperty EnumTypeProperty =
            DependencyProperty.Register("EnumType", typeof(Type), typeof(REnumFlagView), new FrameworkPropertyMetadata(null, OnEnumTypeChanged));

        bool _updating;

        public event EventHandler ValueChangedEvent;

        public long Value
        {
            get { return (long)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>The enum whose named non-zero values are shown as flags.</summary>
        public Type EnumType
        {
            get { return (Type)GetValue(EnumTypeProperty); }
            set { SetValue(EnumTypeProperty, value); }
        }

        static void OnEnumTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            REnumFlagView view = (REnumFlagView)d;
            // Cleared first, so a null or non-enum type leaves an empty view.
            view.Items.Clear();
            Type type = e.NewValue as Type;
            if (type == null || !type.IsEnum)
                return;
            foreach (object flag in Enum.GetValues(type))
            {
                long flagValue = Convert.ToInt64(flag);
                // A zero member has no bits, and since (Value & 0) == 0 always holds, its box
                // would always be checked.
                if (flagValue == 0)
                    continue;
                // The flag value sits in Tag for ShowValue and FlagBox_Changed.
                CheckBox box = new CheckBox { Content = flag.ToString(), Tag = flagValue };
                box.Checked += view.FlagBox_Changed;
                box.Unchecked += view.FlagBox_Changed;
                view.Items.Add(box);
            }
            view.ShowValue();
        }

        static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            REnumFlagView view = (REnumFlagView)d;
            view.ShowValue();
            if (view.ValueChangedEvent != null)
                view.ValueChangedEvent(view, EventArgs.Empty);
        }

        /// <summary>Checks the boxes of the flags that Value holds.</summary>
        void ShowValue()
        {
            _updating = true;
            try
            {
                foreach (object item in Items)
                {
                    CheckBox box = item as CheckBox;
                    // A box is checked only when all its bits are set: with boxes 1, 2 and 3,
                    // Value 1 checks only the first, and Value 3 checks all three.
                    if (box != null)
                        box.IsChecked = (Value & (long)box.Tag) == (long)box.Tag;
                }
            }
            finally
            {
                _updating = false;
            }
        }

        void FlagBox_Changed(object sender, RoutedEventArgs e)
        {
            // Ignores box events raised while ShowValue sets IsChecked. Otherwise each box set
            // there would write a partial Value back before the rest are set.
            if (_updating)
                return;
            long value = 0;
            foreach (object item in Items)
            {
                CheckBox box = item as CheckBox;
                if (box != null && box.IsChecked == true)
                    value |= (long)box.Tag;
            }
            // Bits of Value that no box stands for are not kept: with Value 5 and boxes 1 and 2,
            // checking 2 makes Value 3.
            Value = value;
        }
    }
}
