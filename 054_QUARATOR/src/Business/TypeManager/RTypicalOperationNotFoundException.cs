using System;

using ErrorSeverity = QUARATOR.Common.ErrorSeverity;
using RGeneralException = QUARATOR.Common.RGeneralException;

namespace QUARATOR.Business.TypeManager
{
    /// -----------------------------------------------------------------------------
    /// <summary>
    /// Exception levée lorsqu'une opération typique n'est pas trouvée (Code OPTP invalide).
    /// </summary>
    /// -----------------------------------------------------------------------------
    public class RTypicalOperationNotFoundException : RGeneralException
    {
        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Constructeur.
        /// </summary>
        /// <param name="p_nOPTP">
        /// OPTP de l'opération typique non trouvée.
        /// </param>
        /// -----------------------------------------------------------------------------
        public RTypicalOperationNotFoundException(

            object p_nOPTP)
            :
            base("SM001", p_nOPTP.ToString())
        {

        }
    }
}
