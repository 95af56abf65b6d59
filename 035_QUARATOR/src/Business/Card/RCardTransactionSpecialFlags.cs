/*
 * Transaction attribute bits stored in a uint; NoBits clears all, AllBits sets all 32, including
 * unnamed ones.
 */
using System;
using QUARATOR.Core.DocBase.Library;
namespace QUARATOR.Business.Card
{
	[Flags]
	public enum RCardTransactionSpecialFlags
		: uint
	{
		NoBits = 0,
		OnUs = 0x000001,
		External = 0x000002,
		CardPayment = 0x000004,
		MerchantPayment = 0x000008,
		Outgoing = 0x000010,
		VISAExp = 0x000020,
		MDES = 0x000040,
		AllBits = 0xFFFFFFFF
	}
}
