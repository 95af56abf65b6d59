/*
 * Holds general information about a firm. Every constructor sets type ID 1041, and the class
 * attributes pass ID under the name B55MRBR. Each mapped getter calls CheckLoad before it returns
 * its field. Each setter raises a change notification and then "Changed". Status turns a protected
 * nullable int code into an RFirmStatus value. The special-limits list is built from this record's
 * ID on first access, loaded once and cached.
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
    /// Save and delete share one routine. IsNew and IsDeleted go in as 1 or 0, and ID goes as
    /// InputOutput on save, so the routine can write a value back.
    /// </summary>
    [RLoadProcedure("TRANZ.LoadGeneralInfoForFirm", ThisOnly = true)]

    [RSavedProcedure("TRANZ.SaveGeneralInfoForFirm", ThisOnly = true)]

    [RDeleteProcedure("TRANZ.SaveGeneralInfoForFirm", ThisOnly = true)]

    [RSavedClassProperty("B55CDNM", "CardAcceptorName", "Name", SavedSize = 2000)]

    [RSavedClassProperty("B55MRBR", "MerchantBranchCode", "ID", LoadOraType = DbParameterType.Number, LoadDirection = ParameterDirection.Input, SavedOraType = DbParameterType.Number, SavedDirection = ParameterDirection.InputOutput)]

    [RSavedClassProperty("", "IsNew", "IsNew", SavedOraType = DbParameterType.Number, SavedDirection = ParameterDirection.Input)]

    [RSavedClassProperty("", "Deleted", "IsDeleted", SavedOraType = DbParameterType.Number, SavedDirection = ParameterDirection.Input)]
    public class RFirmAndFilialGeneralInfo : RObject, IFirmAndFilialGeneralInfo
    {
        #region Конструкторы

        /// <summary>
        /// Builds a new record with New set to true and no ID.
        /// </summary>
        public RFirmAndFilialGeneralInfo(): base()
        {
            New = true;
            SetTypeID(1041);
        }

        /// <summary>
        /// Builds an existing record. SetID repeats the ID that base(id) already received, and New
        /// is false.
        /// </summary>
        public RFirmAndFilialGeneralInfo(Decimal id): base(id)
        {
            SetID(id);
            New = false;
            SetTypeID(1041);
        }

        /// <summary>
        /// Chains to the ID constructor, then overwrites its New value with isNew.
        /// </summary>
        public RFirmAndFilialGeneralInfo(Decimal id, Boolean isNew): this(id)
        {
            New = isNew;
            SetTypeID(1041);
        }
        #endregion

        #region Специальные свойства

        private decimal? memberId;
        [QUARATOR.Common.RSavedProperty("B55MBID", "MemberId")]
        public decimal? MemberId
        {
            get
            {
                CheckLoad();
                return memberId;
            }
            set
            {
                memberId = value;
                RaisePropertyChanged(() => memberId);
                NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// A null stored code reads as None, and setting None writes null, so None is
        /// never stored as a number. Any other code is cast straight to RFirmStatus.
        /// </summary>
        public RFirmStatus Status
        {
            get
            {
                if (MerchantStatusCode == null)
                    return RFirmStatus.None;
                // The cast does not check the value, so a stored code with no matching RFirmStatus
                // member comes back as that raw number cast to the enum.
                return (RFirmStatus)MerchantStatusCode.Value;
            }
            set
            {
                if (value == RFirmStatus.None)
                    MerchantStatusCode = null;
                else
                    MerchantStatusCode = (int)value;

                // Raised after MerchantStatusCode's setter has already raised its own notification
                // and "Changed".
                RaisePropertyChanged(() => Status);
            }
        }

        private int? merchantStatusCode;
        [QUARATOR.Common.RSavedProperty("B55MRST", "MerchantStatusCode")]
        protected int? MerchantStatusCode
        {
            get
            {
                CheckLoad();
                return merchantStatusCode;
            }
            set
            {
                merchantStatusCode = value;
                this.RaisePropertyChanged(() => merchantStatusCode);
                NotifyPropertyChanged("Changed");
            }
        }
        #endregion 

        #region 11.	B55CENM - Англоязычное написание в чеки	
        private string cardAcceptorEName;
        [QUARATOR.Common.RSavedProperty("B55CENM", "CardAcceptorEName")]
        public string CardAcceptorEName
        {
            get
            {
                CheckLoad();
                // Replaces a null field with an empty string and writes it back without raising a
                // notification. Example: a loaded null reads as "" from then on.
                if (string.IsNullOrEmpty(cardAcceptorEName))
                    cardAcceptorEName = string.Empty;
                return cardAcceptorEName;
            }
            set
            {
                cardAcceptorEName = value;
                this.RaisePropertyChanged(() => cardAcceptorEName);
                NotifyPropertyChanged("Changed");
            }
        }
        #endregion

        #region 31.	B55JPID - идШнику юридического лиша
        private decimal? juridicalPersonID;
        [QUARATOR.Common.RSavedProperty("B55JPID", "JuridicalPersonID")]
        public decimal? JuridicalPersonID
        {
            get
            {
                CheckLoad();
                return juridicalPersonID;
            }
            set
            {
                juridicalPersonID = value;
                this.RaisePropertyChanged(() => juridicalPersonID);
                NotifyPropertyChanged("Changed");
            }
        }
        #endregion

        #region 59.	B55REGD - дата регистрации
        private DateTime? registrationDate;
        [QUARATOR.Common.RSavedProperty("B55REGD", "RegistrationDate")]
        public DateTime? RegistrationDate
        {
            get
            {
                CheckLoad();
                return registrationDate;
            }
            set
            {
                registrationDate = value;
                this.RaisePropertyChanged(() => registrationDate);
                NotifyPropertyChanged("Changed");
            }
        }
        #endregion

        #region 59.	B55CHAD - изменения информации о клиенте (Дата активации)
        private DateTime? changeDate;
        [QUARATOR.Common.RSavedProperty("B55CHAD", "ChangeDate")]
        public DateTime? ChangeDate
        {
            get
            {
                CheckLoad();
                return changeDate;
            }
            set
            {
                changeDate = value;
                this.RaisePropertyChanged(() => changeDate);
                NotifyPropertyChanged("Changed");
            }
        }
        #endregion

        #region Collections
        private IListSpecialLimitsUnAuthOperationFirm _listSpecialLimitsUnAuthOperation;
        public IListSpecialLimitsUnAuthOperationFirm ListSpecialLimitsUnAuthOperation
        {
            get
            {
                if (_listSpecialLimitsUnAuthOperation == null)
                {
                    // Passes this.ID as the list's filter, then loads. Unlike
                    // RCardTransactionRegister.Messages, nothing checks the ID first, so the list
                    // is built and cached even for a new record. It is not rebuilt when the ID
                    // changes later.
                    ListSpecialLimitsUnAuthOperationFirm list = new ListSpecialLimitsUnAuthOperationFirm(this.ID);
                    ((ObservableCollectionWithViewFactory<IFirmUnAuthOperationsSpecialLimits>)list).Load();
                    _listSpecialLimitsUnAuthOperation = list;
                }
                return _listSpecialLimitsUnAuthOperation;
            }
        }
        #endregion

        #region Служебные поля
        /// <summary>
        /// Exposes New as 1 or 0 for the save routine. IsDeleted below does the same from Deleted.
        /// </summary>
        [RSavedProperty("", "IsNew")]
        public decimal IsNew
        {
            get
            {
                return (New ? 1 : 0);
            }
        }

        [RSavedProperty("", "Deleted")]
        public decimal IsDeleted
        {
            get
            {
                return (Deleted ? 1 : 0);
            }
        }
        #endregion
    }
}
