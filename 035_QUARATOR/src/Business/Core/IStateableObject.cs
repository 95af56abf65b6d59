using System;

namespace QUARATOR.Business.Core
{
	/// <summary>
	/// T is limited to IConvertible so that enum states convert to their stored number.
	/// </summary>
	public interface IStateableObject<T> where T : IConvertible
	{
        /// <summary>
        /// Текущее состояние документв
        /// </summary>
        T ApplicationState{get;}
	}
}
