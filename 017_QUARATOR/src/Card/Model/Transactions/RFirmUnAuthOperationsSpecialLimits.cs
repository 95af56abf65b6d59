/*
 * Holds one special-limit row for a firm: branch code, payment-system flag, floor-limit amount and
 * currency, and a business code. These are the items of ListSpecialLimitsUnAuthOperationFirm. It
 * derives from RBaseObject with no ID or type ID. Each mapped getter calls CheckLoad before it
 * returns its field. Each setter raises a change notification for the property and then "Changed".
 * The three-argument constructor fills the branch code and flag directly, without notifications.
 */
using System;

using QUARATOR.Business.Contractor;
using QUARATOR.Business.Queries;
using QUARATOR.Business.Queries.SqlSource;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Business.BankStructure;
using QUARATOR.Business.BankStructure.Addresses;
using QUARATOR.Business.CMNG.LegalStatus;
using QUARATOR.Business.CMNG.Contractors.GeneralProperties;
using QUARATOR.Business.MS.Contractors;
using QUARATOR.Business.Money;
using QUARATOR.Business.Core.CSTC.RegNumbers;
using QUARATOR.Business.Core.CP.Directories;
using QUARATOR.Business.Card;
using System.Data;

namespace QUARATOR.Card.Model.Transactions
{
    /// <summary>
    /// Save and delete name the same routine, and IsNew and IsDeleted are declared as numeric
    /// inputs to it.
    /// </summary>
    [RSavedClassProperty("", "IsNew", "IsNew", SavedOraType = DbParameterType.Number, SavedDirection = ParameterDirection.Input)]

    [RSavedClassProperty("", "Deleted", "IsDeleted", SavedOraType = DbParameterType.Number, SavedDirection = ParameterDirection.Input)]

    [RSavedProcedure("TRANZ.SaveFirmSpecLimits", ThisOnly = true)]

    [RLoadProcedure("TRANZ.LoadFirmSpecLimits", ThisOnly = true)]

    [RDeleteProcedure("TRANZ.SaveFirmSpecLimits", ThisOnly = true)]
    public class RFirmUnAuthOperationsSpecialLimits : RBaseObject, IFirmUnAuthOperationsSpecialLimits
    {
        /// <summary>
        /// Only this constructor sets New itself. The others hand their flag to the base
        /// constructor.
        /// </summary>
        public RFirmUnAuthOperationsSpecialLimits():
            base()
        {
            New = true;
        }

        public RFirmUnAuthOperationsSpecialLimits(bool bNew)
            :
            base(bNew)
        {
        }

        /// <summary>
        /// Writes the branch code and flag into the fields directly, so unlike the setters, it
        /// raises no change notification and no "Changed".
        /// </summary>
        public RFirmUnAuthOperationsSpecialLimits(decimal dMrbr, string sPsfl, bool bNew)
            :
            base(bNew)
        {
            merchantBranchCode = dMrbr;
            paymentSystemFlag = sPsfl;
        }

        private decimal? merchantBranchCode;
        /// <summary>
        /// Carries two RSavedProperty attributes, one with the column B56MRBR and one with an empty
        /// name. PaymentSystemFlag is marked the same way.
        /// </summary>
        [RSavedProperty("B56MRBR", "MerchantBranchCode")]
        [RSavedProperty("", "MerchantBranchCode")]
        public decimal? MerchantBranchCode
        {
            get
            {
                CheckLoad();
                return merchantBranchCode;
            }
            set
            {
                merchantBranchCode = value;
                // Unlike the other classes' mapped setters, these notifications name the public
                // property rather than the backing field.
                RaisePropertyChanged(() => MerchantBranchCode);
                NotifyPropertyChanged("Changed");
            }
        }

        private string paymentSystemFlag;
        [RSavedProperty("B56PSFL", "PaymentSystemFlag")]
        [RSavedProperty("", "PaymentSystemFlag")]
        public string PaymentSystemFlag
        {
            get
            {
                CheckLoad();
                // Turns a null flag into an empty string and keeps it, so the getter never returns
                // null.
                if (String.IsNullOrEmpty(paymentSystemFlag))
                    paymentSystemFlag = String.Empty;
                return paymentSystemFlag;
            }
            set
            {
                paymentSystemFlag = value;
                RaisePropertyChanged(() => PaymentSystemFlag);
                NotifyPropertyChanged("Changed");
            }
        }

        private decimal? floorLimitAmount;
        [RSavedProperty("B56FLLA", "FloorLimitAmount")]
        public decimal? FloorLimitAmount
        {
            get
            {
                CheckLoad();
                return floorLimitAmount;
            }
            set
            {
                floorLimitAmount = value;
                RaisePropertyChanged(() => FloorLimitAmount);
                NotifyPropertyChanged("Changed");
            }
        }

        private decimal? floorLimitCurrency;
        /// <summary>
        /// Kept as a raw decimal code with no currency object wrapper, unlike SumCurency in
        /// RCardTransactionRegister.
        /// </summary>
        [RSavedProperty("B56FLLC", "FloorLimitCurrency")]
        public decimal? FloorLimitCurrency
        {
            get
            {
                CheckLoad();
                return floorLimitCurrency;
            }
            set
            {
                floorLimitCurrency = value;
                RaisePropertyChanged(() => FloorLimitCurrency);
                NotifyPropertyChanged("Changed");
            }
        }

        private int? cardAccBusinessCode;
        /// <summary>
        /// Declared int? while the other numeric fields in this class are decimal?.
        /// </summary>
        [RSavedProperty("B56P026", "CardAccBusinessCode")]
        public int? CardAccBusinessCode
        {
            get
            {
                CheckLoad();
                return cardAccBusinessCode;
            }
            set
            {
                cardAccBusinessCode = value;
                RaisePropertyChanged(() => CardAccBusinessCode);
                NotifyPropertyChanged("Changed");
            }
        }

    }
}
