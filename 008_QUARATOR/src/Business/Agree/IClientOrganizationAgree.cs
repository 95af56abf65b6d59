using QUARATOR.Business.Core;

namespace QUARATOR.Business.Agree
{
    /// <summary>
    /// Договор юридического лица, к которому относится договор клиента (the juridical agreement
    /// of an agreement, read through the business object factory by its ID).
    /// </summary>
    public interface IClientOrganizationAgree : IBaseAgree, IBDObjectReference
    {
    }
}
