/*
 * Flattens one retail remittance into the named parameters used to add a virtual record. Every
 * service property reads straight from the Remittance held since construction, so values reflect
 * its state at the moment they are read. Most getters dereference Payer, Recipient, their banks
 * and the Intermediary without checks, so those must be set. A few links fall back to null or 0
 * when missing. Enums are sent as their numeric values, and PrevClear is a constant rather than
 * remittance data.
 */
using System;
using QUARATOR.Common;

using QUARATOR.Business.Core;

using QUARATOR.Business.Money;
using QUARATOR.Business.BankTopology;
using QUARATOR.BankOperation;


namespace QUARATOR.Business.Payment.Service
{
	[RServiceNameAttribute("VIRTUAL_TABLES.ADD_VIRTUAL_N52", AutoAddErrorParam = false)]
	internal class RBaseRetailRemittanceSaveVirtualService : RExecServiceAdapter
	{
		public RBaseRetailRemittanceSaveVirtualService(RBaseRetailRemittance remittance)
		{
			Remittance = remittance;
		}


		[RNonServiceProperty]
		public RBaseRetailRemittance Remittance { get; set; }

		[RServiceProperty("SEID")]
		private decimal? SEID
		{
			get { return Remittance.ID; }
		}

		[RServiceProperty("STID")]
		private decimal? STID
		{
			get { return Remittance.SettlmentID; }
		}

		[RServiceProperty("EXNM")]
		private string EXNM
		{
			get { return Remittance.ExternalNumber; }
		}

		[RServiceProperty("STAT")]
		private decimal? STAT
		{
			get { return Remittance.State.ApplicationStateID; }
		}

		[RServiceProperty("FHTP")]
		private decimal? FHTP
		{
			get { return Remittance.Type.ID; }
		}

		[RServiceProperty("CRDT")]
		private DateTime? CRDT
		{
			get { return Remittance.CreateDate; }
		}

		[RServiceProperty("DNUM")]
		private string DNUM
		{
			get { return Remittance.Number; }
		}

		[RServiceProperty("DODT")]
		private DateTime? DODT
		{
			get { return Remittance.Date; }
		}

		[RServiceProperty("SUMM")]
		private decimal? SUMM
		{
			// Sends the amount in minimal units as held by Sum; its currency ID goes separately
			// under CURC.
			get { return Remittance.Sum.AmountInMinimalUnit; }
		}

		[RServiceProperty("CURC")]
		private decimal? CURC
		{
			get { return Remittance.Sum.Currency.ID; }
		}

		[RServiceProperty("DACN")]
		private string DACN
		{
			// Payer parameters from here on require Payer to be set, and the bank ones also
			// require Payer.Bank.
			get { return Remittance.Payer.Acc; }
		}

		[RServiceProperty("DNAM")]
		private string DNAM
		{
			get { return Remittance.Payer.Denomination; }
		}

		[RServiceProperty("DBIK")]
		private string DBIK
		{
			get { return Remittance.Payer.Bank.BIK; }
		}

		[RServiceProperty("DBKA")]
		private string DBKA
		{
			get { return Remittance.Payer.Bank.LoroAccount; }
		}

		[RServiceProperty("CACN")]
		private string CACN
		{
			get { return Remittance.Recipient.Acc; }
		}

		[RServiceProperty("CNAM")]
		private string CNAM
		{
			get { return Remittance.Recipient.Denomination; }
		}

		[RServiceProperty("CBIK")]
		private string CBIK
		{
			get { return Remittance.Recipient.Bank.BIK; }
		}

		[RServiceProperty("CBKA")]
		private string CBKA
		{
			get { return Remittance.Recipient.Bank.LoroAccount; }
		}

		[RServiceProperty("COMM")]
		private string COMM
		{
			get { return Remittance.Comment; }
		}

		[RServiceProperty("VALD")]
		private DateTime? VALD
		{
			get { return Remittance.AccountingTransactionDate; }
		}

