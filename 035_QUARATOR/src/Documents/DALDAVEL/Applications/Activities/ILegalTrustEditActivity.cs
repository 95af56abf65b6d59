using System;
using QUARATOR.Business.Document;
using QUARATOR.Business.Client;
using QUARATOR.Business.Agree;

namespace QUARATOR.Documents.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Предоставляет общую функциональность редактирования 
    /// <see cref="QUARATOR.Business.Document.LegalTrust"/>.
    /// </summary>
    public interface ILegalTrustEditActivity : IThirdPartyRightsActivity
    {
        /// <summary>
        /// Согласие, выступающее основанием для документа.
        /// </summary>
        IBaseAgree Agree { get; set; }
        /// <summary>
        /// Дата окончания действия документа.
        /// </summary>
        Nullable<DateTime> DocumentFinishDate { get; set; }
        /// <summary>
        /// Доверитель.
        /// </summary>
        INatural Client { get; set; }
    }
}
