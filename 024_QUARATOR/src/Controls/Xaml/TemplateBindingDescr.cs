using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace QUARATOR.Controls.Xaml
{
    /// <summary>
    /// What a tree's data template shows for one type of object: the paths of the texts that a
    /// search looks in and, for a hierarchical template, the path of the children.
    /// </summary>
    public class TemplateBindingDescr
    {
        private readonly List<oneBindingDescr> m_BindingPathes = new List<oneBindingDescr>();

        /// <summary>Тип объекта, для которого задан шаблон</summary>
        public Type TargetType { get; set; }

        /// <summary>Путь к дочерним элементам (ItemsSource иерархического шаблона)</summary>
        public string ItemSourcePath { get; set; }

        public bool IsHierathical { get; set; }

        /// <summary>Пути к отображаемым значениям объекта</summary>
        public IEnumerable<oneBindingDescr> BindingPathes
        {
            get { return m_BindingPathes; }
        }

        /// <summary>
        /// Adds a path; an empty one or one already added is skipped.
        /// </summary>
        public void AddPath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                return;
            path = path.Trim();
            if (m_BindingPathes.Exists(p => p.Path == path))
                return;
            m_BindingPathes.Add(new oneBindingDescr(path));
        }

        public void AddPathes(IEnumerable<string> pathes)
        {
            foreach (string path in pathes)
                AddPath(path);
        }

        /// <summary>
        /// One path of properties separated by dots, read from an object.
        /// </summary>
        public class oneBindingDescr
        {
            public oneBindingDescr(string path)
            {
                Path = path;
            }

            public string Path { get; private set; }

            /// <summary>
            /// The value at the path in the object, or null when a property on the way is missing
            /// or null.
            /// </summary>
            public object GetProperty(object source)
            {
                object value = source;
                foreach (string name in Path.Split('.'))
                {
                    if (value == null)
                        return null;
                    PropertyDescriptor property = TypeDescriptor.GetProperties(value)[name];
                    if (property == null)
                        return null;
                    value = property.GetValue(value);
                }
                return value;
            }
        }
    }
}
