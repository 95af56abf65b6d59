namespace QUARATOR.Card.Service
{
    using System;
    using System.Data;

    using QUARATOR.Common;
    using QUARATOR.Business.BankTopology;

    /// <summary>
    /// Вызов сервиса TRANZ.GetCardTransactionParameters.
    /// </summary>
    [RServiceName("TRANZ.GetCardTransactionParameters")]
    internal class RGetCardTransactionParametersService : RExecServiceAdapter
    {
        /// <summary>
        /// Only the four inputs and STRF are set by the constructor; the output fields get their
        /// values after the service runs.
        /// </summary>
        private Decimal nWorkPlaceID;
        private String sCardProgramCode;
        private Decimal nP003;
        private Decimal nP024;
        private String sP041;
        private Decimal nMBID;
        private String sP031;
        private Decimal nP032;
        private Decimal? nABIN;
        private Decimal nSTRF;
        private String sP043;
        private String sP022;
        private String sP042;
        private String sINFO; //Рудимент. Не используется при работе с API

        /// <summary>
        /// Вызов сервиса TRANZ.GetCardTransactionParameters.
        /// </summary>
        /// <param name="p_objWorkPlace">Рабочее место.</param>
        /// <param name="p_sCardProgramCode">Код карточного продукта.</param>
        /// <param name="p_nP003">р003. Код типа операции.</param>
        /// <param name="p_nP024">р024. function code (service code).</param>
        public RGetCardTransactionParametersService(RWorkstation p_objWorkPlace, String p_sCardProgramCode,
            Decimal p_nP003, Decimal p_nP024, Decimal p_nSTRF)
        {
            // Only the workplace ID is kept from the workplace object, and a null workplace throws
            // here.
            this.nWorkPlaceID = p_objWorkPlace.ID;
            this.sCardProgramCode = p_sCardProgramCode;
            this.nP003 = p_nP003;
            this.nP024 = p_nP024;
            // STRF is an InputOutput parameter: the value passed in goes to the service and can be
            // replaced by the value the service returns.
            this.nSTRF = p_nSTRF;
        }

        /// <summary>
        /// ИД рабочего места.
        /// </summary>
        [RServiceProperty("p_nOFID")]
        public Decimal WorkPlaceID
        {
            get { return this.nWorkPlaceID; }
        }

        /// <summary>
        /// Код карточного продукта.
        /// </summary>
        [RServiceProperty("p_sESH9")]
        public String CardProgramCode
        {
            get { return this.sCardProgramCode; }
        }

        /// <summary>
        /// р003. Код типа операции.
        /// </summary>
        [RServiceProperty("p_nP003")]
        public Decimal P003
        {
            get { return this.nP003; }
        }

        /// <summary>
        /// р024. function code (service code).
        /// </summary>
        [RServiceProperty("p_nP024")]
        public Decimal P024
        {
            get { return this.nP024; }
        }

        /// <summary>
        /// р041. Card Acceptor Terminal Identification.
        /// </summary>
        [RServiceProperty("p_sP041", Direction = ParameterDirection.Output,
            OutDbType = DbParameterType.String, Size = 8)]
        public String P041
        {
            get { return this.sP041; }
            set { this.sP041 = value; }
        }

        /// <summary>
        /// Process and Exchange MBID of the bank       nMBID.
        /// </summary>
        [RServiceProperty("p_nMBID", Direction = ParameterDirection.Output,
             OutDbType = DbParameterType.Int64)]
        public Decimal MBID
        {
            get { return this.nMBID; }
            set { this.nMBID = value; }
        }

        /// <summary>
        /// р031. Индентификатор банка-эмитента.
        /// </summary>
        [RServiceProperty("p_sP031", Direction = ParameterDirection.Output,
            OutDbType = DbParameterType.String, Size = 23)]
        public String P031
        {
            get { return this.sP031; }
            set { this.sP031 = value; }
        }

        /// <summary>
        /// р032. Индентификатор банка-эмитента. Значение (в цифровом виде) из таблице Banks: поле DEB4. P031 is the payment card P032is its numeric value.
        /// </summary>
        [RServiceProperty("p_nP032", Direction = ParameterDirection.Output,
            OutDbType = DbParameterType.Int64)]
        public Decimal P032
        {
            get { return this.nP032; }
            set { this.nP032 = value; }
        }

        /// <summary>
        /// Индентификатор продукта.
        /// </summary>
        [RServiceProperty("p_nABIN", Direction = ParameterDirection.Output,
             OutDbType = DbParameterType.Int64)]
        public Decimal? ABIN
        {
            get { return this.nABIN; }
            set { this.nABIN = value; }
        }

        /// <summary>
        /// Итоговый дополнительный код для транзакции.
        /// </summary>
        [RServiceProperty("p_nSTRF", Direction = ParameterDirection.InputOutput,
             OutDbType = DbParameterType.Int64)]
        public Decimal STRF
        {
            get { return this.nSTRF; }
            set { this.nSTRF = value; }
        }

        /// <summary>
        /// р043. Название торговой точки.
        /// </summary>
        [RServiceProperty("p_sP043", Direction = ParameterDirection.Output,
            OutDbType = DbParameterType.String, Size = 99)]
        public String P043
        {
            get { return this.sP043; }
            set { this.sP043 = value; }
        }

        /// <summary>
        /// р022. Код режима ввода.
        /// </summary>
        [RServiceProperty("p_sP022", Direction = ParameterDirection.Output,
            OutDbType = DbParameterType.String, Size = 12)]
        public String P022
        {
            get { return this.sP022; }
            set { this.sP022 = value; }
        }

        /// <summary>
        /// р042. Код торговой точки.
        /// </summary>
        [RServiceProperty("p_sP042", Direction = ParameterDirection.Output,
            OutDbType = DbParameterType.String, Size = 15)]
        public String P042
        {
            get { return this.sP042; }
            set { this.sP042 = value; }
        }

        /// <summary>
        /// Рудимент. Не используется при работе с API
        /// </summary>
        [RServiceProperty("p_sINFO", Direction = ParameterDirection.Output,
            OutDbType = DbParameterType.String, Size=250)]
        public String INFO
        {
            get { return this.sINFO; }
            set { this.sINFO = value; }
        }
    }
}
