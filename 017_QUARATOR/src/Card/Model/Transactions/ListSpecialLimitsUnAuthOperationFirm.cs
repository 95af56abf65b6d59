/*
 * Holds a list of IFirmUnAuthOperationsSpecialLimits items that is filtered by one decimal key.
 * The constructor only stores that key and does not load anything. The caller must call Load
 * afterwards, as RFirmAndFilialGeneralInfo does with its own ID. The RServiceProperty attribute
 * passes the stored key as the numeric input "pMRBR" to the read routine named in RReadCollection.
 */
using QUARATOR.Common;
using System.Data;
using QUARATOR.Collection;
using QUARATOR.Business.Contractor;
using QUARATOR.Business.Queries;
using QUARATOR.Business.Queries.SqlSource;
using QUARATOR.Business.BankStructure;
using QUARATOR.Business.BankStructure.Addresses;
using QUARATOR.Business.CMNG.LegalStatus;
using QUARATOR.Business.CMNG.Contractors.GeneralProperties;
using QUARATOR.Business.MS.Contractors;
using QUARATOR.Business.Money;
using QUARATOR.Business.Core.CSTC.RegNumbers;
using QUARATOR.Business.Core.CP.Directories;
using QUARATOR.Business.Card;

namespace QUARATOR.Card.Model.Transactions
{
    [RReadCollection("TRANZ.GetListSpecialLimitsFirm")]
    public class ListSpecialLimitsUnAuthOperationFirm : RBaseObjectCollection<IFirmUnAuthOperationsSpecialLimits>, IListSpecialLimitsUnAuthOperationFirm
    {
        public ListSpecialLimitsUnAuthOperationFirm(decimal mrbr)
            : base()
        {
            // Set before any Load call, so the read routine receives this value as its only
            // declared parameter.
            MemberId = mrbr;
        }

        [RServiceProperty("pMRBR", OutDbType = DbParameterType.Number, Direction = ParameterDirection.Input)]
        public decimal MemberId { get; set; }
    }
}