		[RServiceProperty("KNFC")]
		private decimal? KNFC
		{
			get { return Remittance.KNFC; }
		}

		[RServiceProperty("PHID")]
		private decimal? PHID	
		{
			get { return Remittance.PhaseID; }
		}

		[RServiceProperty("ADDI")]
		private string ADDI
		{
			get { return Remittance.AdditionalInfo; }
		}

		[RServiceProperty("BCID")]
		private decimal? BCID
		{
			get { return Remittance.BankCorrespondentAgreeID; }
		}

		[RServiceProperty("CADR")]
		private string CADR
		{
			get { return Remittance.Recipient.Address; }
		}

		[RServiceProperty("CAID")]
		private decimal? CAID
		{
			// A missing recipient agreement is sent as 0, not null. The country, citizenship and
			// user IDs below become null instead, so a 0 here stands for no agreement, not an ID.
			get { return Remittance.RecipientAgree != null ? Remittance.RecipientAgree.ID : 0; }
		}

		[RServiceProperty("CANL")]
		private decimal? CANL
		{
			// Sends the TransferType enum as its numeric value, so renumbering that enum changes
			// what is stored.
			get { return (decimal)Remittance.TransferType; }
		}

		[RServiceProperty("CBID")]
		private decimal? CBID
		{
			get { return Remittance.RecipientBankDepartment != null ? Remittance.RecipientBankDepartment.ID : 0; }
		}

		[RServiceProperty("CCNT")]
		private decimal? CCNT
		{
			// Null when the recipient bank has no country; the bank itself must still be set.
			get { return (Remittance.Recipient.Bank.Country == null) ? null : (decimal?)Remittance.Recipient.Bank.Country.ID; }
		}

		[RServiceProperty("CINN")]
		private string CINN
		{
			get { return Remittance.Recipient.INN; }
		}

		[RServiceProperty("CURF")]
		private decimal? CURF
		{
			// The fee currency comes only from the payer fee sum; the recipient fee under FEED has
			// no currency ID of its own.
			get { return Remittance.PayerFeeSum.Currency.ID; }
		}

		[RServiceProperty("DADR")]
		private string DADR
		{
			get { return Remittance.Payer.Address; }
		}

		[RServiceProperty("DAID")]
		private decimal? DAID
		{
			get { return Remittance.PayerAgree != null ? Remittance.PayerAgree.ID : 0; }
		}

		[RServiceProperty("DBAD")]
		private string DBAD
		{
			// Requires the payer bank's BankJurAddress to be set; only its Name is sent.
			get { return Remittance.Payer.Bank.BankJurAddress.Name; }
		}

		[RServiceProperty("DBID")]
		private decimal? DBID
		{
			get { return Remittance.PayerBankDepartment != null ? Remittance.PayerBankDepartment.ID : 0; }
		}

		[RServiceProperty("DCNT")]
		private decimal? DCNT
		{
			get { return (Remittance.Payer.Bank.Country == null) ? null : (decimal?)Remittance.Payer.Bank.Country.ID; }
		}

		[RServiceProperty("DDOC")]
		private string DDOC
		{
			get { return Remittance.PayerDocument; }
		}
        
		[RServiceProperty("DINN")]
		private string DINN
		{
			get { return Remittance.Payer.INN; }
		}

		[RServiceProperty("DIRT")]
		private decimal? DIRT
		{
			// Direction is sent as its enum number, like TransferType.
			get { return (decimal)Remittance.Direction; }
		}

		[RServiceProperty("EDDT")]
		private DateTime? EDDT
		{
			get { return Remittance.EDDT; }
		}

		[RServiceProperty("EXIS")]
		private decimal? EXIS
		{
			get { return Remittance.EXIS; }
		}

		[RServiceProperty("EXPR")]
		private decimal? EXPR
		{
			get { return Remittance.Order; }
		}

