/*
 * Declares parameter sets for three database routines that delete, insert and update a typical
 * user analytical sign, and each property is passed under the routine parameter name given in its
 * attribute. Insert inherits delete's two parameters and adds six more. Update inherits all of
 * insert's, so callers can build either insert or update in a variable of the insert type and fill
 * it the same way.
 */
using QUARATOR.Business.Core;
using QUARATOR.Common;

namespace QUARATOR.Business.Financial.Internal.Service
{
    #region RTypicalUserAnalyticalSignDeleteService

    [RServiceName("FINANCIALSHEMA.TypicalUserSign_Delete", AutoAddErrorParam = true)]
    internal class RTypicalUserAnalyticalSignDeleteService : RExecServiceAdapter
    {
        [RServiceProperty("p_nIDTP")]
        public decimal TypicalDocumentID { get; set; }

        [RServiceProperty("p_sCODE")]
        public string Code { get; set; }

    }

    #endregion

    #region RTypicalUserAnalyticalSignInsertService

    [RServiceName("FINANCIALSHEMA.TypicalUserSign_Insert", AutoAddErrorParam = true)]
    internal class RTypicalUserAnalyticalSignInsertService : RTypicalUserAnalyticalSignDeleteService
    {
        [RServiceProperty("p_nOTYP")]
        public decimal OTYP { get; set; }

        [RServiceProperty("p_nMBST")]
        public decimal MBST { get; set; }

        [RServiceProperty("p_nINCD")]
        public decimal INCD { get; set; }

        [RServiceProperty("p_sNAME")]
        public string Name { get; set; }

        [RServiceProperty("p_sSQL")]
        public string SQL { get; set; }

        [RServiceProperty("p_nIDLS")]
        public decimal? IDLS { get; set; }        
    }

    #endregion

    #region RTypicalUserAnalyticalSignUpdateService

    /// <summary>
    /// Adds no members, so it sends exactly the insert parameter set to the update routine.
    /// </summary>
    [RServiceName("FINANCIALSHEMA.TypicalUserSign_Update", AutoAddErrorParam = true)]
    internal class RTypicalUserAnalyticalSignUpdateService : RTypicalUserAnalyticalSignInsertService
    {
        //Для удобства наследуем
    }

    #endregion
}
