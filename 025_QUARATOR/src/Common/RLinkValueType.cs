namespace QUARATOR.Common
{
	/// <summary>
	/// Откуда берётся значение связи
	/// </summary>
	public enum RLinkValueType
	{
		Property
	}
}
