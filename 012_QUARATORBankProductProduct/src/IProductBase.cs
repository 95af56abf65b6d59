using QUARATOR.Business.Core;

namespace QUARATOR.BankProduct.Product
{
    /// <summary>
    /// Bank product on which an agreement is made.
    /// </summary>
    public interface IProductBase : IBusinessObject
    {
        long MetaDataID { get; }
        RPosibleLinkingCard PosibleLinkingCard { get; }
    }
}
