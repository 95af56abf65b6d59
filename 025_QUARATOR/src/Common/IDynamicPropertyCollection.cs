using System.Data;

namespace QUARATOR.Common
{
	/// <summary>
	/// Набор именованных значений: строка результата или параметры команды
	/// </summary>
	public interface IDynamicPropertyCollection : IDataRecord
	{
	}
}
