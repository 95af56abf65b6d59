namespace QUARATOR.Card.DALDAVEL.Applications.ViewModels.Service
{
    using System.Data;
    using QUARATOR.Common;

    /// <summary>
    /// Адаптер вызова сервиса получения информации об аналитическом индикаторе учетной карты, полученной из внешней системы
    /// </summary>
    [RServiceName("MUX_ONLINE.MsgExternalAnalitIndRq", AutoAddErrorParam = true)]
    internal class RGetExternalAnaliticIndicatorAdapter : RExecServiceAdapter
    {
        #region ctor

        #region RGetExternalAnaliticIndicatorAdapter(...)

        /// <summary>
        /// Создает новый экземпляр
        /// </summary>
        /// <param name="p_nOPID">Идентификатор операции</param>
        /// <param name="p_sExtSysConstName">Система, пославшая запрос</param>
        public RGetExternalAnaliticIndicatorAdapter(decimal p_nOPID, string p_sExtSysConstName)
        {
            // These values are passed to the service as the parameters p_sExtSysConstName and
            // p_nOPID, as named by the attributes below.
            this.ExternalSystemConstantName = p_sExtSysConstName;
            this.OperationID = p_nOPID;

        }

        #endregion

        #endregion

        private string sExternalSystemConstantName;
        /// <summary>
        /// Константное имя внешней системы
        /// </summary>
        [RServiceProperty("p_sExtSysConstName")]
        public string ExternalSystemConstantName
        {
            get { return sExternalSystemConstantName; }
            private set { sExternalSystemConstantName = value; }
        }
        
        /// <summary>
        /// The operation ID comes from the script state of the calling activity.
        /// </summary>
        private decimal nOPID;
        /// <summary>
        /// Идентификатор операции
        /// </summary>
        [RServiceProperty("p_nOPID")]
        public decimal OperationID
        {
            get { return nOPID; }
            private set { nOPID = value; }
        }

        /// <summary>
        /// The reply is an output CLOB parameter limited to 32000. It is filled only after Execute,
        /// and the view model reads it from Response.
        /// </summary>
        private string sResponse;
        /// <summary>
        /// Ответ от платжного шлюза
        /// </summary>
        [RServiceProperty("p_sAnswer", OutDbType = DbParameterType.Clob, Direction = ParameterDirection.Output, Size = 32000)]
        public string Response
        {
            get { return this.sResponse; }
            private set { this.sResponse = value; }
        }
    }
}
