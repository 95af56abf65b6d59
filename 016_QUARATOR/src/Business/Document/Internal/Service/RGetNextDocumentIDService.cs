/*
 * Holds a call with no inputs. Its single output, p_nDocumentID, is declared as a Long output
 * parameter and is read back through DocumentID after the service named in RServiceName runs.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.Document.Internal.Service
{
    /// <summary>
    /// Сервис получения следующего номера документа
    /// </summary>
    [RServiceName("SOURCEDOC.Document_GetNextID", AutoAddErrorParam = false)]
    internal class RGetNextDocumentIDService : RExecServiceAdapter
    {
        public RGetNextDocumentIDService()
        {
        }

        #region OUT
        /// <summary>
        /// ID документа
        /// </summary>
        [RServiceProperty("p_nDocumentID", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.Long)]
        public long DocumentID
        {
            get;
            set;
        }
        #endregion
    }
}
