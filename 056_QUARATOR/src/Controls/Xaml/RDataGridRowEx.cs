using System;
using System.Windows;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Data;

namespace QUARATOR.Controls.Xaml
{
    /// <summary>
    /// Row type that clears ValidatesOnNotifyDataError on every BindingGroup assigned to it.
    /// </summary>
    public class RDataGridRowEx : DataGridRow
    {
        /// <summary>
        /// Вызов Set-метода свойства BindingGroup приводит к установке свойства ValidatesOnNotifyDataError = true
        /// Выполнение Set-метода свойства "DataGridRow.BindingGroupProperty" приводит к выполнению метода "BindingGroup.Grow", который 
        /// проверяет свойство "ValidatesOnNotifyDataError" - Bugs в программе
        /// Для решения проблемы  есть 2-а варианта:
        /// 1. НЕ ВЫПОЛНЯТЬ Grow
        /// 2. Вручную (через рефлексию), устанавливать свойство BindingGroup ValidatesOnNotifyDataError = false - ВЫБРАЛИ
        /// </summary>
        private static PropertyInfo g_piValidatesOnNotifyDataError;

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // Only a change of the row's BindingGroup is handled; a null new value is ignored.
            if (e.Property == DataGridRow.BindingGroupProperty)
            {
                BindingGroup bg = (BindingGroup)e.NewValue;
                if (bg != null)
                {
                    // determine (dynamically) if ValidatesOnNotifyDataError exists
                    if (g_piValidatesOnNotifyDataError == null)
                    {
                        // The lookup runs once and is cached for all rows; if the property is
                        // absent the field stays null and the lookup is repeated on later changes.
                        Type tBindingGroup = bg.GetType();
                        g_piValidatesOnNotifyDataError = tBindingGroup.GetProperty("ValidatesOnNotifyDataError");
                    }

                    // use value
                    if (g_piValidatesOnNotifyDataError != null)
                    {
                        // Runs after base.OnPropertyChanged, so the group already set on the row
                        // gets the flag switched off.
                        g_piValidatesOnNotifyDataError.SetValue(bg, false, null);
                    }
                }
            }
        }
    }
}
