/*
 * Holds one agreement's mandatory-payment settings: a threshold stored in minimal currency units,
 * a time unit and count, an offset, an archive value and a type flag that says whether the
 * threshold is an amount or a percent. Stored properties call CheckLoad before returning their
 * field, and most setters raise both their own notification and a general "Changed" one.
 * ThresholdMinSum converts the threshold to currency units using ThresholdMinSumCurrency, which is
 * not saved and comes from the agreement-taking constructor or from RAgreeLiabilityCollection.
 */
using System;
using System.Data;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Business.Money;
namespace QUARATOR.Business.Agree
{
    /// <summary>
    /// Сведения об обязательных платежах кредита
    /// </summary>
    [RLoadProcedure("Agreend.LoadAgreeLiability", AutoAddErrorParam = false)]
    [RDeleteProcedure("Agreend.DeleteAgreeLiability", AutoAddErrorParam = true)]
    [RSavedProcedure("Agreend.SaveAgreeLiability", AutoAddErrorParam = true)]
    [RSavedClassProperty("", "IsNew", "New", SavedOraType = DbParameterType.AdoInt, SavedDirection = ParameterDirection.Input)]
    public class RAgreeLiability : RObject
    {
        /// <summary>
        /// Uses one value for both the object ID and the agreement ID, so a liability is keyed by
        /// its agreement; no currency is set, so ThresholdMinSum reads null until one is assigned.
        /// </summary>
        public RAgreeLiability(decimal id)
            : base()
        {
            this.SetID(id);
            this.agreementID = id;
        }

        /// <summary>
        /// Keys the object the same way as the decimal constructor and also takes the agreement's
        /// currency, so ThresholdMinSum can be read and written at once.
        /// </summary>
        public RAgreeLiability(RBaseAgree agree)
            : base()
        {
            this.SetID(agree.ID);
            this.agreementID = agree.ID;
            this.ThresholdMinSumCurrency = agree.AgreeCurrency;
        }

        public RAgreeLiability()
            : base()
        { }


