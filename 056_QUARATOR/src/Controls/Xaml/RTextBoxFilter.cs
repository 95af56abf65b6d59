/*
 * A text-box filter field for one parameter. SetParameter loads the parameter's values, joins them
 * with commas and shows '%' as '*'; GetParameter reverses this, splitting on commas, mapping '*'
 * back to '%' and parsing each piece by parameter type. Each edit is checked piece by piece,
 * invalid input is undone, and the accepted text is pushed onto UndoValues. OnApplyTemplate must
 * run before the text box is used; SetParameter applies the template itself when needed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using QUARATOR.Business.TypeManager;
using QUARATOR.Collection;

namespace QUARATOR.Controls.Xaml
{
    public class RTextBoxFilter : OneParametrField
    {
        /// <summary>
        /// Defaults to keySweep.None.
        /// </summary>
        public static readonly DependencyProperty KeySweepProperty = DependencyProperty.Register("KeySweep", typeof(keySweep), typeof(RTextBoxFilter), new UIPropertyMetadata(keySweep.None));
        public keySweep KeySweep
        {
            get
            {
                return (keySweep)GetValue(KeySweepProperty);
            }
            set
            {
                SetValue(KeySweepProperty, value);
            }
        }

        /// <summary>
        /// Makes the control use the default style keyed by its own type, which holds the PART_Box
        /// template.
        /// </summary>
        static RTextBoxFilter()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RTextBoxFilter), new FrameworkPropertyMetadata(typeof(RTextBoxFilter)));
        }

        public RTextBox textBox;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.textBlock = GetTemplateChild("PART_textBlock") as TextBlock;
            this.textBox = GetTemplateChild("PART_Box") as RTextBox;

            if (this.textBox == null && this.textBox == null)
            {
                MessageBox.Show("В шаблоне не найден TextBox PART_Box.\nBозможна не корректная работа");
            }

            this.textBox.TextChanged += new TextChangedEventHandler(textBox_TextChanged);

            // Starts with the disabled look until text is typed or SetParameter finds values.
            setDisabled();
        }

        void textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Value is updated before any check, so it follows the raw text even without metadata.
            this.Value = textBox.Text;

            if (ParameterMetaData == null)
            {
                return;
            }

            if (String.IsNullOrEmpty(textBox.Text))
            {
                setDisabled();
                return;
            }

            int position = textBox.SelectionStart;

            String inputString = textBox.Text;
            String[] splitedList;
            // A single-value parameter treats commas as part of the value rather than as
            // separators.
            if (ParameterMetaData.OnlyOneValue)
            {
                splitedList = new String[1] { inputString };
            }
            else
            {
                splitedList = inputString.Split(',');
            }

            // For example, "1,x,3" on a multi-value parameter splits into "1", "x" and "3"; if "x"
            // fails CheckValue, _Undo runs once for it, and once more for each other failing
            // piece.
            for (int i = 0; i < splitedList.Length; i++)
            {
                // Если значение невалидное, то происходит Undo.
                // Логика такова, что любое невалидное значение
                // можно сразу отбросить и перейти к другому.
                if (!CheckValue(splitedList[i]))
                {
                    _Undo(textBox);
                }
            }

            // Undo can shorten the text, so the caret is put back where it was but clamped to the
            // new length: position 5 with text now 3 long puts it at 3.
            if (textBox.Text.Length > position)
            {
                textBox.SelectionStart = position;
            }
            else
            {
                textBox.SelectionStart = textBox.Text.Length;
            }

            // Only text that has been through validation is recorded for later undo.
            UndoValues.Add(textBox.Text);
            setEnabled();
        }
        
        protected override void setEnabled()
        {
            base.setEnabled();
            // Adds the background brush to the base enabled look, so textBox must already exist.
            textBox.Background = EnabledBrush;
        }

        protected override void setDisabled()
        {
            base.setDisabled();
            textBox.Background = DisabledBrush;
        }

        public override void SetParameter(CYDALIXCollection SQLCollection)
        {
            base.SetParameter(SQLCollection);
            if (textBox == null)
            {
                // Builds the template so that textBox exists before the enabled or disabled look
                // is set below.
                ApplyTemplate();
            }
            if (ParameterMetaData != null)
            {
                string val = String.Empty;
                // Values ["a%", "b"] become "a,b"-style text: "a*,b".
                foreach (var item in this.Values)
                {
                    if (!String.IsNullOrEmpty(val))
                    {
                        val += ",";
                    }
                    val += item.ToString();
                }
                this.Value = val.Replace('%', '*');
            }

            if (this.ParameterV == null)
            {
                setDisabled();
            }
            else
            {
                // The field is enabled only when the parameter holds at least one value.
                if (this.ParameterV.Values.Count > 0)
                {
                    setEnabled();
                }
                else
                {
                    setDisabled();
                }
                
            }
        }

        public override void GetParameter()
        {
            // A disabled field returns before clearing, so Values keeps its previous contents.
            if (!IsEnabled) return;
            Values.Clear();
            if (checkBox == null)
            {
                ApplyTemplate();
            }
            // When the checkbox is unchecked, Values stays empty when it reaches
            // base.GetParameter.
            if (checkBox.IsChecked.Value)
            {
                if (ParameterMetaData.OnlyOneValue)
                {
                    Values.Add(Value.ToString().Replace('*', '%'));
                }
                else
                {
                    // For a Number parameter, "1,x" adds only 1.0, because pieces that don't parse
                    // are dropped. A String parameter keeps every piece.
                    String[] splitText = Value.ToString().Replace('*', '%').Split(',');
                    foreach (String currVal in splitText)
                    {
                        if (ParameterMetaData.ParameterType == RPrimitiveTypes.String)
                        {
                            Values.Add(currVal);

                        }
                        if (ParameterMetaData.ParameterType == RPrimitiveTypes.Number)
                        {
                            double tempD;
                            if (double.TryParse(currVal, out tempD))
                            {
                                Values.Add(tempD);
                            }
                        }
                        if (ParameterMetaData.ParameterType == RPrimitiveTypes.Date)
                        {
                            DateTime tempDate;
                            if (DateTime.TryParse(currVal, out tempDate))
                            {
                                Values.Add(tempDate);
                            }
                        }
                    }
                }
            }
            base.GetParameter();
        }
        
        public override void Dispose()
        {
            if (this.textBox != null)
            {
                // Removing with a new delegate instance works because delegates compare equal by
                // target and method.
                this.textBox.TextChanged -= new TextChangedEventHandler(textBox_TextChanged);
                this.textBox = null;
            }
            base.Dispose();
        }
    }
}
