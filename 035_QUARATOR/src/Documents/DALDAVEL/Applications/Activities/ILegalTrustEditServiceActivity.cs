using QUARATOR.Business.Document;

namespace QUARATOR.Documents.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Предоставляет функциональность редактирования 
    /// <see cref="QUARATOR.Business.Document.LegalTrust"/>.
    /// </summary>
    public interface ILegalTrustEditServiceActivity : ILegalTrustEditActivity
    {
        /// <summary>
        /// Объект доверенности.
        /// </summary>
        ILegalTrust Trust { get; set; }

        /// <summary>
        /// Тоже, что и <see cref="Trust"/>, однако, получит копию доверенности,
        /// актуальную для сохранения.
        /// </summary>
        /// <returns>Доверенность, готовая для сохранения.</returns>
        ILegalTrust GetTrustReadyForSave();
    }
}