        private decimal agreementID;
        /// <summary>
        /// Номер кредитного соглашения
        /// </summary>
        [RSavedProperty("N47AGID", "AgreementID", DeleteName = "n_AgreementID")]
        public decimal AgreementID
        {
            get { CheckLoad(); return agreementID; }
            set
            {
                agreementID = value;
                NotifyPropertyChanged(() => AgreementID);
                this.NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Persisted form of the threshold; ThresholdMinSum writes it rounded to a whole number of
        /// minimal units, and outside the class it is reached only through that property.
        /// </summary>
        private decimal? thresholdMinSumInMinimalUnits;
        /// <summary>
        /// Величина суммы порогового остатка в минимальных единицах валюты
        /// </summary>
        [RSavedProperty("N47THMS", "ThresholdMinSum", DeleteName = "n_ThresholdMinSum")]
        private decimal? ThresholdMinSumInMinimalUnits
        {
            get { CheckLoad(); return thresholdMinSumInMinimalUnits; }
            set
            {
                thresholdMinSumInMinimalUnits = value;
                NotifyPropertyChanged(() => ThresholdMinSumInMinimalUnits);
            }
        }
        /// <summary>
        /// Величина суммы порогового остатка
        /// </summary>
        public QUARATOR.Business.Money.ICurrency ThresholdMinSumCurrency
        {
            get;
            set;
        }
        /// <summary>
        /// Multiplies the stored minimal units by the currency's CRCF and rounds to CRRM decimals;
        /// with CRCF 0.01 and CRRM 2, a stored 12345 reads as 123.45. It reads null when either the
        /// stored value or the currency is missing.
        /// </summary>
        public decimal? ThresholdMinSum
        {
            get
            {
                if (ThresholdMinSumInMinimalUnits.HasValue &&
                    ThresholdMinSumCurrency != null)
                {
                    return Math.Round((ThresholdMinSumInMinimalUnits * ThresholdMinSumCurrency.CRCF).Value,
                        ThresholdMinSumCurrency.CRRM);
                }
                else
                    return null;
            }
            // Divides by CRCF and rounds to 0 decimals with Math.Round's default to-even rule:
            // with CRCF 0.01, 123.456 becomes 12345.6 and is stored as 12346, which reads back as
            // 123.46. A non-null value needs ThresholdMinSumCurrency set, because its CRCF is read
            // without a null check.
            set
            {
                if (value.HasValue)
                {
                    ThresholdMinSumInMinimalUnits = Math.Round((value / ThresholdMinSumCurrency.CRCF).Value, 0);
                }
                else
                    ThresholdMinSumInMinimalUnits = null;

                NotifyPropertyChanged(() => ThresholdMinSum);
            }
        }
        private string unitOfTimeMeasureValue;
        /// <summary>
        /// Единицы измерения времени
        /// </summary>
        [RSavedProperty("N47UTMV", "UnitOfTimeMeasureValue")]
        public string UnitOfTimeMeasureValue
        {
            get { CheckLoad(); return unitOfTimeMeasureValue; }
            set
            {
                unitOfTimeMeasureValue = value;
                NotifyPropertyChanged(() => UnitOfTimeMeasureValue);
                this.NotifyPropertyChanged("Changed");
            }
        }

        private decimal? unitOfTimeMeasureNumber;
        /// <summary>
        /// Единицы измерения времени, кол-во
        /// </summary>
        [RSavedProperty("N47UTMN", "UnitOfTimeMeasureNumber")]
        public decimal? UnitOfTimeMeasureNumber
        {
            get { CheckLoad(); return unitOfTimeMeasureNumber; }
            set
            {
                unitOfTimeMeasureNumber = value;
                NotifyPropertyChanged(() => UnitOfTimeMeasureNumber);
                this.NotifyPropertyChanged("Changed");
            }
        }

        private decimal archDate;
        /// <summary>
        /// Архівна дата
        /// </summary>
        [RSavedProperty("N47_ARH", "ArchDate")]
        public decimal ArchDate
        {
            get { CheckLoad(); return archDate; }
            set
            {
                archDate = value;
                NotifyPropertyChanged(() => ArchDate);
                this.NotifyPropertyChanged("Changed");
            }
        }

        private decimal? dayOffset;
        /// <summary>
        /// Мораторий на срок или кол-во Дней
        /// </summary>
        [RSavedProperty("N47DOFS", "DayOffset")]
        public decimal? DayOffset
        {
            get { CheckLoad(); return dayOffset; }
            set
            {
                dayOffset = value;
                NotifyPropertyChanged(() => DayOffset);
                this.NotifyPropertyChanged("Changed");
            }
        }

        private decimal? type;
        /// <summary>
        /// Тип величины суммы
        /// [N47TYPE] - значение=0 - Показатель в гривне; значение=1 - Процент
        /// </summary>
        [RSavedProperty("N47TYPE", "Type_", DeleteName = "n_Type")]
        public decimal? Type
        {
            get
            {
                CheckLoad();
                return type;
            }
            set
            {
                type = value;

                NotifyPropertyChanged(() => Type);
                NotifyPropertyChanged(() => LiabilityType);
                this.NotifyPropertyChanged("Changed");
            }
        }

        private LiabilityType u_liabilityType;

        /// <summary>
        /// Recomputed from Type on every read: null or 0 gives Liability and any other value gives
        /// LiabilityPercent, so the backing field only keeps the last computed or assigned value.
        /// </summary>
        public LiabilityType LiabilityType
        {
            get
            {
                CheckLoad();
                if (Type == null || Type.Value == 0)
                    u_liabilityType = LiabilityType.Liability;
                else
                    u_liabilityType = LiabilityType.LiabilityPercent;
                return u_liabilityType;
            }
            // Writes the type field directly, 0 for Liability and 1 otherwise, instead of going
            // through Type, so Type's setter and its "Changed" notification are skipped; the two
            // RaisePropertyChanged calls announce both views of the value.
            set
            {
                u_liabilityType = value;
                if (u_liabilityType == LiabilityType.Liability)
                    type = 0;
                else
                    type = 1;

                RaisePropertyChanged(() => LiabilityType);
                RaisePropertyChanged(() => Type);
            }
        }


        /// <summary>
        /// Another liability that is not marked Deleted is compared by value unless both IDs are 0,
        /// in which case only the same instance matches; null, other types and deleted liabilities
        /// fall to base.Equals. ThresholdMinSum is compared after conversion, so two liabilities
        /// without a currency both read null there and match on that part.
        /// </summary>
        public override bool Equals(object obj)
        {
            RAgreeLiability liab = obj as RAgreeLiability;
            if (liab != null && !liab.Deleted)
            {
                if (liab.ID == 0 && this.ID == 0)
                    return object.ReferenceEquals(liab, this);
                else
                    return liab.AgreementID == this.AgreementID &&
                        liab.ThresholdMinSum == this.ThresholdMinSum &&
                        liab.LiabilityType == this.LiabilityType;
            }
            else
                return base.Equals(obj);
        }
    }
}
