using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Business.Accounting.Service
{
    /// <summary>
    /// Сервис удаления проводок, сформированных по фазе операционного документа.
    /// </summary>
    [RServiceName("FF.RemoveUchDoc")]
    class RRemoveAccountingTransactionService : RExecServiceAdapter
    {
        public RRemoveAccountingTransactionService(decimal typicalOperDocID, decimal phaseID, decimal operDocID)
        {
            TypicalOperDocID = typicalOperDocID;
            PhaseID = phaseID;
            OperDocID = operDocID;
        }

        [RServiceProperty("PIDTP")]
        public decimal TypicalOperDocID { get; private set; }

        [RServiceProperty("PPHID")]
        public decimal PhaseID { get; private set; }

        [RServiceProperty("PSEID")]
        public decimal OperDocID { get; private set; }
    }

    /// <summary>
    /// Сервис актуализации проводок документа: AccountsOnly 0 posts in full, 1 sets the accounts only.
    /// </summary>
    [RServiceName("FF.Actual")]
    class ActualAdapter : RExecServiceAdapter
    {
        public ActualAdapter(decimal typicalOperDocID, decimal operDocID, decimal operationID, decimal accountsOnly, decimal swod)
        {
            TypicalOperDocID = typicalOperDocID;
            OperDocID = operDocID;
            OperationID = operationID;
            AccountsOnly = accountsOnly;
            Swod = swod;
        }

        [RServiceProperty("PIDTP")]
        public decimal TypicalOperDocID { get; private set; }

        [RServiceProperty("PSEID")]
        public decimal OperDocID { get; private set; }

        [RServiceProperty("POPID")]
        public decimal OperationID { get; private set; }

        [RServiceProperty("PACCONLY")]
        public decimal AccountsOnly { get; private set; }

        [RServiceProperty("PSWOD")]
        public decimal Swod { get; private set; }
    }

    /// <summary>
    /// Сервис актуализации проводок по ценностям операции.
    /// </summary>
    [RServiceName("FF.TreasureActual")]
    class TreasureActualAdapter : RExecServiceAdapter
    {
        public TreasureActualAdapter(decimal operationID, decimal flag)
        {
            OperationID = operationID;
            Flag = flag;
        }

        [RServiceProperty("POPID")]
        public decimal OperationID { get; private set; }

        [RServiceProperty("PFLAG")]
        public decimal Flag { get; private set; }
    }

    /// <summary>
    /// Сервис расчета сумм операционного документа; the codes and the parameters of the errors
    /// found come back in ErrorCodes and ErrorParameters.
    /// </summary>
    [RServiceName("FF.MakeSums")]
    class RMakeSumsService : RExecServiceAdapter
    {
        public RMakeSumsService(decimal operationID, decimal typicalOperDocID, decimal operDocID, decimal? documentID, decimal? documentTypeID)
        {
            OperationID = operationID;
            TypicalOperDocID = typicalOperDocID;
            OperDocID = operDocID;
            DocumentID = documentID;
            DocumentTypeID = documentTypeID;
        }

        [RServiceProperty("POPID")]
        public decimal OperationID { get; private set; }

        [RServiceProperty("PIDTP")]
        public decimal TypicalOperDocID { get; private set; }

        [RServiceProperty("PSEID")]
        public decimal OperDocID { get; private set; }

        [RServiceProperty("PDCID")]
        public decimal? DocumentID { get; private set; }

        [RServiceProperty("PDCTP")]
        public decimal? DocumentTypeID { get; private set; }

        [RServiceProperty("PERRCODES", Direction = ParameterDirection.Output, OutDbType = DbParameterType.String, Size = 4000)]
        public string ErrorCodes { get; set; }

        [RServiceProperty("PERRPARAMS", Direction = ParameterDirection.Output, OutDbType = DbParameterType.String, Size = 4000)]
        public string ErrorParameters { get; set; }
    }
}
