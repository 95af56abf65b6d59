namespace QUARATOR.Core
{
    /// <summary>
    /// Working modes of a business object's editor, as the step's "РежимРаботы" parameter passes them
    /// (an integer). The codes are not given in the code: placeholders until the real ones are known.
    /// </summary>
    public static class RBusinessObjectWorkingMode
    {
        /// <summary>
        /// The objects may be viewed and edited; any other mode opens them for viewing only.
        /// </summary>
        public const int EditAndView = -24301;
    }
}
