/*
 * Remittance document that presents the inherited cash-symbol code and description as an
 * ICashSymbol. The getter builds an RCashSymbol from the CSymbolCode and Desc fields and caches
 * it. The setter writes those fields back and clears the cache, so the next read rebuilds the
 * symbol from the stored values.
 */
#region Using Directives

using System;
using QUARATOR.Business.Core;
using QUARATOR.Business.Financial;
using QUARATOR.Common;
using QUARATOR.Business.Client;
using QUARATOR.BusinessFactory;
using  QUARATOR.ExternalSystem;
#endregion

namespace QUARATOR.Business.Payment
{
    /// <summary>
    /// Описывает сущность "Перевод"
    /// </summary>
    public class RRemittanceClientSourceDoc:RBaseClientSourceDoc
    {

        #region construcrors

        public RRemittanceClientSourceDoc(decimal id, String name) : base(id, name) { }
        public RRemittanceClientSourceDoc(decimal id, Int64 type) : base(id, type) { }
        public RRemittanceClientSourceDoc(decimal id) : base(id) { }
        public RRemittanceClientSourceDoc() : base(false) { }
        public RRemittanceClientSourceDoc(bool bNew) : base(bNew) { }

        #endregion

        #region Property
       
        private ICashSymbol objCashSymbol;

        public ICashSymbol CashSymbol
        {
            get
            {
                if (objCashSymbol == null)
                {
                    // A null or empty code gives null and leaves the cache empty, so each read
                    // checks again until a code is present.
                    if (String.IsNullOrEmpty(CSymbolCode))
                    {
                        objCashSymbol = null;
                    }
                    else
                    {
                        // Only Code and Name are filled, from CSymbolCode and Desc.
                        objCashSymbol = new RCashSymbol
                                                 {
                                                     Code = CSymbolCode,
                                                     Name = Desc,
                                                 };
                    }

                }
                return objCashSymbol;
            }

            set
            {
                if (value != null)
                {
                    Desc = value.Name;
                    CSymbolCode = value.Code;
                }
                else
                {
                    Desc = string.Empty;
                    CSymbolCode = string.Empty;
                }
                // Because the cache is cleared rather than set to value, the getter later returns
                // a fresh RCashSymbol, not the assigned instance. Assigning null empties both
                // fields.
                objCashSymbol = null;
                NotifyPropertyChanged(()=>CashSymbol);
            }

        }

        #endregion
    }
}
