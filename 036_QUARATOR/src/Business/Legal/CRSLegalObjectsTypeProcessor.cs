namespace QUARATOR.Business.Legal
{
    /// <summary>
    /// Object types of the legal entities' history records.
    /// </summary>
    public static class CRSLegalObjectsTypeProcessor
    {
        /// <summary>
        /// Type of a historical cut of a legal entity. Its code is not given; this value matches no real type.
        /// </summary>
        public const long HLegalObjectTypeId = -20004;
    }
}
