using System;
using QUARATOR.Business.Agree.LegalAgree;
using QUARATOR.Common;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>Сервис сделает первичный документ Договора расчетных услуг банка с Миром</summary>
    [RServiceName("PROVIDER_SERVICES.SettlementBank_MakeSourceDoc")]
    internal class RMigomBankAgreeSettlementCreateSourceDocService : RExecServiceAdapter
    {
        //ID операции
        private decimal operationID;
        //ID фазы операции
        private decimal operationPhaseID;
        //Объект первого договора расчетных услуг
        private RLegalAgree firstAgree;
        //Объект второго договора расчетных услуг
        private RLegalAgree secondAgree;
        //Дата, начиная с которой начинает действовать договор расчетных услуг
        private DateTime? dateFrom;
        //Дата, до которой действует договор
        private DateTime? dateTo;

        /// <summary>Конструктор</summary>
        /// <param name="operationID">ID операции</param>
        /// <param name="operationPhaseID">ID фазы операции</param>
        public RMigomBankAgreeSettlementCreateSourceDocService(decimal operationID, decimal operationPhaseID)
        {
            // The operation and its phase identify where the source document is made; both go out
            // as p_OPID and p_PHID.
            this.operationID = operationID;
            this.operationPhaseID = operationPhaseID;
        }

        /// <summary>Объект первого договора расчетных услуг</summary>
        [RNonServiceProperty]
        public RLegalAgree FirstAgree
        {
            get { return firstAgree; }
            set { firstAgree = value; }
        }
        
        /// <summary>Объект второго договора расчетных услуг</summary>
        [RNonServiceProperty]
        public RLegalAgree SecondAgree
        {
            get { return secondAgree; }
            set { secondAgree = value; }
        }

        /// <summary>ID первого договора</summary>
        [RServiceProperty("p_DCID")]
        private decimal DCID
        {
            // Throws NullReferenceException if FirstAgree was never assigned, so both agreements
            // must be set before the service executes.
            get { return FirstAgree.ID; }
        }

        /// <summary>Код первого драфтового подразделения</summary>
        [RServiceProperty("p_DWID")]
        private decimal DWID
        {
            // Also needs the agreement's CreateDepartment to be loaded; it is sent as p_DWID.
            get { return FirstAgree.CreateDepartment.ID; }
        }

        /// <summary>ID второго договора</summary>
        [RServiceProperty("p_SDID")]
        private decimal SDID
        {
            // Like DCID, but read from SecondAgree; a null SecondAgree fails when the parameters
            // are gathered.
            get { return SecondAgree.ID; }
        }

        /// <summary>Код второго драфтового подразделения</summary>
        [RServiceProperty("p_SWID")]
        private decimal SWID
        {
            // The department that created the second agreement, sent as p_SWID.
            get { return SecondAgree.CreateDepartment.ID; }
        }

        /// <summary>ID операции</summary>
        [RServiceProperty("p_OPID")]
        public decimal OperationID
        {
            get { return operationID; }
            set { operationID = value; }
        }

        /// <summary>ID фазы операции</summary>
        [RServiceProperty("p_PHID")]
        public decimal OperationPhaseID
        {
            get { return operationPhaseID; }
            set { operationPhaseID = value; }
        }

        /// <summary>Дата начала действия договора расчетных услуг</summary>
        [RServiceProperty("p_DateFrom")]
        public DateTime? DateFrom
        {
            // Null is passed through to p_DateFrom unchanged.
            get { return dateFrom; }
            set { dateFrom = value; }
        }

        /// <summary>Дата окончания действия договора</summary>
        [RServiceProperty("p_DateTo")]
        public DateTime? DateTo
        {
            // Null is passed through to p_DateTo unchanged.
            get { return dateTo; }
            set { dateTo = value; }
        }
    }
}
