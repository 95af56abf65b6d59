using System;
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager.Service
{
    /// <summary>
    /// Reads one typical phase (a T12 row) by its ID.
    /// </summary>
    [RReadCollection("TYPICAL_PHASE.TypicalPhase_Get", Method = RReadMethod.Unknown)]
    internal class RLoadTypicalPhaseService : RCollectionServiceAdapter
    {
        public RLoadTypicalPhaseService(decimal typicalPhaseID)
        {
            TypicalPhaseID = typicalPhaseID;
        }

        [RServiceProperty("p_nPHTP")]
        public decimal TypicalPhaseID { get; private set; }
    }

    /// <summary>
    /// Reads the names of the authors of typical phases, one a row.
    /// </summary>
    [RReadCollection("TYPICAL_PHASE.TypicalPhase_GetAuthors", Method = RReadMethod.Unknown)]
    internal class RLoadTypicalPhaseAuthorsService : RCollectionServiceAdapter
    {
    }

    /// <summary>
    /// Reads the names of the groups of typical phases, one a row.
    /// </summary>
    [RReadCollection("TYPICAL_PHASE.TypicalPhase_GetGroups", Method = RReadMethod.Unknown)]
    internal class RLoadTypicalPhaseGroupsService : RCollectionServiceAdapter
    {
    }

    /// <summary>
    /// Reads the realizations (bodies) of a typical phase.
    /// </summary>
    [RReadCollection("TYPICAL_PHASE.TypicalPhase_GetRealizations", Method = RReadMethod.Unknown)]
    internal class RLoadTypicalPhaseRealizationsService : RCollectionServiceAdapter
    {
        public RLoadTypicalPhaseRealizationsService(decimal typicalPhaseID)
        {
            TypicalPhaseID = typicalPhaseID;
        }

        [RServiceProperty("p_nPHTP")]
        public decimal TypicalPhaseID { get; private set; }
    }

    /// <summary>
    /// Inserts (IsNew) or updates a typical phase; a new phase gets its ID back.
    /// </summary>
    [RServiceName("TYPICAL_PHASE.TypicalPhase_Save", AutoAddErrorParam = true)]
    internal class RTypicalPhaseSaveService : RExecServiceAdapter
    {
        [RServiceProperty("p_nPHTP", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Decimal)]
        public decimal TypicalPhaseID { get; set; }

        [RServiceProperty("p_nNew")]
        public bool IsNew { get; set; }

        [RServiceProperty("p_nStandard")]
        public bool IsStandard { get; set; }

        [RServiceProperty("p_nPHTG")]
        public int Flags { get; set; }

        [RServiceProperty("p_nSCDE")]
        public int State { get; set; }

        [RServiceProperty("p_dtPHAD", OutDbType = DbParameterType.Date)]
        public DateTime? ModifiedDate { get; set; }

        [RServiceProperty("p_sPHNM")]
        public string Name { get; set; }

        [RServiceProperty("p_sPGRD")]
        public string GroupName { get; set; }

        [RServiceProperty("p_sPHAU")]
        public string Author { get; set; }

        [RServiceProperty("p_sPHDS")]
        public string Description { get; set; }

        [RServiceProperty("p_sSCOM")]
        public string Comment { get; set; }

        [RServiceProperty("p_sPHPM")]
        public string SerializedParameters { get; set; }

        [RServiceProperty("p_sFPRG", OutDbType = DbParameterType.Clob)]
        public string ForwardScript { get; set; }

        [RServiceProperty("p_sBPRG", OutDbType = DbParameterType.Clob)]
        public string RollbackScript { get; set; }

        [RServiceProperty("p_nTREE")]
        public long ConditionTreeID { get; set; }
    }

    /// <summary>
    /// Deletes a typical phase with the rows that depend on it.
    /// </summary>
    [RServiceName("TYPICAL_PHASE.TypicalPhase_Delete", AutoAddErrorParam = true)]
    internal class RTypicalPhaseDeleteService : RExecServiceAdapter
    {
        [RServiceProperty("p_nPHTP", OutDbType = DbParameterType.Decimal)]
        public decimal TypicalPhaseID { get; set; }
    }

    /// <summary>
    /// Checks whether a typical phase may be deleted; the reasons it may not come back in Errors.
    /// </summary>
    [RServiceName("TYPICAL_PHASE.TypicalPhase_CheckToDelete", AutoAddErrorParam = false)]
    internal class RTypicalPhaseCheckToDeleteService : RExecServiceAdapter
    {
        public RTypicalPhaseCheckToDeleteService(decimal typicalPhaseID)
        {
            TypicalPhaseID = typicalPhaseID;
        }

        [RServiceProperty("p_nPHTP", OutDbType = DbParameterType.Decimal)]
        public decimal TypicalPhaseID { get; private set; }

        [RServiceProperty("p_sErrors", Direction = ParameterDirection.Output, OutDbType = DbParameterType.UnicodeString, Size = 1000)]
        public string Errors { get; set; }

        [RServiceProperty("p_sErrorParams", Direction = ParameterDirection.Output, OutDbType = DbParameterType.UnicodeString, Size = 4000)]
        public string ErrorParameters { get; set; }
    }

    /// <summary>
    /// Deletes one realization of a typical phase, by phase, language and direction.
    /// </summary>
    [RServiceName("TYPICAL_PHASE.Realization_Delete", AutoAddErrorParam = true)]
    internal class RTypicalPhaseRealizationDeleteService : RExecServiceAdapter
    {
        [RServiceProperty("p_nPHTP", OutDbType = DbParameterType.Decimal)]
        public decimal TypicalPhaseID { get; set; }

        [RServiceProperty("p_nLANG")]
        public int Language { get; set; }

        [RServiceProperty("p_nRLBK")]
        public bool IsRollback { get; set; }
    }

    /// <summary>
    /// Writes one realization of a typical phase: its script in the form CompatibleScript gives.
    /// </summary>
    [RServiceName("TYPICAL_PHASE.Realization_Save", AutoAddErrorParam = true)]
    internal class RTypicalPhaseRealizationSaveService : RTypicalPhaseRealizationDeleteService
    {
        [RServiceProperty("p_sSCRP", OutDbType = DbParameterType.Clob)]
        public string Script { get; set; }
    }
}
