using System;
using QUARATOR.Core;

namespace QUARATOR.BusinessFactory {
    /// <summary>
    /// Атрибут класса, характеризующий необходимость использования кэширования объектов в фабрике объектов.
    /// Атрибут используется классом <seealso cref="QUARATOR.BusinessFactory.RBusinessObjectFactory" />
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class RBusinessFactoryCacheableAttribute : CacheableAttribute {
        private bool m_bKeepForever;
        /// <summary>
        /// When true, the timed sweep never weakens or removes this type's objects; Reset still
        /// clears them.
        /// </summary>
        public bool KeepForever {
            get { return m_bKeepForever; }
            set { m_bKeepForever = value; }
        }
    }
}
