/*
 * Natural-person client contract. On top of contact, address and schedule capabilities, it exposes
 * name fields, two sex flags, identity documents in four collections, citizenship, an optional
 * birth date and a resident code.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Business.Address;
using QUARATOR.Business.Schedule;

namespace QUARATOR.Business.Client
{
    /// <summary>
    /// Интерфейс физического лица
    /// </summary>
    public interface INatural : IClient, IObjectWithContactInfo, IObjectWithAddresses, IObjectWithSchedulies
    {
        string NAMF { get; }

        string NAMO { get; }

        string NAMI { get; }

        bool isWoman { get; }

        bool isMan { get; }

        ICollection<INaturalIdentDoc> IdentDocs { get; }

        ICollection<INaturalIdentDoc> ActiveIdentDocs { get; }

        ICollection<INaturalIdentDoc> MakeAgreeActiveIdentDocs { get; }

        ICollection<INaturalIdentDoc> ClientIdentifyActiveIdentDocs { get; }

        string WorkPlace { get; }

        string INN { get; }

        ICountry Citizenship { get; }

        DateTime? BITH { get; }

        string Snils { get; }

        /// <summary>
        /// Creates an identity document of the given type, marked active or inactive by the flag.
        /// </summary>
        INaturalIdentDoc AddNewIdentDoc(INaturalIdentDocType p_objTypicalIdentDoc, bool p_bIsActive);

        int Resident { get; }
    }
}
