/*
 * Holds the parameters for a collection read from PROVIDER_ONLINE.Points_GetPointsByParamCRS,
 * which the RReadCollection attribute names with the DataProvider read method. Properties tagged
 * RServiceProperty carry parameter names such as p_SystemName or p_CODE. The RNonServiceProperty
 * ones hold the currency, the address and the mode as objects. Private getters turn these into
 * plain values for p_CURC, p_CODE and p_IsUnAddressed. Missing strings and objects come out as
 * empty strings or zero, never null.
 */
using System;
using QUARATOR.Common;
using QUARATOR.Business.Money;
using QUARATOR.Business.Address.ReferenceBooks;
namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels {
    /// <summary>
    /// Менеджер для получения списка объединенных поставщиком точек приема
    /// </summary>
    [RReadCollection("PROVIDER_ONLINE.Points_GetPointsByParamCRS", Method = RReadMethod.DataProvider)]
    internal class RGetUnionProviderPointsService : RCollectionServiceAdapter {
        /// <summary>
        /// Chains to the parameterless constructor, then stores each argument; the setters only
        /// assign, so the order of assignment does not matter.
        /// </summary>
        public RGetUnionProviderPointsService(string systemName, RCurrency currency, decimal serviceID, RAddressReferenceBookElement address, AddressedPointModes addressedPointMode, string streetName)
            : this() {            
            this.Currency = currency;
            this.SystemName = systemName;
            this.ServiceID = serviceID;
            this.Address = address;
            this.AddressedPointMode = addressedPointMode;
            this.StreetName = streetName;
        }
        /// <summary>
        /// Конструктор для создания без параметров
        /// </summary>
        public RGetUnionProviderPointsService() {}
        /// <summary>
        /// Stays null until set; CurrencyID then reports zero rather than failing.
        /// </summary>
        private RCurrency currency = null;
        /// <summary>
        /// Валюта операции
        /// </summary>
        [RNonServiceProperty]
        public RCurrency Currency {
            get { return this.currency; }
            set { this.currency = value; }
        }

        /// <summary>
        /// When null, AddressCode returns an empty string instead of an external code.
        /// </summary>
        private RAddressReferenceBookElement address = null;
        /// <summary>
        /// Адрес
        /// </summary>
        [RNonServiceProperty]
        public RAddressReferenceBookElement Address
        {
            get { return this.address; }
            set { this.address = value; }
        }

        /// <summary>
        /// Starts as AddreseddMode, the enum's zero value, unless the constructor or setter changes
        /// it.
        /// </summary>
        private AddressedPointModes addressedPointMode;
        [RNonServiceProperty]
        public AddressedPointModes AddressedPointMode
        {
            get { return addressedPointMode; }
            set { addressedPointMode = value; }
        }


        #region Значения для параметров сервиса
        /// <summary>
        /// Режимы адресного поиска в сервисе
        /// </summary>
        public enum AddressedPointModes { AddreseddMode = 0, UnAddressedRegionMode = 1, UnAddressedRealMode = 2}

        /// <summary>
        /// Casts the enum through Int32 to decimal, so UnAddressedRealMode becomes 2m and
        /// AddreseddMode becomes 0m.
        /// </summary>
        [RServiceProperty("p_IsUnAddressed")]
        private decimal AddressedPointModeID
        {
            get { return Convert.ToDecimal((Int32)AddressedPointMode); }
        }

        private string systemName = null;
        /// <summary>
        /// Системное имя поставщика
        /// </summary>
        [RServiceProperty("p_SystemName")]
        public string SystemName {
            get {
                // Replaces null with an empty string on first read, so the parameter is never null
                // even after the setter is given null.
                if (systemName == null) systemName = String.Empty;
                return systemName;
            }
            set {
                systemName = value;
            }
        }

        /// <summary>
        /// Код символа валюты
        /// </summary>
        [RServiceProperty("p_CURC")]
        private decimal CurrencyID {
            get {
                // Uses the currency's ID; with no currency the parameter is Decimal.Zero.
                if (currency != null) return currency.ID;
                else return Decimal.Zero;
            }
        }

        /// <summary>
        /// Defaults to zero when no service code is given.
        /// </summary>
        decimal serviceID = Decimal.Zero;
        /// <summary>
        /// Код сервиса поставщика
        /// </summary>
        [RServiceProperty("p_ServiceID")]
        public decimal ServiceID
        {
            get { return this.serviceID; }
            set { this.serviceID = value; }
        }

        /// <summary>
        /// Код адреса
        /// </summary>
        [RServiceProperty("p_CODE")]
        private string AddressCode
        {
            get {
                // Sends the address element's ExternalCode, or an empty string when no address is
                // set.
                if (address != null) return address.ExternalCode;
                else return String.Empty;
            }
        }


        private string streetName = null;
        /// <summary>
        /// Название улицы
        /// </summary>
        [RServiceProperty("p_StreetName")]
        public string StreetName
        {
            get {
                // Same null-to-empty rule as SystemName, so p_StreetName is an empty string when
                // no street is given.
                if (streetName == null) streetName = String.Empty;
                return streetName;
            }
            set { this.streetName = value; }
        }
        #endregion
    }
}
