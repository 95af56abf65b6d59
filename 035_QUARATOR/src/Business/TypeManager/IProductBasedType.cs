namespace QUARATOR.Business.TypeManager
{
    /// <summary>
    /// Тип, построенный по продукту.
    /// </summary>
    public interface IProductBasedType : IType
    {
    }
}
