namespace QUARATOR.Business.Core
{
    /// <summary>
    /// Merge policy passed to IBaseObject.Merge and IOverloadedObject.Merge.
    /// </summary>
    public enum MergeMode
    {
        /// <summary>
        /// Полностью заменить присланным.
        /// </summary>
        Replace,
        /// <summary>
        /// Сохранить метаданные пользователя
        /// </summary>
        KeepUsersMetadata,
    }
}
