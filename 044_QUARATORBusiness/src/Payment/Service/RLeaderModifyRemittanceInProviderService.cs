using System;
using System.Data;
using QUARATOR.Common;
using QUARATOR.Business.BankTopology;

namespace QUARATOR.Business.Payment.Service
{
    /// <summary>
    /// Инкапсуляция SQL-операции модификации перевода у провайдера
    /// </summary>
    [RServiceName("LEADER_ONLINE.Modify_Transfer", AutoAddErrorParam = false)]
    class RLeaderModifyRemittanceInProviderService : RExecServiceAdapter
    {
        /// <summary>
        /// Объект перевода
        /// </summary>
        private RBaseOnlineRemittance objRemittance;

        /// <summary>
        /// Сотрудник, выполняющий операцию
        /// </summary>
        private IUser objUser;

        /// <summary>
        /// Версия протокола
        /// </summary>
        private string sProtocolVersion;

        /// <summary>
        /// Код ошибки, возвращаемой провайдером
        /// </summary>
        private string sError;

        /// <summary>
        /// Синтаксис ошибки, возвращаемой провайдером
        /// </summary>
        private string sErrorParams;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="p_objRemittance">Перевод, передаваемый провайдеру</param>
        /// <param name="p_objUser">Сотрудник, выполняющий операцию</param>
        /// <param name="p_sProtocolVersion">Версия протокола</param>
        public RLeaderModifyRemittanceInProviderService(RBaseOnlineRemittance p_objRemittance, IUser p_objUser, string p_sProtocolVersion)
        {
            // The remittance and the user are held as given; they are read when the parameters are
            // built, so neither may be null at that point.
            objRemittance = p_objRemittance;
            objUser = p_objUser;
            sProtocolVersion = p_sProtocolVersion;
        }

        /// <summary>
        /// Перевод, передаваемый провайдеру
        /// </summary>
        [RNonServiceProperty]
        private RBaseOnlineRemittance Remittance { get { return objRemittance; } }

        /// <summary>
        /// Сотрудник, выполняющий операцию
        /// </summary>
        [RNonServiceProperty]
        private IUser User { get { return objUser; } }

        /// <summary>
        /// ID перевода
        /// </summary>
        [RServiceProperty("p_nSEID")]
        private decimal RemittanceID { get { return Remittance.ID; } }

        /// <summary>
        /// ID сотрудника
        /// </summary>       
        [RServiceProperty("p_nEMID")]
        private decimal EmployerID { get { return User.ID; } }

        /// <summary>
        /// Версия протокола
        /// </summary>
        [RServiceProperty("p_sProtocolVersion")]
        private string ProtocolVersion
        {
            get
            {
                // Null is turned into an empty string so the procedure always gets a value for
                // p_sProtocolVersion.
                if (String.IsNullOrEmpty(sProtocolVersion))
                {
                    return String.Empty;
                }

                return sProtocolVersion;
            }
        }
        
        /// <summary>
        /// Код ошибки, возвращаемой провайдером
        /// </summary>
        [RServiceProperty("p_sError", Direction = ParameterDirection.Output, OutDbType = DbParameterType.VarChar, Size = 100)]
        public string Error
        {
            // Filled from the output parameter after the call; empty or null means the provider
            // returned no error code.
            get { return sError; }
            private set { sError = value; }
        }

        /// <summary>
        /// Синтаксис ошибки, возвращаемой провайдером
        /// </summary>
        [RServiceProperty("p_sErrorParam", Direction = ParameterDirection.Output, OutDbType = DbParameterType.VarChar, Size = 4000)]
        public string ErrorParams
        {
            get { return sErrorParams; }
            private set { sErrorParams = value; }
        }
    }
}
