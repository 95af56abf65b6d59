namespace QUARATOR.Business.Payment
{
    /// <summary>
    /// Members of an external system's subscription that a communal payment's template subscribes
    /// to (the ID of a subscribed member).
    /// </summary>
    public enum RExternalSystemMemberTypes
    {
        /// <summary>
        /// The branch address of an operation document. Its id is not given in the code; this value
        /// matches no stored member.
        /// </summary>
        OperationDocumentBranchAdress = -26207
    }
}
