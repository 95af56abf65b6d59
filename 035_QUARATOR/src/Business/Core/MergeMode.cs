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

        // Other names of the same modes: a complete merge replaces, a merge of standard changes keeps the user's metadata.
        Complete = Replace,
        Full = Replace,
        FullMerge = Replace,
        FullCopy = Replace,
        JustReplace = Replace,
        Overwrite = Replace,
        HundredPercent = Replace,
        StandardChanges = KeepUsersMetadata,
        MergeStandard = KeepUsersMetadata,
        Standard = KeepUsersMetadata,
        RestrictedMerge = KeepUsersMetadata,
        // A load of standard metadata restores the standard objects in full; any other load keeps the user's metadata.
        Restore = Replace,
        All = Replace,
        Normal = KeepUsersMetadata,
        // A copy or an overload takes the sent object in full
        Clone = Replace,
        Overload = Replace,
        NewInstance = Replace,
        // A low-level merge copies every field; a reload keeps the user's annotations
        LowLevel = Replace,
        SaveAnnotation = KeepUsersMetadata,
        // An update merges only the standard changes
        ForUpdate = KeepUsersMetadata,

        // A reload that takes only the new values and keeps the properties marked PreserveValueOnReload
        OnlyNewValue,
    }
}
