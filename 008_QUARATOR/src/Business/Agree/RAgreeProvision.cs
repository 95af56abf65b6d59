/*
 * Describes one security item of a credit agreement: its type, amount, registration and end dates,
 * description, owner, request, document kind and related agreement IDs. Stored properties call
 * CheckLoad before returning their field and raise a notification when set. The amount is
 * persisted in minimal currency units and exposed in currency units through GaranteeSumm, which
 * relies on GaranteeSummCurrency; that currency is not saved and is supplied by the
 * agreement-taking constructor or by RAgreeCreditProvisionCollection. VirtCheckValue adds a
 * warning or an error when the amount, type or description is missing.
 */
using System;
using System.Data;
using QUARATOR.Core;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Business.Money;

namespace QUARATOR.Business.Agree
{
    /// <summary>
    /// Сведения об обеспечении кредита
    /// </summary>
    [RLoadProcedure("Agreend.AgreeProvision_GetCRS", AutoAddErrorParam = false)]
    [RDeleteProcedure("Agreend.Delete_AgreeProvision", AutoAddErrorParam = true)]
    [RSavedProcedure("Agreend.Save_AgreeProvision", AutoAddErrorParam = true)]
    [RSavedClassProperty("", "IsNew", "New", SavedOraType = DbParameterType.AdoInt, SavedDirection = ParameterDirection.Input)]
    public class RAgreeProvision : RObject
    {
        /// <summary>
        /// Leaves GaranteeSummCurrency null, so GaranteeSumm reads null and cannot take a non-null
        /// value until a currency is set.
        /// </summary>
        public RAgreeProvision()
            : base()
        { }

        /// <summary>
        /// Sets the agreement reference and currency but no object ID; the field is written
        /// directly, so no notification is raised for AgreementID.
        /// </summary>
        public RAgreeProvision(RBaseAgree agree)
            : base()
        {
            this.agreementID = agree.ID;
            this.GaranteeSummCurrency = agree.AgreeCurrency;
        }

        private decimal agreementID;
        /// <summary>
        /// Соглашение
        /// N45AGID
        /// </summary>
        [RSavedProperty("N45AGID", "AgreementID")]
        public decimal AgreementID
        {
            get { CheckLoad(); return agreementID; }
            set
            {
                agreementID = value;
                NotifyPropertyChanged(() => AgreementID);
            }
        }

        private decimal? guaranteeType;
        /// <summary>
        /// Тип обеспечения
        /// N45GTYP
        /// </summary>
        [RValidateProperty]
        [RSavedProperty("N45GTYP", "GuaranteeType")]
        public decimal? GuaranteeType
        {
            get { CheckLoad(); return guaranteeType; }
            set
            {
                guaranteeType = value;
                NotifyPropertyChanged(() => GuaranteeType);
            }
        }

        /// <summary>
        /// Persisted amount; GaranteeSumm writes it rounded to a whole number of minimal units, and
        /// outside the class it is reached only through that property.
        /// </summary>
        private decimal? garanteeSummInMinimalUnits;
        /// <summary>
        /// Величина суммы обеспечения в минимальных единицах валюты
        /// N45GSUM
        /// </summary>
        [RSavedProperty("N45GSUM", "GaranteeSumm")]
        private decimal? GaranteeSummInMinimalUnits
        {
            get { CheckLoad(); return garanteeSummInMinimalUnits; }
            set
            {
                garanteeSummInMinimalUnits = value;
                NotifyPropertyChanged(() => GaranteeSummInMinimalUnits);
            }
        }

        /// <summary>
        /// Величина суммы обеспечения
        /// </summary>
        public QUARATOR.Business.Money.ICurrency GaranteeSummCurrency
        {
            // Not persisted, as it has no RSavedProperty, so a loaded item has no currency until
            // one is assigned; RAgreeCreditProvisionCollection assigns it to every item it loads.
            get;
            set;
        }

