/*
 * Describes the parameters of a business read procedure that looks up contact remittances by
 * number. findRemittance sets an instance as the Adapter of RContactRemittanceCollection. Settable
 * properties carry the CNR, point of service and remittance ID, while the user, document type and
 * operation IDs are read from ScriptState on demand, so ScriptState must be assigned before the
 * collection loads. After loading, Error and ErrorParams hold the procedure's output values; the
 * view model throws them as an RGeneralException when Error is not empty.
 */
using System;
using QUARATOR.Common;
using System.Data;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.Core;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary> 
    /// Сервис поиска контактного перевода по его номеру
    /// </summary>
    [RReadCollection("CONTACTNG_ONLINE.RemittancesCNRFind", RReadMethod.Business)]
    internal class RContactRemittanceCNRFindService : RCollectionServiceAdapter
    {
        #region Поля        

        decimal m_idPointOfService;
        decimal m_idRemittance;
        string m_CNR;
        string sError;
        string sErrorParams;
        /// <summary>
        /// Not sent to the procedure, because its property is marked RNonServiceProperty; it only
        /// supplies the derived IDs.
        /// </summary>
        IScriptState objScriptState;        

        #endregion // Поля

        #region Свойства

        /// <summary>
        /// Номер точки обслуживания
        /// </summary>
        [RServiceProperty("p_nPointOfServiceId", Direction = ParameterDirection.Input)]
        public decimal IdPointOfService
        {
            get
            {
                return this.m_idPointOfService;
            }
            set
            {
                this.m_idPointOfService = value;
            }
        }

        /// <summary>
        /// Номер перевода (КНП)
        /// </summary>
        [RServiceProperty("p_sCNR", Direction = ParameterDirection.Input)]
        public string CNR
        {
            get
            {
                return this.m_CNR;
            }
            set
            {
                this.m_CNR = value;
            }
        }

        /// <summary>
        /// Внутренний идентификатор пользователя системы
        /// </summary>
        [RServiceProperty("p_nEMID", Direction = ParameterDirection.Input)]
        public decimal IdPerson
        {
            get
            {
                // Derived on each read from the current user rather than stored, so it fails if
                // ScriptState was not assigned.
                return ScriptState.User.ID;
            }
        }

        /// <summary>
        /// Внутренний идентификатор перевода в процессе обработки
        /// </summary>
        [RServiceProperty("p_nSEID", Direction = ParameterDirection.Input)]
        public decimal IdRemittance
        {
            get
            {
                return m_idRemittance;
            }
            set
            {
                m_idRemittance = value;
            }
        }

        /// <summary>
        /// Внутренний идентификатор типа перевода
        /// </summary>
        [RServiceProperty("p_nIDTP", Direction = ParameterDirection.Input)]
        public decimal IdDocumentType
        {
            get
            {
                return ScriptState.IDTP;
            }
        }

        /// <summary>
        /// Строка выходной ошибки
        /// </summary>
        [RServiceProperty("p_ERROR", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Varchar2, Size = 1000)]
        public string Error
        {
            get { return sError; }
            // Output parameter of up to 1000 characters; callers can only read it, and a non-empty
            // value aborts the search in the view model.
            private set { sError = value; }
        }

        /// <summary>
        /// Параметры к выходной ошибке
        /// </summary>
        [RServiceProperty("p_ERROR_PARAM", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Varchar2, Size = 4000)]
        public string ErrorParams
        {
            get { return sErrorParams; }
            // Up to 4000 characters, passed together with Error into the exception the view model
            // throws.
            private set { sErrorParams = value; }
        }

        /// <summary>
        /// Состояние скрипта
        /// </summary>
        [RNonServiceProperty]
        public IScriptState ScriptState
        {
            get { return objScriptState; }
            set { objScriptState = value; }
        }

        /// <summary>
        /// Внутренний идентификатор операции
        /// </summary>
        [RServiceProperty("p_nOPID", Direction = ParameterDirection.Input)]
        public decimal OperationID
        {
            // Like IdPerson and IdDocumentType, read from ScriptState on demand rather than
            // stored.
            get { return ScriptState.OPID; }
        }

        /// <summary>
        /// Версия протокола обмена по контактным переводам
        /// </summary>
        [RServiceProperty("p_sProtocolVersion", Direction = ParameterDirection.Input)]
        public string ProtocolVersion
        {
            get { return String.Empty; }
        }

        #endregion //Свойства
    }
}
