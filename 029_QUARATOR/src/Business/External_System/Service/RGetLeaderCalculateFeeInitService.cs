/*
 * Parameter holder for the calculate-tariff init procedure. The constructor stores the user,
 * points of service, destination address, amount and currency as plain properties marked
 * non-service, and private read-only properties carrying service names derive the values actually
 * sent. Each derived value turns a missing source object into null, or into an empty string for
 * the text parameters, instead of failing. Error parameter handling is turned on for this call.
 */
namespace QUARATOR.Business.External_System.Service
{
	using QUARATOR.Business.Address;
	using QUARATOR.Business.BankTopology;
	using QUARATOR.Business.Core;
	using QUARATOR.Business.Money;
	using QUARATOR.Common;
	using QUARATOR.External_System;

    [RServiceName("LEADER_ONLINE.Send_CalculateTariffInit", AutoAddErrorParam = true)]
    class RGetLeaderCalculateFeeInitService : RExecServiceAdapter
        {
            /// <summary>
            /// Only stores references; nothing is checked here, so missing objects show up as null
            /// or empty parameters when the service executes.
            /// </summary>
            public RGetLeaderCalculateFeeInitService(IUser User, RPointOfService Sender, RPopulationAggregateStructure DestinationPopulationAggregate, ISum PayAmount, ICurrency SendCurrency, RPointOfService Destination)
            {
                this.User = User;
                this.Sender = Sender;
                this.DestinationPopulationAggregate = DestinationPopulationAggregate;
                this.PayAmount = PayAmount;
                this.SendCurrency = SendCurrency;
                this.Destination = Destination;
            }

        #region Properties
    
            /// <summary>
    	    /// Получает или устанавливает User
    	    /// </summary>
    	    [RNonServiceProperty]	
            public IUser User
            {
                get;
                set;
            }

            /// <summary>
            /// Sends the user's ID, or null when no user is set.
            /// </summary>
            [RServiceProperty("p_nEMID")]
            private decimal? EMID
            {
                get
                {
                    if (User == null)
                        return null;

                    return User.ID;
                }
            }

            /// <summary>
    	    /// Получает или устанавливает DestinationPopulationAggregate
    	    /// </summary>
    	    [RNonServiceProperty]	
            public RPopulationAggregateStructure DestinationPopulationAggregate
            {
                get;
                set;
            }

            /// <summary>
    	    /// Получает или устанавливает Sender
    	    /// </summary>
    	    [RNonServiceProperty]	
            public RPointOfService Sender
            {
                get;
                set;
            }
            /// <summary>
    	    /// Получает или устанавливает Destination
    	    /// </summary>
    	    [RNonServiceProperty]
            public RPointOfService Destination
            {
                get;
                set;
            }

            /// <summary>
            /// Identifies the sending point by its ID; null when no sender is given.
            /// </summary>
            [RServiceProperty("p_nSourcePoint")]
            private decimal? SourcePoint
            {
                get
                {
                    if (Sender == null)
                        return null;
                    return Sender.ID;
                }
            }

            /// <summary>
    	    /// Получает или устанавливает ReceiverCountry
    	    /// </summary>
    	    [RNonServiceProperty]	
            public ICountry ReceiverCountry
            {
                get;
                set;
            }
            /// <summary>
            /// Uses the country's RefValue for the destination country ID, or null when the address
            /// or its country is missing.
            /// </summary>
            [RServiceProperty("p_nDestinationCountryID")]
            private decimal? DestinationCountryID
            {
                get
                {
                    if (DestinationPopulationAggregate == null|| DestinationPopulationAggregate.Country == null)
                        return null;
                    return DestinationPopulationAggregate.Country.RefValue;
                }
            }
            /// <summary>
            /// Sends the destination point's Name as text; an empty string, not null, when the
            /// address or its point is missing.
            /// </summary>
            [RServiceProperty("p_sDestinationCity")]
            private string DestinationCityID
            {
                get
                {
                    if (DestinationPopulationAggregate == null || DestinationPopulationAggregate.Point == null)
                        return string.Empty;
                    return DestinationPopulationAggregate.Point.Name;
                }
            }
            /// <summary>
            /// Sends the receiving point's Code, or an empty string when no destination point is
            /// set.
            /// </summary>
            [RServiceProperty("p_sDestinationPointCode")]

            private string DestinationPointCode
            {
                get
                {
                    if (Destination == null)
                        return string.Empty;
                    return Destination.Code;
                }
            }

            /// <summary>
    	    /// Получает или устанавливает PayAmount
    	    /// </summary>
    	    [RNonServiceProperty]	
            public ISum PayAmount
            {
                get;
                set;
            }
            /// <summary>
            /// The amount goes out in minimal units via AmountInMinimalUnit, not as a major-unit
            /// decimal.
            /// </summary>
            [RServiceProperty("p_nPayAmount")]
            private decimal? nPayAmount
            {
                get
                {
                    if (PayAmount == null)
                        return null;
                    return PayAmount.AmountInMinimalUnit;
                }
            }
            /// <summary>
            /// The pay currency is taken from the amount's own Currency, not from the SendCurrency
            /// property.
            /// </summary>
            [RServiceProperty("p_nPayCurrency")]
            private decimal? nPayCurrency
            {
                get
                {
                    if (PayAmount == null)
                        return null;
                    return PayAmount.Currency.ID;
                }
            }
            /// <summary>
            /// Sends the separately supplied currency's ID, or null when none was given.
            /// </summary>
            [RServiceProperty("p_nSendCurrency")]
            private decimal? nSendCurrency
            {
                get
                {
                    if (SendCurrency == null)
                        return null;
                    return SendCurrency.ID;
                }
            }

            /// <summary>
    	    /// Получает или устанавливает SendCurrency
    	    /// </summary>
    	    [RNonServiceProperty]	
            public ICurrency SendCurrency
            {
                get;
                set;
            }
        #endregion
    }
}
