namespace QUARATOR.Core.Security
{
    /// <summary>
    /// Предоставляет контроль доступа к объекту на основе ярлыков.
    /// </summary>
    public interface ITagSubject
    {
        /// <summary>
        /// Идентификатор разрешенного доступа.
        /// </summary>
        int AccessTag { get;}
        /// <summary>
        /// Идентификатор разрешенного редактирования.
        /// </summary>
        int EditTag { get;}
    }
}
