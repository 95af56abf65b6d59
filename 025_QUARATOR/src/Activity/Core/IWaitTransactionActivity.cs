namespace QUARATOR.Activity.Core
{
	/// <summary>
	/// Деятельность ожидания окончания активной транзакции соединения
	/// </summary>
	public interface IWaitTransactionActivity : IVisualActivity
	{
	}
}
