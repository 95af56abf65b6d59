using QUARATOR.Common;
using System.Collections.Generic;

namespace QUARATOR.Business.Financial.Services
{
    /// <summary>
    /// Типы регистров в виде, пригодном для заполнение чек-листа
    /// </summary>
    [RReadCollection("TREASUREREG.TypesRegistersList_GetCRS", ColID="T80CNMK", AutoAddErrorParam = false, Method = RReadMethod.List)]
    public class RTypesRegistersList : RCollectionServiceAdapter
    {
        /// <summary>
        /// No filter parameters. Items are read as a list keyed by column T80CNMK.
        /// </summary>
        public RTypesRegistersList()
        {
        }
    }
}
