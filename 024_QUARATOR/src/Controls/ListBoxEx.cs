/*
 * Adds a bindable SelectedValues list to ListBox and maps in both directions between selected
 * items and their values. Setting the list finds the item for each value through the non-public
 * Selector.FindItemWithValue and selects those items. A selection change turns each selected item
 * back into a value through the non-public value binding and writes a new list into the property.
 * The m_DisablePropertyProcessing flag stops each direction from triggering the other. Values that
 * cannot be matched yet are kept and reapplied after the item collection changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Threading;

namespace QUARATOR.Controls
{
    public class ListBoxEx : ListBox
    {
        private delegate void SetSelectedItemsHandler(IList items);

        public static readonly DependencyProperty SelectedValuesProperty;
        private static MethodInfo m_FindItemWithValueMethodInfo;
        /// <summary>
        /// True while either direction is updating; a change that arrives during that time is
        /// ignored rather than processed again.
        /// </summary>
        private bool m_DisablePropertyProcessing;
        /// <summary>
        /// Values that could not all be matched to items yet; applied again when the items change.
        /// </summary>
        private IList m_PendingValues;

        static ListBoxEx()
        {
            // Binds two-way by default, so a plain binding in markup receives the list built in
            // OnSelectionChanged.
            SelectedValuesProperty = DependencyProperty.Register("SelectedValues", typeof(IList), typeof(ListBoxEx),
                new FrameworkPropertyMetadata(
                    null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedValuesChanged));
        }

        public IList SelectedValues
        {
            get { return (IList)GetValue(SelectedValuesProperty); }
            set { SetValue(SelectedValuesProperty, value); }
        }

        private static void OnSelectedValuesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tb = d as ListBoxEx;
            if (tb != null) tb.SetSelectedValues((IList)e.NewValue);
        }
        private object FindItemWithValue(object value)
        {
            // The reflected method is looked up once and kept in a static field shared by all
            // instances. If it is not found, every call throws.
            if (m_FindItemWithValueMethodInfo == null)
            {
                // Определяем метод, который скрыт в классе Selector
                Type t = typeof(Selector);
                m_FindItemWithValueMethodInfo = t.GetMethod("FindItemWithValue", BindingFlags.Instance | BindingFlags.NonPublic);
            }
            if (m_FindItemWithValueMethodInfo == null)
            {
                throw new InvalidOperationException("В классе System.Windows.Controls.Primitives.Selector не найден метод FindItemWithValue");
            }
            return m_FindItemWithValueMethodInfo.Invoke(this, new object[] { value });
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (!m_DisablePropertyProcessing)
            {
                try
                {
                    this.m_DisablePropertyProcessing = true;

                    List<object> newValues = new List<object>();
                    foreach (object item in this.SelectedItems)
                    {
                        // Items whose value comes back null are left out of the list.
                        object value = GetValueForItem(item);
                        if (value != null)
                        {
                            newValues.Add(value);
                        }
                    }

                    // A new list is created each time, so the property sees a new value and
                    // bindings update. This raises OnSelectedValuesChanged, which skips the
                    // selection work because the flag is set but still clears m_PendingValues.
                    this.SetValue(SelectedValuesProperty, newValues);
                }
                finally
                {
                    this.m_DisablePropertyProcessing = false;
                }
            }
        }

        private object GetValueForItem(object item)
        {
            object result = DependencyProperty.UnsetValue;
            if (item != null)
            {
                Type t = typeof(Selector);
                MethodInfo method = t.GetMethod("PrepareItemValueBinding", BindingFlags.Instance | BindingFlags.NonPublic);
                BindingExpression bindingExpression = (BindingExpression)method.Invoke(this, new object[] { item });
                // Without SelectedValuePath the item itself is the value. If the prepared binding
                // has a path of its own, null is returned instead, and OnSelectionChanged skips
                // that item.
                if (string.IsNullOrEmpty(this.SelectedValuePath))
                {
                    if (string.IsNullOrEmpty(bindingExpression.ParentBinding.Path.Path))
                    {
                        result = item;
                    }
                    else
                    {
                        result = null;
                    }
                }
                else
                {
                    Type activateOwnerType = typeof(System.Windows.Data.BindingExpression);
                    // The binding is activated against the item only long enough to read its
                    // current Value, then deactivated again.
                    MethodInfo activateMethod = activateOwnerType.GetMethod("Activate", BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[] { typeof(object) }, null);
                    activateMethod.Invoke(bindingExpression, new object[] { item });
                    Type valueOwnerType = typeof(System.Windows.Data.BindingExpressionBase);
                    PropertyInfo propertyInfo = valueOwnerType.GetProperty("Value", BindingFlags.Instance | BindingFlags.NonPublic);
                    object val = propertyInfo.GetValue(bindingExpression, null);
                    Type deactivateOwnerType = typeof(System.Windows.Data.BindingExpression);
                    MethodInfo deactivateMethod = deactivateOwnerType.GetMethod("Deactivate", BindingFlags.Instance | BindingFlags.NonPublic);
                    deactivateMethod.Invoke(bindingExpression, null);
                    result = val;
                }
            }
            return result;
        }

        private void SetSelectedValues(IList newItems)
        {
            bool hasUnmatchedValue = false;
            if (!this.m_DisablePropertyProcessing)
            {
                try
                {
                    this.m_DisablePropertyProcessing = true;
                    // Clearing first makes the new list replace the selection instead of adding to
                    // it. Single mode clears through SelectedItem, the other modes through
                    // SelectedItems.
                    if (object.Equals(this.SelectionMode, SelectionMode.Single))
                    {
                        this.SelectedItem = null;
                    }
                    else
                    {
                        this.SelectedItems.Clear();
                    }
                    if (newItems != null)
                    {
                        List<object> itemsToSelect = new List<object>(newItems.Count);
                        foreach (object current in newItems)
                        {
                            // Null entries are skipped; they neither select anything nor count as
                            // unmatched.
                            if (current != null)
                            {
                                object item = this.FindItemWithValue(current);
                                if (item != null && item != DependencyProperty.UnsetValue)
                                {
                                    itemsToSelect.Add(item);
                                }
                                else
                                {
                                    // A value with no matching item (e.g. items not yet loaded)
                                    // stops the loop; the values are retried when the items change.
                                    hasUnmatchedValue = true;
                                    break;
                                }
                            }
                        }
                        // Items matched before an unmatched value are still selected. With values
                        // A, B and C where B has no item yet, only A's item is selected until the
                        // retry.
                        if (itemsToSelect.Count > 0)
                        {
                            this.SetSelectedItems(itemsToSelect);
                        }
                    }
                }
                finally
                {
                    this.m_DisablePropertyProcessing = false;
                }
            }
            // Keeps the list for a retry at Background priority once the items change.
            this.m_PendingValues = hasUnmatchedValue ? newItems : null;
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            if (this.m_PendingValues != null)
            {
                // The retry is queued at Background priority and checks the pending list again.
                // Another call to SetSelectedValues may have cleared it before the queued action
                // runs.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    if (this.m_PendingValues != null)
                    {
                        this.SetSelectedValues(this.m_PendingValues);
                    }
                }));
            }
        }
    }
}
