namespace QUARATOR.Business.Address
{
    /// <summary>
    /// Поле адреса: наименование и тип (сокращение)
    /// </summary>
    public interface IAddressField
    {
        string Name { get; }

        string Type { get; }
    }
}
