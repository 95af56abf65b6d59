/*
 * Describes a read-only collection of IUFEBMED items filled by the stored procedure named in the
 * RReadCollection attribute, with the base document's identifier passed as the p_ID input. Build
 * it with the id constructor, or set ID before loading, because the default constructor leaves ID
 * at zero.
 */
using System.Data;
using System.Data.OleDb;
using System.Windows;

using QUARATOR.Common;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using ExpressionFunctions = System.Linq.Expressions;

using QUARATOR.Business.Payment;
using QUARATOR.Business.BankOperation;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Коллекция ESID электронных платежных поручений базового документа импорта
    /// </summary>
    [RReadCollection("UFEBM_DATA_EXCHANGE.C_GetDocumentESIDs", ColID = "p_ID", ColTypeID = "p_TypeID", ThisOnly = true)]
    public class IncomingPaymentDocumentESIDCollection : RObjectCollection<IUFEBMED>
    {
        /// <summary>
        /// Backing value for ID, which is sent to the procedure as p_ID and stays zero until it is
        /// set.
        /// </summary>
        private decimal m_ID;

        public IncomingPaymentDocumentESIDCollection()
            : base()
        {

        }

        public IncomingPaymentDocumentESIDCollection(decimal id)
            : this()
        {
            this.m_ID = id;
        }

        [RServiceProperty("p_ID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.DbDecimal)]
        public decimal ID
        {
            get
            {
                return this.m_ID;
            }

            set
            {
                this.m_ID = value;
            }
        }
    }
}
