namespace QUARATOR.Business.Financial
{
    /// <summary>
    /// Types of financial objects that events name; the value is the object type's ID.
    /// </summary>
    public enum ObjectType : long
    {
        /// <summary>
        /// A normative rate (RNormativeRate). Placeholder key: the code does not give the type's ID.
        /// </summary>
        reNormativeRate = -23520
    }
}
