using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Document
{
    /// <summary>
    /// Типы доверенностей
    /// </summary>
    public enum TrustType
    {
        /// <summary>
        /// Банковская доверенность
        /// </summary>
        [DisplayString("Банковская доверенность")]
        BankTrust,
        /// <summary>
        /// Нотариально-заверенная доверенность.
        /// </summary>
        [DisplayString("Нотариально-заверенная доверенность")]
        NotarialTrust,
        /// <summary>
        /// Trust on special terms, whose conditions are chosen from a user collection.
        /// </summary>
        [DisplayString("Trust on special terms")]
        SpecialTerm
    }
}
