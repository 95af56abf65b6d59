/*
 * Holds a read-only collection of suspect-operation codes, filled through
 * OES.SuspectOperationCodes2_Get for one operational document ID. It also holds an equality
 * comparer that treats two codes as duplicates when both CodeID and IsMain match.
 */
using System.Collections.Generic;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.Legal;

namespace QUARATOR.FinancialMonitoring.Oes
{
    /// <summary>
    /// Коллекция кодов подозрительных операций
    /// </summary>
    [RReadCollection("OES.SuspectOperationCodes2_Get", AutoAddErrorParam = false, Method = RReadMethod.json)]
    class RSuspectOperationCodeCollection2 : RBaseObjectCollection<RSuspectOperationCode>
    {
        public RSuspectOperationCodeCollection2(decimal nOperationalDocumentID)
        {
            OperationalDocumentID = nOperationalDocumentID;
        }

        /// <summary>
        /// Passed to the read procedure as p_nSEID. It is set only by the constructor.
        /// </summary>
        [RServiceProperty("p_nSEID")]
        private decimal OperationalDocumentID { get; set; }
    }

    /// <summary>
    /// Компаратор одинаковых кодов спишфицирующих операцию
    /// </summary>
    class RSuspectOperationCodeComparer : IEqualityComparer<RSuspectOperationCode>
    {
        public bool Equals(RSuspectOperationCode x, RSuspectOperationCode y)
        { return x.CodeID == y.CodeID && x.IsMain == y.IsMain; }

        /// <summary>
        /// The hash uses the same two fields as Equals, so equal codes always share a hash.
        /// </summary>
        public int GetHashCode(RSuspectOperationCode obj)
        { return new { obj.CodeID, obj.IsMain }.GetHashCode(); }
    }
}
