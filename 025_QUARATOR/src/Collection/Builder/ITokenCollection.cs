using System.Collections.Generic;

namespace QUARATOR.Collection.Builder
{
	/// <summary>
	/// Лексемы выражения запроса
	/// </summary>
	public interface ITokenCollection : IList<IToken>
	{
	}
}
