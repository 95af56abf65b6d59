/*
 * A typical agreement period made of a unit count and a unit type ID, such as 18 units of the
 * month type. The matching unit item is looked up in the duration unit list on demand and cached.
 * Setting either the ID or the item clears the cache and notifies both properties.
 */
using System;
using System.Runtime.Serialization;
using QUARATOR.Common;
using QUARATOR.Collection;

namespace QUARATOR.BankProduct.Product
{
    /// <summary>
    /// Описывается типичный срок договора. Так например - 180 дней, 18 месяцев, 5 лет
    /// </summary>
    [DataContract(Namespace = "BankProduct")]
    public class RTypicalAgreePeriod : RBaseObject
    {
        private decimal nPeriodUnitCount;
        private String sPeriodUnitTypeID;
        /// <summary>
        /// Cached result of the unit lookup; cleared whenever the unit type or its ID is set.
        /// </summary>
        private RStandardCollectionItem objPeriodUnitType;

        public RTypicalAgreePeriod()
            : base()
        {
        }

        /// <summary>
        /// Stores both values directly, without change notifications.
        /// </summary>
        public RTypicalAgreePeriod(String p_sPeriodUnitTypeID, decimal p_nPeriodUnitCount)
        {
            nPeriodUnitCount = p_nPeriodUnitCount;
            sPeriodUnitTypeID = p_sPeriodUnitTypeID;
        }

        public decimal PeriodUnitCount
        {
            set
            {
                nPeriodUnitCount = value;
                NotifyPropertyChanged(() => this.PeriodUnitCount);
            }
            get
            {
                return nPeriodUnitCount;
            }
        }

        public String PeriodUnitTypeID
        {
            set
            {
                this.sPeriodUnitTypeID = value;
                this.objPeriodUnitType = null;
                NotifyPropertyChanged(() => this.PeriodUnitTypeID);
                NotifyPropertyChanged(() => this.PeriodUnitType);
            }
            get
            {
                // A null or empty ID is replaced by "D" and stored, so a freshly created period
                // reports "D". Setting PeriodUnitType to null stores an empty string, which also
                // reads back as "D".
                if (String.IsNullOrEmpty(sPeriodUnitTypeID))
                    sPeriodUnitTypeID = "D";
                return sPeriodUnitTypeID;
            }
        }

        public RStandardCollectionItem PeriodUnitType
        {
            set
            {
                // Only the item's StringID is kept. The cache is cleared so the next read looks
                // the item up again.
                if (value != null)
                    sPeriodUnitTypeID = value.StringID;
                else
                    sPeriodUnitTypeID = String.Empty;

                objPeriodUnitType = null;
                NotifyPropertyChanged(() => this.PeriodUnitType);
                NotifyPropertyChanged(() => this.PeriodUnitTypeID);
            }
            get
            {
                // Resolved once from the duration unit list and cached until the unit type or its
                // ID is set.
                if (objPeriodUnitType == null && !String.IsNullOrEmpty(this.PeriodUnitTypeID))
                {
                    objPeriodUnitType = RBankProductCollectionPull.AvailableDurationUnitTypeList.FindByID(PeriodUnitTypeID);
                }

                return objPeriodUnitType;
            }
        }

        /// <summary>
        /// The copy is filled through the property setters, so it raises its own notifications. The
        /// cached unit item is not copied and is looked up again on the copy's first read.
        /// </summary>
        public override Object Clone()
        {
            return new RTypicalAgreePeriod()
            {
                PeriodUnitCount = this.PeriodUnitCount,
                PeriodUnitTypeID = this.PeriodUnitTypeID
            };
        }
    }
}
