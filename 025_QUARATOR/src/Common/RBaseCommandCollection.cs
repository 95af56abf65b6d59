using System.Collections.Generic;

namespace QUARATOR.Common
{
	/// <summary>
	/// Команды скрипта в порядке выполнения
	/// </summary>
	public class RBaseCommandCollection : List<RBaseCommand>
	{
	}
}
