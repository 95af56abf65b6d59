using QUARATOR.Core;

namespace QUARATOR.Business
{
    /// <summary>
    /// Object types of business classes under the class names their callers compare an object's
    /// TypeID with; those with no standard type in the code are placeholders.
    /// </summary>
    public static class ClassTypes
    {
        /// <summary>
        /// Клиент - физическое лицо
        /// </summary>
        public const long RClient = (long)RObjectStandardTypes.NaturalClient;

        /// <summary>
        /// Депозитный договор (a key the code does not give)
        /// </summary>
        public const long RDepoAgree = -26505;
    }
}
