/*
 * Bit flags for a typical treasure kind; values combine by OR, NoBits clears every bit and AllBits
 * sets every bit.
 */
using System;

namespace QUARATOR.Business.Financial
{
    [Flags]
    internal enum RTypicalTreasureFlags : uint
    {
        NoBits = 0,
        SeriesRequired = 0x00000001, // = 1;
        NumberRequired = 0x00000002, // = 2;
        MakeNominalAutomatically = 0x00000004, // = 4;
        PieceRegistration = 0x00000008, // = 8;
        AllBits = 0xFFFFFFFF,
    }
}
