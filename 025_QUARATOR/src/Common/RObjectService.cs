namespace QUARATOR.Common
{
	/// <summary>
	/// Служба объекта, для которой выбирается процедура и её параметры
	/// </summary>
	public enum RObjectService
	{
		Load,
		Save,
		Insert,
		Delete
	}
}
