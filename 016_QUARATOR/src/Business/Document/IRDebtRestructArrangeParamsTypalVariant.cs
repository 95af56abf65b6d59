namespace QUARATOR.Business.Document
{
    /// <summary>
    /// A typical variant of the parameters of a debt restructuring arrangement, read through the business object factory.
    /// </summary>
    public interface IRDebtRestructArrangeParamsTypalVariant
    {
    }
}
