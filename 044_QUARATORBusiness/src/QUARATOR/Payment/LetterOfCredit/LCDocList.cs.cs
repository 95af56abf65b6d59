/*
 * Declares a call to the "LC.LC_CalcRemSumm" service, which works out a remaining amount for a
 * letter of credit operation. The constructor fills five input properties. Each property is bound
 * by its attribute to a named service parameter ("POPID", "PPHID" and so on). The service's return
 * value lands in RemunerationSumm as a currency value. Set all five inputs before the adapter
 * runs; RemunerationSumm can only be read after that.
 */
using System.Data;
using System.Web;
using System.Transactions;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.RBase;
using QUARATOR.Core.Exceptions;
using QUARATOR.Core.BankTopology;
using QUARATOR.Core.DocFlow;
using QUARATOR.Core.Financial;
using QUARATOR.Core.Payment;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Payment;
using QUARATOR.Business.Legal;
using QUARATOR.Core.Legal;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Currency;
using QUARATOR.Collection;
using QUARATOR.Business.Legal.Benificiaries;
using QUARATOR.Core.AdvancedSearch;
using QUARATOR.Business.Card;
using QUARATOR.Business.DocFlow;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Business.DocAut;

namespace QUARATOR.Payment.LetterOfCredit
{
    /// <summary>
    /// логика расчета остаточной суммы по операции аккредитива
    /// </summary>
    [RServiceNameAttribute("LC.LC_CalcRemSumm", AutoAddErrorParam = true)]
    class RCalcRemSumm : RExecServiceAdapter
    {

        /// <summary>
        /// The argument order (operation, phase, initial doc type, object id, object type) does not
        /// follow the order in which the properties are declared, so callers must pass phid second
        /// and idtp third.
        /// </summary>
        public RCalcRemSumm(decimal opid, decimal phid, decimal idtp, decimal dcid, decimal dctp)
        {
            // Each assignment fills the input property that the attribute above it binds to a
            // service parameter; for example, opid travels as "POPID" and phid as "PPHID".
            this.OperationID = opid;
            this.InitionalDocType = idtp;
            this.PhaseID = phid;
            this.ObjectID = dcid;
            this.ObjectTypeID = dctp;
        }

        /// <summary>
        /// КОдОперации
        /// </summary>
        [RServiceProperty("POPID", Direction = ParameterDirection.Input)]
        public decimal OperationID
        {
            // Sent as "POPID"; the attribute marks it as input only, so the service does not write
            // it back.
            get;
            set;
        }

        /// <summary>
        /// Тип ПД инициирующей проводки - документа
        /// </summary>
        [RServiceProperty("PIDTP", Direction = ParameterDirection.Input)]
        public decimal InitionalDocType
        {
            get;
            set;
        }
        

        /// <summary>
        /// Фаза операции в которой нужно отобрать остаток
        /// </summary>
        [RServiceProperty("PPHID", Direction = ParameterDirection.Input)]
        public decimal PhaseID
        {
            get;
            set;
        }

        /// <summary>
        /// ИД объекта
        /// </summary>
        [RServiceProperty("PDCID", Direction = ParameterDirection.Input)]
        public decimal ObjectID
        {
            get;
            set;
        }

        /// <summary>
        /// ТИп объекта
        /// </summary>
        [RServiceProperty("PDCTP", Direction = ParameterDirection.Input)]
        public decimal ObjectTypeID
        {
            get;
            set;
        }

        /// <summary>
        /// Сумма возмещения
        /// </summary>
        [RServiceProperty("Result", Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.Currency)]
        public decimal RemunerationSumm
        {
            // Filled from the service's return value ("Result"), read as a currency type; it keeps
            // its default 0 until the adapter has run.
            get;
            set;
        }
    }

}
