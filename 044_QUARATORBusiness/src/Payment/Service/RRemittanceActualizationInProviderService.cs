/*
 * Describes a PROVIDER_ONLINE.RemittanceActualization call that fetches changed remittance data
 * from the provider. It passes the remittance id, the employee id from the script state and an
 * optional root tag name. Both constructors share one path: the shorter one chains to the longer
 * with an empty message name. The error and its parameters come back in two output properties,
 * declared here with AutoAddErrorParam set to false.
 */
using QUARATOR.Common;
using System.Data;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Business.Payment.Service
{
    /// <summary>
    /// Провайдерный сервис получения измененной информации по переводу из провайдера (при первых запросах о переводе через поиск)
    /// </summary>
	[RServiceNameAttribute("PROVIDER_ONLINE.RemittanceActualization", AutoAddErrorParam = false)]
    internal class RRemittanceActualizationInProviderService : RExecServiceAdapter
    {
        #region Поля
        private RBaseRemittance objRemittance;
        private IScriptState objSS;
        private string objMessageName;

        private string sError;
        private string sErrorParams;
        #endregion

        #region Конструктор
        /// <summary>
        /// The message name may be null; MessageName turns it into an empty string when the
        /// parameter is read.
        /// </summary>
        public RRemittanceActualizationInProviderService(RBaseOnlineRemittance p_objRemittance, IScriptState p_objSS, string p_objMessageName)
        {
            this.objRemittance = p_objRemittance;
            this.objSS = p_objSS;
            this.objMessageName = p_objMessageName;
        }

        /// <summary>
        /// Use this when no root tag name is needed; p_sRootTagName is then sent as an empty
        /// string.
        /// </summary>
        public RRemittanceActualizationInProviderService(RBaseOnlineRemittance p_objRemittance, IScriptState p_objSS)
            :this(p_objRemittance, p_objSS, string.Empty)
        {

        }
        #endregion

        #region Не сервисные свойства

        [RNonServiceProperty]
        private RBaseRemittance Remittance
        {
            get
            {
                return this.objRemittance;
            }
        }

        [RNonServiceProperty]
        private IScriptState ScriptState
        {
            get
            {
                return this.objSS;
            }
        }
        #endregion

        #region Входные свойства

        [RServiceProperty("p_nSEID")]
        private decimal RemittanceID
        {
            get
            {
                return this.Remittance.ID;
            }
        }

        [RServiceProperty("p_nEMID")]
        private decimal EmployerID
        {
            get
            {
                return this.ScriptState.EMID;
            }
        }
        
        [RServiceProperty("p_sRootTagName")]
        public string MessageName
        {
            get
            {
                // Both null and empty reach the service as an empty string.
                if (this.objMessageName != null)
                {
                    return this.objMessageName;
                }
                return string.Empty;
            }
        }
        #endregion

        #region Выходные свойства
        /// <summary>
        /// Output text of up to 100 characters for the error and 4000 for its parameters, filled
        /// only through the private setters.
        /// </summary>
        [RServiceProperty("p_sError", Direction = ParameterDirection.Output, OutDbType = DbParameterType.CharWithNLS, Size = 100)]
        public string Error
        {
            get { return this.sError; }
            private set { this.sError = value; }
        }

        [RServiceProperty("p_sErrorParam", Direction = ParameterDirection.Output, OutDbType = DbParameterType.CharWithNLS, Size = 4000)]
        public string ErrorParams
        {
            get { return this.sErrorParams; }
            private set { this.sErrorParams = value; }
        }
        #endregion
    }
}
