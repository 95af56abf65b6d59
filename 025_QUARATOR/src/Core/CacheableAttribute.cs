/*
 * Marks a class with an optional reset service type, which the business factory copies into the
 * type's plane and instantiates and executes on save and drop events for that type.
 */
using System;
using QUARATOR.Common;

namespace QUARATOR.Core {
    /// <summary>
    /// Атрибут класса, характеризующий необходимость использования кэширования объектов в фабрике объектов.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class CacheableAttribute : Attribute {

        public Type ResetCacheServiceType {
            get { return m_ResetCacheServiceType; }
            set {
                if (value != null) {
                    // IsSubclassOf excludes RExecServiceAdapter itself, so only derived types
                    // pass; anything else throws before the field changes, while null clears it.
                    if (!value.IsSubclassOf(typeof(RExecServiceAdapter))) {
                        throw new ArgumentOutOfRangeException("В качестве значения свойства должен быть передан дочерний тип для " + typeof(RExecServiceAdapter).ToString());
                    }
                }
                m_ResetCacheServiceType = value; 
            }
        }

        private Type m_ResetCacheServiceType;
    }
}
