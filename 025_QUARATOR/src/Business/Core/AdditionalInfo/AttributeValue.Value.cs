using System;

namespace QUARATOR.Business.Core.AdditionalInfo
{
    internal abstract partial class AttributeValue
    {
        /// <summary>
        /// Признак множественности значений для данного атрибута
        /// </summary>
        public virtual bool IsCollection
        {
            get { return Attribute.IsCollection; }
        }

        /// <summary>
        /// Value held now, read without the load and the default value that GetValue may apply.
        /// </summary>
        protected internal virtual Object CurrentValue
        {
            get { return GetValue(); }
        }

        /// <summary>
        /// Получить значение экземпляра атрибута.
        /// </summary>
        protected abstract Object GetValue();

        /// <summary>
        /// Установить значение экземпляра атрибута; it must change CurrentValue.
        /// </summary>
        protected abstract void SetValue(Object val);
    }
}
