namespace QUARATOR.Collection
{
	/// <summary>
	/// Индивидуальный справочник
	/// </summary>
	public interface IUserCollection : IStandardCollection
	{
	}
}
