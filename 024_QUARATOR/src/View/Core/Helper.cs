using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace QUARATOR.View.Core
{
    /// <summary>
    /// Searches of the visual and logical trees, and helpers for the styles that the user settings
    /// save.
    /// </summary>
    public static partial class Helper
    {
        #region Visual and logical trees

        /// <summary>Возвращает XAML текст элемента</summary>
        public static string GetXAMLText(object element)
        {
            return element == null ? string.Empty : XamlWriter.Save(element);
        }

        /// <summary>
        /// The nearest ancestor of type T in the visual tree, or null.
        /// </summary>
        public static T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject parent = GetVisualParent(child);
            while (parent != null && !(parent is T))
                parent = GetVisualParent(parent);
            return parent as T;
        }

        /// <summary>
        /// The nearest ancestor of type T, following the visual parent and, where there is none,
        /// the logical parent.
        /// </summary>
        public static T GetParent<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject parent = GetAnyParent(child);
            while (parent != null && !(parent is T))
                parent = GetAnyParent(parent);
            return parent as T;
        }

        /// <summary>
        /// All framework element ancestors, the nearest first.
        /// </summary>
        public static List<FrameworkElement> GetAllParent(DependencyObject child)
        {
            List<FrameworkElement> result = new List<FrameworkElement>();
            for (DependencyObject parent = GetAnyParent(child); parent != null; parent = GetAnyParent(parent))
            {
                FrameworkElement element = parent as FrameworkElement;
                if (element != null)
                    result.Add(element);
            }
            return result;
        }

        /// <summary>
        /// The first visual descendant of type T (depth first), or null.
        /// </summary>
        public static T GetVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null || !(parent is System.Windows.Media.Visual || parent is Visual3D))
                return null;
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                T result = child as T ?? GetVisualChild<T>(child);
                if (result != null)
                    return result;
            }
            return null;
        }

        /// <summary>
        /// All visual descendants of type T, parents before their children. With stopAtFound the
        /// descendants of a found element are not searched.
        /// </summary>
        public static List<T> GetAllVisualChildrenList<T>(DependencyObject parent, bool stopAtFound) where T : DependencyObject
        {
            List<T> result = new List<T>();
            CollectVisualChildren(parent, stopAtFound, result);
            return result;
        }

        /// <summary>
        /// All framework elements below the element in the visual tree.
        /// </summary>
        public static List<FrameworkElement> GetAllVisualChildren(DependencyObject parent)
        {
            return GetAllVisualChildrenList<FrameworkElement>(parent, false);
        }

        /// <summary>
        /// The first descendant of type T, searched in the logical tree and then in the visual tree
        /// (an element that is not shown yet has only the logical one), or null.
        /// </summary>
        public static T FindFirstChildElement<T>(DependencyObject parent) where T : DependencyObject
        {
            return FindChildElements<T>(parent).FirstOrDefault();
        }

        /// <summary>
        /// All descendants of type T in the logical and the visual tree, each once.
        /// </summary>
        public static List<T> FindChildElements<T>(DependencyObject root) where T : DependencyObject
        {
            List<T> result = new List<T>();
            if (root == null)
                return result;
            HashSet<DependencyObject> visited = new HashSet<DependencyObject>();
            Queue<DependencyObject> queue = new Queue<DependencyObject>();
            visited.Add(root);
            queue.Enqueue(root);
            while (queue.Count > 0)
            {
                DependencyObject current = queue.Dequeue();
                foreach (DependencyObject child in GetChildren(current))
                {
                    if (!visited.Add(child))
                        continue;
                    T found = child as T;
                    if (found != null)
                        result.Add(found);
                    queue.Enqueue(child);
                }
            }
            return result;
        }

        /// <summary>
        /// The item containers of an items control that are of type T (containers that are not
        /// generated yet are skipped).
        /// </summary>
        public static List<T> getItems<T>(ItemsControl itemsControl) where T : DependencyObject
        {
            List<T> result = new List<T>();
            if (itemsControl == null)
                return result;
            foreach (object item in itemsControl.Items)
            {
                T container = (item as T) ?? itemsControl.ItemContainerGenerator.ContainerFromItem(item) as T;
                if (container != null)
                    result.Add(container);
            }
            return result;
        }

        /// <summary>
        /// The text shown by a text block or typed in a text box.
        /// </summary>
        public static string GetPlainText(FrameworkElement element)
        {
            TextBlock textBlock = element as TextBlock;
            if (textBlock != null)
            {
                if (!string.IsNullOrEmpty(textBlock.Text) || textBlock.Inlines.Count == 0)
                    return textBlock.Text;
                return new TextRange(textBlock.ContentStart, textBlock.ContentEnd).Text;
            }
            TextBox textBox = element as TextBox;
            return textBox != null ? textBox.Text : string.Empty;
        }

        /// <summary>
        /// A database null becomes null; any other value is returned as it is.
        /// </summary>
        public static object toNullable(object value)
        {
            return value is DBNull ? null : value;
        }

        private static DependencyObject GetVisualParent(DependencyObject child)
        {
            if (child == null || !(child is System.Windows.Media.Visual || child is Visual3D))
                return null;
            return VisualTreeHelper.GetParent(child);
        }

        private static DependencyObject GetAnyParent(DependencyObject child)
        {
            if (child == null)
                return null;
            DependencyObject parent = GetVisualParent(child);
            if (parent == null)
                parent = LogicalTreeHelper.GetParent(child);
            if (parent == null)
            {
                FrameworkContentElement contentElement = child as FrameworkContentElement;
                if (contentElement != null)
                    parent = contentElement.Parent;
            }
            return parent;
        }

        private static IEnumerable<DependencyObject> GetChildren(DependencyObject parent)
        {
            foreach (object child in LogicalTreeHelper.GetChildren(parent))
            {
                DependencyObject d = child as DependencyObject;
                if (d != null)
                    yield return d;
            }
            if (parent is System.Windows.Media.Visual || parent is Visual3D)
            {
                int count = VisualTreeHelper.GetChildrenCount(parent);
                for (int i = 0; i < count; i++)
                    yield return VisualTreeHelper.GetChild(parent, i);
            }
        }

        private static void CollectVisualChildren<T>(DependencyObject parent, bool stopAtFound, List<T> result) where T : DependencyObject
        {
            if (parent == null || !(parent is System.Windows.Media.Visual || parent is Visual3D))
                return;
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                T found = child as T;
                if (found != null)
                {
                    result.Add(found);
                    if (stopAtFound)
                        continue;
                }
                CollectVisualChildren(child, stopAtFound, result);
            }
        }

        #endregion

        #region Styles and flags

        /// <summary>
        /// The value (0 or 1) of the bit at the given position.
        /// </summary>
        public static int GetBit(int flags, int bit)
        {
            return (flags >> bit) & 1;
        }

        public static void SetBit(ref int flags, int bit, bool value)
        {
            if (value)
                flags |= 1 << bit;
            else
                flags &= ~(1 << bit);
        }

        /// <summary>
        /// Gives the element the style; a style for another type is not applied.
        /// </summary>
        public static void SetStyle(FrameworkElement element, Style style)
        {
            if (element == null)
                return;
            if (style != null && style.TargetType != null && !style.TargetType.IsInstanceOfType(element))
                return;
            element.Style = style;
        }

        /// <summary>
        /// A setter that holds the element's current value of the named dependency property, or
        /// null when the element has no such property.
        /// </summary>
        public static Setter ReadSeter(FrameworkElement element, string propertyName)
        {
            DependencyProperty property = FindDependencyProperty(element, propertyName);
            if (property == null)
                return null;
            return new Setter(property, element.GetValue(property));
        }

        /// <summary>
        /// The style's setter of the named property, or null.
        /// </summary>
        public static Setter FindSetter(Style style, string propertyName)
        {
            if (style == null)
                return null;
            return style.Setters.OfType<Setter>().FirstOrDefault(s => s.Property != null && s.Property.Name == propertyName);
        }

        /// <summary>
        /// The dependency property of the element's type (or its base types) with the given name,
        /// or null.
        /// </summary>
        public static DependencyProperty FindDependencyProperty(DependencyObject element, string propertyName)
        {
            if (element == null)
                return null;
            FieldInfo field = FindInFieldList(getAllStaticFields(element.GetType()), propertyName);
            return field == null ? null : field.GetValue(null) as DependencyProperty;
        }

        /// <summary>
        /// The field that holds the dependency property of the given name ("NameProperty").
        /// </summary>
        public static FieldInfo FindInFieldList(List<FieldInfo> fields, string propertyName)
        {
            if (fields == null)
                return null;
            string fieldName = propertyName + "Property";
            return fields.FirstOrDefault(f => f.Name == fieldName && typeof(DependencyProperty).IsAssignableFrom(f.FieldType));
        }

        /// <summary>
        /// The public static fields of the type and of its base types.
        /// </summary>
        public static List<FieldInfo> getAllStaticFields(Type type)
        {
            List<FieldInfo> result = new List<FieldInfo>();
            for (Type t = type; t != null; t = t.BaseType)
                result.AddRange(t.GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly));
            return result;
        }

        /// <summary>
        /// Compares two values, also when they are of different types but show the same text (a
        /// value from saved settings against the element's own value).
        /// </summary>
        public static bool IsEquals(object first, object second)
        {
            if (first == null || second == null)
                return first == null && second == null;
            if (first.Equals(second))
                return true;
            return string.Equals(first.ToString(), second.ToString(), StringComparison.Ordinal);
        }

        #endregion
    }
}
