namespace QUARATOR.Business.Money
{
    using System.Collections.Generic;
    using QUARATOR.Business.Money;

    using QUARATOR.Collection;
    
    using Core;

    /// <summary>
    /// Currency set. Find looks up by numeric code, and callers should allow for no match.
    /// </summary>
    public interface ICurrencyCollection : ICollection<ICurrency>
    {
		/// <summary>
		/// Поиск валюты по коду.
		/// </summary>
		ICurrency Find(decimal curc);
	}
}
