/*
 * Fixed IDs for two well-known client identity document types, and internal bit flags that
 * classify a typical document type; flags combine with bitwise OR.
 */
using System;
using QUARATOR.Common;
using QUARATOR.Business.Client.BClient;
using QUARATOR.Data.ServiceDesk;
using QUARATOR.Interfaces;
using QUARATOR.Business.Client.Services;

namespace QUARATOR.Business.Client
{
    public enum WellKnownClientIdentDocTypes
    {
        Snils = 14,
        DeathCertificate = 25
    }

    [Flags]
    internal enum RTypicalClientIdentDocumentFlags : uint
    {
        NoBits = 0,
        InternalServiceDocument = 1,
        Editable = 2,
        SlaveType = 4,
        NoActual = 8,
        ForClientResident = 16,
        ForClientNonResident = 32,
        ForStateLessClient = 64,
        SerialNotUsed = 128,
        NumberNotUsed = 256,
        ForClientIdent = 512,
        AllowNonUnique = 1024,
        ForMakeAgree = 2048,

        /// <summary>
        /// AllBits sets every bit of the uint, so masking with it keeps any flag, including bits
        /// above 2048.
        /// </summary>
        AllBits = uint.MaxValue
    }
}
