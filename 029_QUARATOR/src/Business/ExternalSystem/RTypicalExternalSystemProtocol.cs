using System.Data;
using System.Linq;

using QUARATOR.Common;

namespace QUARATOR.Business.ExternalSystem
{
    /// <summary>
    /// A typical protocol of exchange with external systems.
    /// </summary>
    [RLoadProcedure("EXTERNAL_SYSTEM.TypicalProtocol_GetCRS", AutoAddErrorParam = false)]
    [RSavedProcedure("EXTERNAL_SYSTEM.TypicalProtocol_Save")]
    [RSavedClassProperty("p_nPRID", "p_nPRID", "ID", LoadOraType = DbParameterType.Number, LoadDirection = ParameterDirection.Input, SavedOraType = DbParameterType.Number, SavedDirection = ParameterDirection.InputOutput)]
    [RSavedClassProperty("i35name", "p_sNAME", "Name")]
    [RSavedClassProperty("", "p_bNew", "New", SavedOraType = DbParameterType.Number, SavedDirection = ParameterDirection.Input)]
    public class RTypicalExternalSystemProtocol : RObject
    {
        public RTypicalExternalSystemProtocol() :
            base(/* not read-only */ false)
        {
        }

        /// <summary>
        /// true - the protocol settings are saved as the standard supplied ones.
        /// </summary>
        [RSavedProperty("", "p_bStandardRange")]
        public bool StandardRange { get; set; }
    }

    /// <summary>
    /// The typical exchange protocols.
    /// </summary>
    [RReadCollection("EXTERNAL_SYSTEM.TypicalProtocolList_GetCRS", AutoAddErrorParam = false, Method = RReadMethod.Mapping)]
    public class RTypicalExternalSystemProtocolList : RBaseObjectCollection<RTypicalExternalSystemProtocol>
    {
        /// <summary>
        /// Finds a protocol by its ID; null when there is none.
        /// </summary>
        public RTypicalExternalSystemProtocol FindById(decimal p_nID)
        {
            return this.FirstOrDefault(p => p.ID == p_nID);
        }
    }
}
