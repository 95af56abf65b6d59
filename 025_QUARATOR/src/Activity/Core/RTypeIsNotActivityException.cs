/*
 * Thrown when a created or resolved object lacks IActivity. The message gives the offending type's
 * full name and IActivity's.
 */
using System;

namespace QUARATOR.Activity.Core
{
    public class RTypeIsNotActivityException : RActivityManagerException
    {
        public RTypeIsNotActivityException(Type type)
            : base(String.Format("Тип {0} не реализует интерфейс {1}", type.FullName, typeof(IActivity).FullName))
        {

        }
    }
}
