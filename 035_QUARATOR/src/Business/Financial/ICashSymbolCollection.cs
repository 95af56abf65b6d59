namespace QUARATOR.Business.Financial
{
    using System.Collections.Generic;

    using Collection;
    using QUARATOR.Business.Financial;
    using QUARATOR.Common;

    /// <summary>
    /// Коллекция касссовых символов.
    /// </summary>
    public interface ICashSymbolCollection : IList<ICashSymbol>
    {
        /// <summary>
        ///Типовой документ.
        /// </summary>
        ITypicalOperationDocument BaseTypicalOperationDocument { get; }

        /// <summary>
        /// Поиск кассовых символов.
        /// </summary>        
        ICashSymbolCollection Find(string p_sCashSymbol);

        /// <summary>
        /// Finds one symbol by code and name together, where the one-argument overload returns a
        /// collection.
        /// </summary>
        ICashSymbol Find(string p_sCashSymbol, string p_sName);
    }
}