        /// <summary>
        /// N45GSUM
        /// </summary>
        [RValidateProperty]
        public decimal? GaranteeSumm
        {
            // Multiplies the stored minimal units by CRCF and rounds to CRRM decimals, e.g. 250000
            // units with CRCF 0.01 and CRRM 2 read as 2500.00; without a stored value or a
            // currency it reads null. The ?? 0 only turns a null product into 0 before rounding.
            get
            {
                if (GaranteeSummInMinimalUnits.HasValue && GaranteeSummCurrency != null)
                {
                    return Math.Round(((GaranteeSummInMinimalUnits * GaranteeSummCurrency.CRCF) ?? 0), GaranteeSummCurrency.CRRM);
                }
                else
                {
                    return null;
                }
            }
            // Divides by CRCF and rounds to 0 decimals with banker's rounding, so with CRCF 0.01
            // the amounts 10.005 and 10.015 are stored as 1000 and 1002. A non-null value requires
            // GaranteeSummCurrency, whose CRCF is read without a null check; the private setter
            // raises its own notification before this one.
            set
            {
                if (value != null)
                {
                    GaranteeSummInMinimalUnits = Math.Round(((value / GaranteeSummCurrency.CRCF) ?? 0), 0);
                }
                else
                {
                    GaranteeSummInMinimalUnits = null;
                }
                NotifyPropertyChanged(() => GaranteeSumm);
            }
        }

        /// <summary>
        /// Non-nullable, so a new item holds DateTime.MinValue until a value is set or loaded.
        /// </summary>
        private DateTime garanteeDateReg;

        /// <summary>
        /// Дата регистрации
        /// N45GDTR
        /// </summary>
        [RSavedProperty("N45GDTR", "GaranteeDateReg")]
        public DateTime GaranteeDateReg
        {
            get { CheckLoad(); return garanteeDateReg; }
            set
            {
                garanteeDateReg = value;
                NotifyPropertyChanged(() => GaranteeDateReg);
            }
        }

        private string description;
        /// <summary>
        /// Описание
        /// N45DESC
        /// </summary>
        [RSavedProperty("N45DESC", "Description")]
        [RValidateProperty]
        public string Description
        {
            get { CheckLoad(); return description; }
            set
            {
                description = value;
                NotifyPropertyChanged(() => Description);
            }
        }

        private decimal? garanteeAgreementID;
        /// <summary>
        /// Кредитное соглашение (для залога)
        /// N45GAID
        /// </summary>
        [RSavedProperty("N45GAID", "GaranteeAgreementID")]
        public decimal? GaranteeAgreementID
        {
            get { CheckLoad(); return garanteeAgreementID; }
            set
            {
                garanteeAgreementID = value;
                NotifyPropertyChanged(() => GaranteeAgreementID);
            }
        }

        private DateTime? agreeGaranteeDateEnd;
        /// <summary>
        /// Текущая дата окончания дейсвия обеспечения
        /// N45AGDE
        /// </summary>
        [RSavedProperty("N45AGDE", "AgreeGaranteeDateEnd")]
        public DateTime? AgreeGaranteeDateEnd
        {
            get { CheckLoad(); return agreeGaranteeDateEnd; }
            set
            {
                agreeGaranteeDateEnd = value;
                NotifyPropertyChanged(() => AgreeGaranteeDateEnd);
            }
        }

        private decimal archDate;

        /// <summary>
        /// Дата архивации
        /// N45_ARH
        /// </summary>
        [RSavedProperty("N45_ARH", "ArchDate")]
        public decimal ArchDate
        {
            get { CheckLoad(); return archDate; }
            set
            {
                archDate = value;
                NotifyPropertyChanged(() => ArchDate);
            }
        }

        private decimal objectID;

        /// <summary>
        /// Объект залога
        /// N45OBID
        /// </summary>
        [RSavedProperty("N45OBID", "ObjectID", DeleteName = "p_nOBID")]
        public decimal ObjectID
        {
            get { CheckLoad(); return objectID; }
            set
            {
                objectID = value;
                NotifyPropertyChanged(() => ObjectID);
            }
        }

