using System;
using System.Reflection;
using QUARATOR.Core;
using QUARATOR.Business.Core;

namespace QUARATOR.BusinessFactory {
    /// <summary>
    /// Класс хранит информацию об общих характеристиках объектов
    /// </summary>
    internal class RBusinessFactoryPlane {
        /// <summary>
        /// One instance per type, shared by every element of that type; it is also their lock
        /// object.
        /// </summary>
        public Type ObjectType;
        public ConstructorInfo Constructor;
        public IObject EmptyObject;
        public bool Cacheable;
        public bool KeepForever;
        public Type ResetCacheService;
    }
}
