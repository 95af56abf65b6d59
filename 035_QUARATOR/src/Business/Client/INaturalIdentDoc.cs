/*
 * Identity-document contract: a type, series, number, organization and its code, optional issue
 * and expiry dates, and a combined text.
 */
using System;
using QUARATOR.Business.Core;

namespace QUARATOR.Business.Client
{
    /// <summary>
    /// Документ, удостоверяющий личность
    /// </summary>
    public interface INaturalIdentDoc : IObject
    {
        INaturalIdentDocType Type { get; }

        string Series { get; }

        string Organization { get; }

        DateTime? EmissionDate { get; }

        DateTime? ExpiryDate { get; }

        string Number { get; }

        string OrganizationCode { get; }

        /// <summary>
        /// The only member with a setter, so activity can change independently.
        /// </summary>
        bool IsActive { get; set; }

        string FullDocumentInfo { get; }
    }
}
