/*
 * Bit flags describing properties of a legal payment template, stored in a uint and combined with
 * bitwise OR.
 */
using System;
using System.Dynamic;
using QUARATOR.Common;

namespace QUARATOR.Business.Payment
{
	//
	// Enumeration for TypicalLegalPaymentTemplate flags.
	//
	[Flags]
	internal enum RLegalPaymentTemplatePropertiesFlags : uint
	{
		NoBits = 0,
		Static = 1 << 0,
		UsingInConductRule = 1 << 1,
		NotRequired = 1 << 2,
		PrintOnCheck = 1 << 3,
		PossiblyCardNumber = 1 << 9,
		IsHidden = 1 << 10,
		IsReadOnly = 1 << 11,
		/// <summary>
		/// Sets all 32 bits, including bits that no named member uses.
		/// </summary>
		AllBits = 0xffffffff,
	}
}
