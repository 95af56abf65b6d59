using System;
using QUARATOR.Business.Core;
using QUARATOR.Collection;

namespace QUARATOR.Financial.NormativeRates
{
    /// <summary>
    /// Представляет <see cref="INormativeRate">норматив</see> и содержит его
    /// текущее значение.
    /// </summary>
    public interface INormativeRate : IObject,
                                      IName
    {
        /// <summary>
        /// Тип норматива.
        /// </summary>
        IStandardCollectionItem RateType { get;}

        /// <summary>
        /// Дата установки значения.
        /// </summary>
        Nullable<DateTime> DateStart { get; }

        /// <summary>
        /// Значение норматива.
        /// </summary>
        Nullable<decimal> Value { get; }
    }
}
