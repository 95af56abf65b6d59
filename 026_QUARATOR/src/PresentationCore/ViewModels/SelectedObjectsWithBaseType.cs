using System;
using System.Collections.Generic;
using System.Windows.Data;

namespace QUARATOR.PresentationCore.ViewModels
{
    using QUARATOR.ViewModel.Core;
    using QUARATOR.Business.Core;

    /// <summary>
    /// Тип данных представляющий выбранные объекты в визуальных компонентах,
    /// со ссылкой на идентификатор базового типа, с которого запускается конструктор.
    /// </summary>
    public class SelectedObjectsWithBaseType
    {
        /// <summary>
        /// 0 means no constructor base type, so the menu falls back to the type of the selected
        /// objects.
        /// </summary>
        private decimal m_BaseTypeID;
        private object m_SelectedObjects;

        public SelectedObjectsWithBaseType()
        {
            //по умолчанию 0 т.к. при запуске переходов не использующих конструктор этот параметр пуст, тем самым используется старая логика.
            m_BaseTypeID = 0;
        }
        public decimal BaseTypeID
        {
            get { return m_BaseTypeID; }
            set { m_BaseTypeID = value; }
        }

        public object SelectedObjects
        {
            get { return m_SelectedObjects; }
            set { m_SelectedObjects = value; }
        }
    }

    /// <summary>
    /// Конвертор для преобразования выбранных объектов в SelectedObjectsWithBaseType используется в сложном биндинге для контекстного меню.
    /// </summary>
    public class ComplexSelObjectsWithBaseTypeIDConverter : IMultiValueConverter
    {
        /// <summary>
        /// Merges the bound values: selection-like values become SelectedObjects and numeric or
        /// text values become BaseTypeID; if several match, the last one wins.
        /// </summary>
        public object Convert(object[] values, Type targetType,
                              object parameter, System.Globalization.CultureInfo culture)
        {
            SelectedObjectsWithBaseType selObjWithBaseTypeID = new SelectedObjectsWithBaseType();
            foreach (var val in values)
            {
                // Checks the selection types first, so a string never counts as a selection even
                // though it is enumerable.
                if (val is IViewModelMenuItem || val is IObject || val is IEnumerable<object> || val is IEnumerable<RBaseVisualViewModelTreeItem>)
                {
                    selObjWithBaseTypeID.SelectedObjects = val;
                }
                else if (val is decimal || val is string || val is int)
                {
                    // A non-numeric string throws FormatException here; the value is parsed with
                    // the current thread culture, not the culture argument.
                    selObjWithBaseTypeID.BaseTypeID = decimal.Parse(val.ToString());
                }
            }

            return selObjWithBaseTypeID;
        }

        public object[] ConvertBack(object value, Type[] targetTypes,
                                    object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only; bindings must not write back.
            throw new NotImplementedException();
        }
    }
}
