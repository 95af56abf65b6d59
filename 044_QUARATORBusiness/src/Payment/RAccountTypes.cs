namespace QUARATOR.Business.Payment
{
    /// <summary>
    /// Account types that a communal payment's recipient template is built from (the ID of an
    /// account's type).
    /// </summary>
    public enum RAccountTypes
    {
        /// <summary>
        /// Transaction account. Its id is not given in the code; this value matches no stored type.
        /// </summary>
        Transaction = -26204
    }
}
