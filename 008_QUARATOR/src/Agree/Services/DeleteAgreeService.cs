/*
 * Calls AGREE.DELETE_AGREE for one agreement and turns the procedure's output error code and
 * parameter into an error collection. The constructor stores the IDs and turns both flags into 1
 * or 0. Errors only has meaning after the call has filled the output properties.
 */
using System;
using QUARATOR.Core;
using QUARATOR.Common;

namespace QUARATOR.Agree.Services
{
    [RServiceName("AGREE.DELETE_AGREE", AutoAddErrorParam = false)]
    internal class DeleteAgreeService : RExecServiceAdapter
    {
        /// <summary>
        /// A single empty collection is returned whenever no error code came back, so Errors never
        /// returns null.
        /// </summary>
        IErrorCollection m_EmptyErrorCollection = new RErrorCollection();

        
        
        public DeleteAgreeService(
            decimal agreeID, 
            decimal? seid,
            bool check = true,
            bool isRollback = false,
            decimal? frid = null
            )
        {
            AGID = agreeID;

            SEID = seid;

            // The flags reach the procedure as numbers: check=true gives 1 and false gives 0, and
            // isRollback is converted the same way.
            CHECKDEL = check ? 1 : 0;
            
            RollbackFlag = isRollback ? 1 : 0;

            FRID = frid;
        }


        [RServiceProperty("P_AGID")]
        private decimal AGID
        {
            get;
            set;
        }


        [RServiceProperty("CHECKDEL")]
        private decimal? CHECKDEL
        {
            get;
            set;
        }

        [RServiceProperty("P_SEID")]
        private decimal? SEID
        {
            get;
            set;
        }

        [RServiceProperty("p_RollbackFlag")]
        private decimal? RollbackFlag
        {
            get;
            set;
        }

        [RServiceProperty("p_nFRID")]
        private decimal? FRID
        {
            get;
            set;
        }

        /// <summary>
        /// Both output buffers are filled by the procedure and hold up to 4000 characters each.
        /// </summary>
        [RServiceProperty("ERROR_CODE", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.String, Size = 4000)]
        private string Error
        {
            get;
            set;
        }

        [RServiceProperty("ERROR_PARAM", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.String, Size = 4000)]
        private string ErrorParam
        {
            get;
            set;
        }


        [RNonServiceProperty]
        public IErrorCollection Errors
        {
            get
            {
                // A null, empty or whitespace-only code counts as success. Otherwise a new
                // collection is built from the code and its parameter on every read.
                if (!string.IsNullOrWhiteSpace(Error))
                {
                    return new RErrorCollection(Error, ErrorParam);
                }
                return m_EmptyErrorCollection;

            }
        }
    }
}
