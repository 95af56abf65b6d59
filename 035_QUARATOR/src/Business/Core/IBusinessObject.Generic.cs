using System;

namespace QUARATOR.Business.Core
{
    /// <summary>
    /// Business object whose application state is a typed enum T.
    /// </summary>
    public interface IBusinessObject<T> : IBusinessObject, IStateableObject<T> where T : IConvertible
    {
    }
}
