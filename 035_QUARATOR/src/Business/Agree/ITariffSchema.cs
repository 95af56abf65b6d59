/*
 * Holds Decimal codes that callers can set, together with a read-only TariffName.
 */
using System;
using QUARATOR.Business.Core;
using QUARATOR.Business.Document;
namespace QUARATOR.Business.Agree
{
    public interface ITariffSchema : IBaseObject 
    {
        // свойства маппинга
        Decimal InterestShemaCode { get; set; }
        Decimal TariffShemaPurposeCode { get; set; }
        Decimal Arch { get; set; }
        /// <summary>
        /// Unlike the other members, this property has no setter.
        /// </summary>
        String TariffName { get; }  // наименование ТС
    }
}