		[RServiceProperty("FEED")]
		private decimal? FEED
		{
			get { return Remittance.RecipientFeeSum.AmountInMinimalUnit; }
		}

		[RServiceProperty("FEES")]
		private decimal? FEES
		{
			get { return Remittance.PayerFeeSum.AmountInMinimalUnit; }
		}

		[RServiceProperty("FRID")]
		private decimal? FRID
		{
			get { return Remittance.FRID; }
		}
	    
		[RServiceProperty("IOOL")]
		private string IOOL
		{
			get { return Remittance.IOOL; }
		}

		[RServiceProperty("OWID")]
		private decimal? OWID
		{
			// The creating department's ID, or 0 when there is none, using the same fallback as
			// the agreement and bank department IDs.
			get { return Remittance.CreationDepartment != null ? Remittance.CreationDepartment.ID : 0; }
		}

		[RServiceProperty("PC39")]
		private string PC39
		{
			get { return Remittance.PC39; }
		}

		[RServiceProperty("SORT")]
		private string SORT
		{
			get { return Remittance.SORT; }
		}

		[RServiceProperty("USR0")]
		private decimal? USR0
		{
			// The creating and inspecting users fall back to null rather than 0 when missing.
			get { return (Remittance.CreationUser == null) ? null : (decimal?)Remittance.CreationUser.ID; }
		}

		[RServiceProperty("USR1")]
        private decimal? USR1
		{
			get { return (Remittance.InspectorUser == null) ? null : (decimal?)Remittance.InspectorUser.ID; }
		}

		[RServiceProperty("PBID")]
		private decimal? PBID
		{
			// Intermediary and its Bank must be set whenever these getters are read, and PBAD also
			// needs the bank's BankJurAddress.
			get { return Remittance.Intermediary.Bank.ID; }
		}

		[RServiceProperty("CBAD")]
		private string CBAD
		{
			get { return Remittance.Recipient.Bank.BankJurAddress.Name; }
		}

		[RServiceProperty("PACC")]
		private string PACC
		{
			get { return Remittance.Intermediary.Bank.LoroAccount; }
		}

		[RServiceProperty("PBAD")]
		private string PBAD
		{
			get { return Remittance.Intermediary.Bank.BankJurAddress.Name; }
		}

		[RServiceProperty("PSWT")]
		private string PSWT
		{
			get { return Remittance.Intermediary.Bank.SWIFT; }
		}

		[RServiceProperty("CSWT")]
		private string CSWT
		{
			get { return Remittance.Recipient.Bank.SWIFT; }
		}

		[RServiceProperty("DSWT")]
		private string DSWT
		{
			get { return Remittance.Payer.Bank.SWIFT; }
		}

		[RServiceProperty("CBNK")]
		private string CBNK
		{
			get { return Remittance.Recipient.Bank.Name; }
		}

		[RServiceProperty("DBNK")]
		private string DBNK
		{
			get { return Remittance.Payer.Bank.Name; }
		}

		[RServiceProperty("PBNK")]
		private string PBNK
		{
			get { return Remittance.Intermediary.Bank.Name; }
		}

		[RServiceProperty("CTYP")]
		private decimal? CTYP
		{
			// Picks the counterparty type by direction. For an input remittance the payer's Type
			// is sent, otherwise the recipient's, in both cases as the enum's number.
			get { return (decimal)(Remittance.IsInputRemittance ? Remittance.Payer.Type : Remittance.Recipient.Type); }
		}

		[RServiceProperty("DESK")]        
		private string DESK
		{
			get { return Remittance.Description; }
		}

		[RServiceProperty("EDSC")]
		private string EDSC
		{
			get { return Remittance.ErrorMessage; }
		}

		[RServiceProperty("CKPP")]
		private string CKPP
		{
			get { return Remittance.Recipient.KPP; }
		}

		[RServiceProperty("DKPP")]
		private string DKPP
		{
			get { return Remittance.Payer.KPP; }
		}

