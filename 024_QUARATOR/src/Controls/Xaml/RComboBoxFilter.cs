/*
 * Wraps a template combo box as a one-parameter filter field. It fills the list from the
 * parameter's possible values, selects rows whose ID column matches the stored values, and writes
 * the selected row's ID back when the field's check box is ticked. The template must supply a part
 * named PART_Box. SetParameter and GetParameter apply the template themselves when the field they
 * need is still null. Choosing an item switches the box to the enabled background, and Dispose
 * detaches that handler.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using QUARATOR.Business.TypeManager;
using QUARATOR.Collection;
using System.Collections;
using System.Data;

namespace QUARATOR.Controls.Xaml
{
    public class RComboBoxFilter:OneParametrField
    {
        static RComboBoxFilter()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RComboBoxFilter), new FrameworkPropertyMetadata(typeof(RComboBoxFilter)));
        }
        // Может быть установлен по умолчанию в xaml-файле
        public bool IsEditable
        {
            get;
            set;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            СomboBox_ = GetTemplateChild("PART_Box") as RComboBox;
            СomboBox_.SelectionChanged += comboBox_SelectionChanged;
            // A freshly templated field shows the disabled background until an item is chosen or
            // SetParameter finds stored values.
            setDisabled();
        }
        private RComboBox comboBox;
        public RComboBox СomboBox_ 
        {
            get { return comboBox; }
            set { comboBox = value; }
        }
        private void comboBox_TextChanged(object sender, EventArgs e)
        {
            TextChanged((System.Windows.Controls.TextBox)sender);
        }
        private void comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            setEnabled();
        }

        protected override void setEnabled() 
        {
            base.setEnabled();
            comboBox.Background = EnabledBrush;
        }
        protected override void setDisabled() 
        {
            base.setDisabled();
            comboBox.Background = DisabledBrush;
        }

        public override void SetParameter(CYDALIXCollection SQLCollection)
        {
            base.SetParameter(SQLCollection);
            if (comboBox == null)
            {
                this.ApplyTemplate();
            }
            comboBox.ItemsSource = ((IHavePossibleValues)base.ParameterMetaData).PossibleValues;
            comboBox.SelectedItem = null;
            object rowID;
            // Each stored value is compared with every row by equality, by reference or by string
            // form, so 5 and "5" match. The break leaves only the row loop, so with several values
            // the last one that matches becomes the selection.
            foreach (object Value in base.Values)
            {
                foreach (DataRowView view in (IEnumerable)comboBox.Items)
                {
                    try
                    {
                        rowID = view[base.IDColumn];
                        if ((rowID.Equals(Value) || (rowID == Value)) || (rowID.ToString() == Value.ToString()))
                        {
                            comboBox.SelectedItem = view;
                            break;
                        }
                    }
                    catch (Exception e)
                    {
                        // A row that cannot be read is reported in a message box, and the search
                        // goes on with the next row.
                        MessageBox.Show("Ошибка установки SelectedItem параметра " + ParameterName + "\n" + e.Message);
                    }
                }
            }
            // The background follows whether ParameterV holds any values, not whether a row was
            // actually selected.
            if (ParameterV == null)
            {
                setDisabled();
            }
            else if (ParameterV.Values.Count > 0)
            {
                setEnabled();
            }
            else
            {
                setDisabled();
            }
        }

        public override void GetParameter()
        {
            if (checkBox == null)
            {
                this.ApplyTemplate();
            }
            if (checkBox.IsChecked.Value)
            {
                try
                {
                    // Values is cleared before the selected row is read. If nothing is selected,
                    // the failed read is swallowed and Values is left empty.
                    Values.Clear();
                    Values.Add(((DataRowView)comboBox.SelectedItem)[IDColumn]);
                }
                catch { }
            }
            base.GetParameter();
        }

        public override void Dispose()
        {
            if (comboBox != null)
            {
                comboBox.ItemsSource = null;
                СomboBox_.SelectionChanged -= comboBox_SelectionChanged;
                СomboBox_ = null;
            }
            base.Dispose();
        }

    }
}
