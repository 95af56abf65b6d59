/*
 * Declares a fee-calculation contract for dual-currency remittances: GetSumm takes a connection,
 * user, sender country and point, receiver address and point, send amount and pay currency, and
 * returns a fee collection.
 */
using QUARATOR.Common;
using QUARATOR.Business.Address;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Money;
using QUARATOR.External_System;
namespace QUARATOR.Business.External_System.Service
{
    public interface IDualCurrencyRemittanceGetCalculateFeeSumm
    {
        RDualCurrencyRemittanceCalculateFeeSummCollection GetSumm(IRSaveProvider pConnection, IUser User, ICountry SenderCountry, RPointOfService Sender, RPopulationAggregateStructure ReceiverAddress, RPointOfService Receiver, ISum SendAmount, ICurrency PayCurrency);
        bool CanCalculate(RPopulationAggregateStructure ReceiverAddress, RPointOfService ReceiverPoint);
        /// <summary>
        /// Takes the previous and the current receiver address, so an implementation can compare
        /// them.
        /// </summary>
        bool NeedCalculate(RPopulationAggregateStructure LastReceiverAddress, RPopulationAggregateStructure ReceiverAddress);
    }
}
