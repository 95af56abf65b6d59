/*
 * A parameter field whose values are picked in a template list box named PART_Box, filled with the
 * parameter's possible values. SetParameter loads the rows, chooses Single or Extended selection
 * from OnlyOneValue, and preselects the rows whose IDColumn value matches an entry in Values.
 * GetParameter, when the field's check box is checked, writes the IDColumn of each selected row
 * back into Values before the base class handles it. The list background switches between
 * EnabledBrush and DisabledBrush according to whether the field holds values.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Business.TypeManager;
using QUARATOR.Collection;
using QUARATOR.Common;

namespace QUARATOR.Controls.Xaml {
    public class RListBoxFilter : OneParametrField {
        /// <summary>
        /// Set from the template in OnApplyTemplate and cleared in Dispose; the other overrides use
        /// it without a null check.
        /// </summary>
        public ListBox listBox;

        static RListBoxFilter()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RListBoxFilter),
                new FrameworkPropertyMetadata(typeof(RListBoxFilter)));
        }

        public override void OnApplyTemplate() {
            base.OnApplyTemplate();
            listBox = GetTemplateChild("PART_Box") as ListBox;
            if (listBox != null)
            {
                listBox.SelectionChanged +=
                    new SelectionChangedEventHandler(SelectionChanged);
                setDisabled();
            }
        }

        void SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            setEnabled();

        }

        /// <summary>
        /// The base runs first; when no row is selected, the background is left as it was.
        /// </summary>
        protected override void setEnabled()
        {
            base.setEnabled();
            if (listBox.SelectedItems.Count == 0) return;
            listBox.Background
                   = EnabledBrush;
        }

        protected override void setDisabled()
        {
            base.setDisabled();
            listBox.Background
               = DisabledBrush;

        }

        public override void SetParameter(CYDALIXCollection SQLCollection)
        {
            base.SetParameter(SQLCollection);
            if (ParameterMetaData == null) return;
            // Applying the template fills listBox; without a PART_Box part it stays null.
            if (listBox == null) ApplyTemplate();

            // The metadata must implement IHavePossibleValues, or the cast throws.
            listBox.ItemsSource = ((IHavePossibleValues)ParameterMetaData).PossibleValues;

            if (ParameterMetaData.OnlyOneValue)
               listBox.SelectionMode = System.Windows.Controls.SelectionMode.Single;
            else
               listBox.SelectionMode = System.Windows.Controls.SelectionMode.Extended;
            

            // The previous selection is cleared, so only rows matching the current Values end up
            // selected.
            if (listBox.SelectionMode != SelectionMode.Single)
            {
                listBox.SelectedItems.Clear();
            }
            else
            {
                listBox.SelectedItem = null;
            }
            foreach (var obj in Values)
            {
                foreach (var data in listBox.Items)
                {
                    // Rows are DataRowView, and IDColumn is compared by Equals or by string form,
                    // so 5 matches "5". In Single mode the break ends the row scan at the first
                    // match, and a later entry in Values replaces that selection.
                    var val = ((System.Data.DataRowView)data)[IDColumn];
                    if (val.Equals(obj) || val.ToString() == obj.ToString())
                    {
                        if (listBox.SelectionMode == SelectionMode.Single)
                        {
                            listBox.SelectedItem = data;
                            listBox.ScrollIntoView(data);
                            break;
                        }
                        else
                        {
                            listBox.SelectedItems.Add(data);
                            listBox.ScrollIntoView(data);
                        }
                    }
                }
            }
            if (ParameterV == null)
            {
                setDisabled();
                return;
            }
            // A present ParameterV with at least one value enables the field; an empty one
            // disables it.
            if (ParameterV.Values.Count > 0) setEnabled(); else setDisabled();
        }

        public override void GetParameter() {
            // Values are read from the list only while the check box is checked; a row without
            // IDColumn shows an error and is skipped.
            if (checkBox.IsChecked.Value)
            {
                Values.Clear();
                foreach (var obj in listBox.SelectedItems)
                {
                    try
                    {
                        Values.Add(((System.Data.DataRowView)obj)[IDColumn]);
                    }
                    catch (Exception)
                    {
                        REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка получения параметра \"" + ParameterName + "\" не найден  параметре нет  свойства =" + IDColumn + "\n Обычно это бывает если не правильно задан запрос на начитку значений параметра\n Идентификатор ->VALUE; Имя->NAME\n кроме этого обязательно заполнить текст бокс  \"Поле:\"->VALUE "));
                    }
                }
            }
            base.GetParameter();
            
        }

        public override void Dispose() {
            if (listBox != null)
            {
                // Clearing ItemsSource and detaching the handler releases the row data and this
                // control from the list box.
                listBox.ItemsSource = null;
                listBox.SelectionChanged -= new SelectionChangedEventHandler(SelectionChanged);
                listBox = null;
            }
            base.Dispose();
        }
    }
}
