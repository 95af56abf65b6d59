namespace QUARATOR.Business.TypeManager
{
    /// <summary>
    /// Roles of the members of a standard typical link, by their database keys.
    /// The keys are not given in the code: the placeholders match no role of the database until
    /// they are set to the bank's ids.
    /// </summary>
    public enum RStandardTypicalLinkMemberRoles : long
    {
        /// <summary>
        /// The base document of the link of base documents for slave ones
        /// </summary>
        BaseDocument = -1,
        /// <summary>
        /// The slave document of the link of base documents for slave ones
        /// </summary>
        SlaveDocument = -2,
    }
}
