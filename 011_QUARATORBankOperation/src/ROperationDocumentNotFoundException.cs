/*
 * Exception raised with message code "L1509", carrying the document ID converted to a whole
 * number.
 */
using System;
using QUARATOR.Common;

namespace QUARATOR.BankOperation
{
    public class ROperationDocumentNotFoundException : RGeneralException
    {
	    #region Constructors

        public ROperationDocumentNotFoundException(decimal p_nSEID)
            : base("L1509", Convert.ToInt64(p_nSEID).ToString())
        {
        }

	    #endregion
    }
}
