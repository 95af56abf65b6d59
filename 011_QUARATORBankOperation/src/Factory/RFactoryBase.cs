using System;
using QUARATOR.BusinessFactory;

namespace QUARATOR.BankOperation.Factory
{
    /// <summary>
    /// Marks a class as a factory of business objects.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class RFactoryAttribute : Attribute
    {
    }

    /// <summary>
    /// Base of the typed factories: objects are read and registered through the program's
    /// business object factory, so each ID stands for one shared instance.
    /// </summary>
    public abstract class RFactoryBase
    {
        protected T GetObject<T>(decimal id) where T : QUARATOR.Business.Core.IObject
        {
            return RBusinessObjectFactory.Current.GetObject<T>(id);
        }

        protected void AddObject(QUARATOR.Business.Core.IObject value)
        {
            RBusinessObjectFactory.Current.GetObject(value);
        }
    }
}
