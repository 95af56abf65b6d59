namespace QUARATOR.Business.Document
{
    /// <summary>
    /// Sections of the bank's configuration that document numbering reads its templates from
    /// (the section's number is the first argument of the bank configuration reader).
    /// The sections' numbers are not in the code: placeholders.
    /// </summary>
    public enum RConfigSection
    {
        /// <summary>
        /// Debt restructuring arrangements (DEBT_RESTRUCT_ARRANGE_NUM).
        /// </summary>
        Debt = -26008,
        /// <summary>
        /// Documents and powers of attorney (DOVER_NUM).
        /// </summary>
        Doc = -26009,
    }
}