        private decimal? agreeType;
        /// <summary>
        /// Тип обеспечения
        /// N45AGTP
        /// </summary>
        [RSavedProperty("N45AGTP", "AgreeType")]
        public decimal? AgreeType
        {
            get { CheckLoad(); return agreeType; }
            set
            {
                agreeType = value;
                NotifyPropertyChanged(() => AgreeType);
            }
        }

        private decimal? qualityGuarantee;
        /// <summary>
        /// Качество поручительства
        /// N45QGAR
        /// </summary>
        [RSavedProperty("N45QGAR", "QualityGuarantee")]
        public decimal? QualityGuarantee
        {
            get { CheckLoad(); return qualityGuarantee; }
            set
            {
                qualityGuarantee = value;
                NotifyPropertyChanged(() => QualityGuarantee);
            }
        }

        private decimal? ownerID;
        /// <summary>
        /// Идентификатор собственника/ручасителя
        /// N45MBID
        /// </summary>
        [RSavedProperty("N45MBID", "OwnerID")]
        public decimal? OwnerID
        {
            get { CheckLoad(); return ownerID; }
            set
            {
                ownerID = value;
                NotifyPropertyChanged(() => OwnerID);
            }
        }

        private decimal? ownerTypeID;
        /// <summary>
        /// Тип собственника/поручителя 
        /// N45MBST
        /// </summary>
        [RSavedProperty("N45MBST", "OwnerTypeID")]
        public decimal? OwnerTypeID
        {
            get { CheckLoad(); return ownerTypeID; }
            set
            {
                ownerTypeID = value;
                NotifyPropertyChanged(() => OwnerTypeID);
            }
        }

        private decimal? requestID;
        /// <summary>
        /// Заявка
        /// N45RQID
        /// </summary>
        [RSavedProperty("N45RQID", "RequestID")]
        public decimal? RequestID
        {
            get { CheckLoad(); return requestID; }
            set
            {
                requestID = value;
                NotifyPropertyChanged(() => RequestID);
            }
        }

        private decimal? documentType;
        /// <summary>
        /// Вид документа
        /// N45DCTP
        /// </summary>
        [RSavedProperty("N45DCTP", "DocumentType")]
        public decimal? DocumentType
        {
            get { CheckLoad(); return documentType; }
            set
            {
                documentType = value;
                NotifyPropertyChanged(() => DocumentType);
            }
        }

        /// <summary>
        /// Runs the base checks first and then adds one rule for each of the three properties
        /// marked RValidateProperty; any other property name returns the base result unchanged.
        /// Each rule reads the property's current value rather than propValue, so it reflects what
        /// the object holds at the time of the call.
        /// </summary>
        protected override QUARATOR.Core.IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            QUARATOR.Core.IErrorCollection errors = base.VirtCheckValue(propName, propValue);
            switch (propName)
            {
                case "GaranteeSumm":
                    // Null and zero both count as missing; a missing currency also lands here,
                    // since GaranteeSumm then reads null.
                    if (GaranteeSumm == null || GaranteeSumm == 0)
                        errors.Add(new RWarning("TEXT", "Не задана сумма обеспечения"));
                    break;
                case "GuaranteeType":
                    // A missing type is the only case reported with RError rather than RWarning.
                    if (GuaranteeType == null)
                        errors.Add(new RError("TEXT", "Не задан вид обеспечения"));
                    break;
                case "Description":
                    // Null and empty strings count as missing; a whitespace-only description
                    // passes.
                    if (String.IsNullOrEmpty(Description))
                        errors.Add(new RWarning("TEXT", "Не задано описание обеспечения"));
                    break;
            }
            // The collection returned by the base call is passed back, with any entries added
            // above.
            return errors;
        }
    }
}
