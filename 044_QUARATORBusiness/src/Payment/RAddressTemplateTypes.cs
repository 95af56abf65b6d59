namespace QUARATOR.Business.Payment
{
    /// <summary>
    /// Address templates that a communal payment's recipient address is written by (the ID of an
    /// address template).
    /// </summary>
    public enum RAddressTemplateTypes
    {
        /// <summary>
        /// The free form. Its id is not given in the code; this value matches no stored template.
        /// </summary>
        Free = -26206
    }
}
