namespace QUARATOR.Business.Core
{
    /// <summary>
    /// Интерфейс с помощью которого можно определить является ли
    /// данный обьект типовым
    /// </summary>
    public interface ITypicalObject
    {
        /// <summary>
        /// Является типовым
        /// </summary>
        bool IsStandard { get; }
    }
}
