/*
 * Wraps an operation document as the parameter set of the service registered as
 * TREE.ValidFinControl, which checks a posting for financial control. Properties marked with
 * RServicePropertyAttribute map to named service parameters. The document ID goes in as SEID. The
 * error text and error parameters travel both ways through p_Error and p_Error_Param, each sized
 * at 4000 characters.
 */
using System.Data;
using QUARATOR.Common;
using QUARATOR.BankOperation;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Вспомогательный сервис для проверки проводки по финансовому контролю
    /// </summary>
    [RServiceName("TREE.ValidFinControl", AutoAddErrorParam = false)]
    public class RFinancialControlValidationService : RExecServiceAdapter
    {
        /// <summary>
        /// Set once by the constructor and may be null, in which case DocumentID yields null.
        /// </summary>
        private ROperationDocument objOperationDocument = null;
        private string errors;
        private string errorPasrameters;


        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="p_objOperationDocument">Документ</param>
        public RFinancialControlValidationService(ROperationDocument p_objOperationDocument)
        {
            objOperationDocument = p_objOperationDocument;
        }
        /// <summary>
        /// Документ
        /// </summary>
        [RNonServicePropertyAttribute]
        public ROperationDocument OperationDocument
        {
            // Marked RNonServicePropertyAttribute, so the document object itself stays out of the
            // service parameters; only its ID is passed, via DocumentID.
            get
            {
                return this.objOperationDocument;
            }
        }
        /// <summary>
        /// ID документа
        /// </summary>
        [RServicePropertyAttribute("SEID")]
        public decimal? DocumentID
        {
            get
            {
                return OperationDocument == null ? (decimal?)null : this.OperationDocument.ID;
            }
        }
        /// <summary>
        /// Ошибки
        /// </summary>
        [RServicePropertyAttribute("p_Error", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Varchar2, Size = 4000)]
        public string Errors
        {
            get
            {
                // An unset or null value is replaced with an empty string and stored, so reading
                // this property gives empty text, never null.
                if (string.IsNullOrEmpty(errors))
                {
                    this.errors = string.Empty;
                }
                return this.errors;
            }
            set { errors = value; }
        }
        /// <summary>
        /// Параметры ошибок
        /// </summary>
        [RServicePropertyAttribute("p_Error_Param", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Varchar2, Size = 4000)]
        public string ErrorParameters
        {
            get
            {
                // Same normalisation as Errors: a null value becomes an empty string before it is
                // returned.
                if (string.IsNullOrEmpty(errorPasrameters))
                { this.errorPasrameters = string.Empty; }
                return this.errorPasrameters;
            }
            set { errorPasrameters = value; }
        }
    }
}
