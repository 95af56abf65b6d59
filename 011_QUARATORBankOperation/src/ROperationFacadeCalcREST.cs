/*
 * Exposes CalcREST on the operation facade under the QUARATORDeprecated and
 * RAdministrativeSessionExec attributes, passing the date, phase and key/value parameters straight
 * to ROperationFacadeCalc.CalcREST and returning its result.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Business.BankOperation;
using QUARATOR.Common;
using QUARATOR.Shared;
using QUARATOR.Params;
using QUARATOR.SystemAttribute;

namespace QUARATOR.BankOperation
{
    public static partial class ROperationFacade
    {
        [QUARATORDeprecated][RAdministrativeSessionExec]
        public static RRestCalculateResult CalcREST(System.DateTime restDate, int phase,
            List<KeyValuePair<string, string>> restParams)
        {
            return ROperationFacadeCalc.CalcREST(restDate, phase, restParams);
        }
    }
}
