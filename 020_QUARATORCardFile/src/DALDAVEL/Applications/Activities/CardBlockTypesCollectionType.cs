namespace QUARATOR.CardFile.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Which card block types the editor lists, as the step's "ВидСписка" parameter passes it (an integer).
    /// The codes are not given in the code: placeholders until the real ones are known.
    /// </summary>
    internal static class CardBlockTypesCollectionType
    {
        /// <summary>
        /// The available block types without the default one.
        /// </summary>
        public const int WithoutDefaultType = -24302;

        /// <summary>
        /// The available block types only.
        /// </summary>
        public const int OnlyAvaiableBlockTypes = -24303;

        /// <summary>
        /// Every block type (also any other code).
        /// </summary>
        public const int AllBlockTypes = -24304;
    }
}
