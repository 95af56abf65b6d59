using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Business.Client.Services
{
    /// <summary>
    /// Сервис проверки нахождения документа в списке недействительных или у клиента является клиентом иностранного банка
    /// </summary>
    [RServiceName("IDENTDOC.IsForeignOrInvalid", AutoAddErrorParam = false)]
    public class ForeignOrInvalidDocumentChecker : RExecServiceAdapter
    {
        /// <summary>
        /// Результат вызова сервиса
        /// </summary>
        [RServiceProperty(Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.Number)]
        private decimal ResultInner { get; set; }

        /// <summary>
        /// Результат вызова сервиса
        /// </summary>
        [RNonServiceProperty]
        public ForeignOrInvalidDocumentCheckResult Result
        {
            get
            {
                // The procedure's numeric return value is cast straight to the enum, so each value
                // it can return must match a member of ForeignOrInvalidDocumentCheckResult.
                return (ForeignOrInvalidDocumentCheckResult) ResultInner;
            }
        }

        /// <summary>
        /// Проверяемый клиент
        /// </summary>
        [RNonServiceProperty] 
        public INatural Client { get; set; }

        /// <summary>
        /// Идентификатор проверяемого клиента
        /// </summary>
        [RServiceProperty("p_nCLID")]
        private decimal ClientID
        {
            // Client must be set before the service runs; it is read only when the parameters are
            // bound.
            get { return Client.ID; }
        }

        /// <summary>
        /// Проверяемый документ
        /// </summary>
        [RNonServiceProperty] 
        public INaturalIdentDoc Document { get; set; }

        /// <summary>
        /// Идентификатор типа документа
        /// </summary>
        [RServiceProperty("p_nDCTP")]
        private decimal DocumentTypeID
        {
            get
            {
                // Document and its Type must both be set, because the type ID, series and number
                // are all read from Document at bind time.
                return Document.Type.ID;
            }
        }

        /// <summary>
        /// Серия документа
        /// </summary>
        [RServiceProperty("p_sPSER")] 
        public string Series
        {
            get { return Document.Series; }
        }

        /// <summary>
        /// Номер документа
        /// </summary>
        [RServiceProperty("p_sPNUM")] 
        public string Number
        {
            get { return Document.Number; }
        }
    }
}
