using System;
using System.Collections.Generic;
using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager.Report
{
    /// <summary>
    /// Коллекция редактируемых объектов (RBaseViewObject): проверяет все объекты и собирает
    /// их ошибки и предупреждения.
    /// </summary>
    public class RBaseViewObjCollection<T> : RBaseObjectCollection<T> where T : RBaseViewObject
    {
        /// <summary>
        /// Коллекция заполняется; пока это так, объекты не сверяют свои поля с соседями.
        /// </summary>
        public bool IsLoading { get; protected set; }

        /// <summary>
        /// Проверяет каждый неудаленный объект; ложь, если хотя бы у одного есть ошибки.
        /// Проверяются все объекты, чтобы ошибки были отмечены у каждого.
        /// </summary>
        public virtual bool Validate()
        {
            bool result = true;
            foreach (T item in this)
            {
                if (!item.Deleted && !item.OldValidate())
                    result = false;
            }
            return result;
        }

        /// <summary>
        /// Неудаленный объект с именем name; null, если такого нет.
        /// </summary>
        public T FindByName(string name, bool ignoreCase = true)
        {
            StringComparison comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            foreach (T item in this)
            {
                if (!item.Deleted && string.Equals(item.Name, name, comparison))
                    return item;
            }
            return null;
        }

        /// <summary>
        /// Объект с идентификатором id; null, если такого нет.
        /// </summary>
        public T FindByID(decimal id)
        {
            foreach (T item in this)
            {
                if (item.ID == id)
                    return item;
            }
            return null;
        }

        /// <summary>
        /// Пересчитывает ошибки после изменения состава: у удаленных объектов ошибки снимаются,
        /// остальные проверяются заново (например, снимается ошибка неуникального имени).
        /// </summary>
        public void ResetError()
        {
            foreach (T item in this)
            {
                item.ErrorsDictionry.Clear();
                if (!item.Deleted)
                    item.ValidateProp();
            }
        }

        /// <summary>
        /// Помечает удаленными все объекты коллекции (вместе с владельцем).
        /// </summary>
        public void MarkDeleted()
        {
            foreach (T item in this)
                item.Deleted = true;
        }

        /// <summary>
        /// Изменена сама коллекция или требует сохранения хотя бы один объект.
        /// </summary>
        public virtual bool Changed
        {
            get
            {
                if (IsChanged)
                    return true;
                foreach (T item in this)
                {
                    if (item.NeedToSave)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Ошибки и предупреждения всех неудаленных объектов.
        /// </summary>
        public List<RErrorData> ErrorsAndWarnings
        {
            get
            {
                List<RErrorData> result = new List<RErrorData>();
                foreach (T item in this)
                {
                    if (!item.Deleted)
                        result.AddRange(item.GetErrorsAndWarnings());
                }
                return result;
            }
        }
    }
}