		[RServiceProperty("RETP")]
		private decimal? RETP
		{ 
			// Only the linked remittance's ID is sent, or null when there is no link.
			get { return (Remittance.LinkedRemittance == null) ? (decimal?)null : Remittance.LinkedRemittance.ID; }
		}

		[RServiceProperty("FSID")]
		private decimal? FSID
		{ 
			get { return Remittance.FileID; }
		}

		[RServiceProperty("ADPR")]
		private string ADPR
		{ 
			get { return Remittance.ADPR; }
		}

		[RServiceProperty("RETD")]
		private DateTime? RETD
		{ 
			get { return Remittance.RETD; }
		}

		[RServiceProperty("SOID")]
		private decimal? SOID
		{ 
			// SourceType goes through int before widening to decimal, so its enum number is what
			// is stored.
			get { return (int)Remittance.SourceType; }
		}

        [RServiceProperty("CCCN")]
        private decimal? CCCN
        {
            // Citizenship IDs become null when unset on either party.
            get { return (Remittance.Recipient.Citizenship == null) ? null : (decimal?)Remittance.Recipient.Citizenship.ID; }
        }

        [RServiceProperty("DCCN")]
        private decimal? DCCN
        {
            get { return (Remittance.Payer.Citizenship == null) ? null : (decimal?)Remittance.Payer.Citizenship.ID; }
        }

        [RServiceProperty("PSPO")]
        private string PSPO
        {
            get { return Remittance.PSPO; }
        }
		
		[RServiceProperty("VOPC")]
		private decimal? VOPC
		{ 
			get { return Remittance.VOPC; }
		}
		
		[RServiceProperty("DCFC")]
		private string DCFC
		{ 
			get { return Remittance.DCFC; }
		}
		
		[RServiceProperty("NTOC")]
		private string NTOC
		{ 
			get { return Remittance.NTOC; }
		}
		
		[RServiceProperty("DDBI")]
		private DateTime? DDBI
		{ 
			// The payer's birth date and place are sent as held, including null.
			get { return Remittance.Payer.Bith; }
		}
		
		[RServiceProperty("DLBI")]
		private string DLBI
		{ 
			get { return Remittance.Payer.BithPlace; }
		}
		
		[RServiceProperty("TREC")]
		private decimal? TREC
		{ 
			get { return Remittance.RecipientSourceDocID; }
		}
		[RServiceProperty("OBTP")]
		private decimal? OBTP
		{ 
			get { return Remittance.TypeID; }
		}

		[RServiceProperty("DHTD")]
		private decimal? DHTD
		{ 
			get { return Remittance.RegisterPayerHTID; }
		}

		[RServiceProperty("CHTD")]
		private decimal? CHTD
		{ 
			get { return Remittance.RegisterRecipientHTID; }
		}

		[RServiceProperty("DBST")]
		private decimal? DBST
		{ 
			// Client type and client ID both become null when the client object is absent. So DBST
			// with DCOD, and CBST with CCOD, are null together.
			get { return Remittance.PayerClient == null ? null : (decimal?)Remittance.PayerClient.TypeID; }
		}

		[RServiceProperty("CBST")]
		private decimal? CBST
		{ 
			get { return Remittance.RecipientClient == null ? null : (decimal?)Remittance.RecipientClient.TypeID; }
		}

		[RServiceProperty("DCOD")]
		private decimal? DCOD
		{ 
			get { return Remittance.PayerClient == null ? null : (decimal?)Remittance.PayerClient.ID; }
		}

		[RServiceProperty("CCOD")]
		private decimal? CCOD
		{ 
			get { return Remittance.RecipientClient == null ? null : (decimal?)Remittance.RecipientClient.ID; }
		}


		[RServiceProperty("PrevClear")]
		private decimal PrevClear
		{
			// The constant 1 is sent on every call, independent of the remittance.
			get { return 1; }
		}
	}
}
