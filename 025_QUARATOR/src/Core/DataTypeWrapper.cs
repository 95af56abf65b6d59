/*
 * Base class for data value wrappers. Every query property reports a null value of unknown type
 * with no kind and no changes until a subclass overrides it. Subclasses must also supply GetValue
 * and Serialize, which throw here.
 */
using System;
using QUARATOR.Content.BusinessData;

namespace QUARATOR.Core
{
    /// <summary>
    /// Класс обертки для работы с данными
    /// </summary>
    public abstract class DataTypeWrapper : IDataWrapper
    {
        public virtual bool IsNull { get { return true; } }

        public virtual bool IsArray { get { return false; } }

        public virtual bool IsDate { get { return false; } }

        public virtual bool IsString { get { return false; } }

        public virtual bool IsObject { get { return false; } }

        public virtual bool IsNumber { get { return false; } }

        public virtual bool IsBoolean { get { return false; } }

        public virtual bool IsChanged { get { return false; } }

        public virtual TypeOfParameter DataType { get { return TypeOfParameter.Unknown; } }

        public override bool Equals(object obj)
        {
            var wr = obj as DataTypeWrapper;
            if (wr != null)
            {
                // Two wrappers that both report IsNull are equal even if their concrete types
                // differ. In every other case this falls back to object reference equality.
                if (this.IsNull && wr.IsNull) return true;
            }
            return base.Equals(obj);
        }

        /// <summary>
        /// Base implementation ignores the value; only overriding subclasses store anything.
        /// </summary>
        public virtual void Assign(object val)
        {
        }

        public virtual object GetValue()
        {
            throw new NotImplementedException();
        }

        public virtual string Serialize()
        {
            throw new NotImplementedException();
        }

    }
}
