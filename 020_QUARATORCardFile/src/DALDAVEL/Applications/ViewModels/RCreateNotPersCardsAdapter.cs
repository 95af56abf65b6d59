using System;
using System.Data;
using System.Dynamic;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Card;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.Business.Money;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.Core;
using QUARATOR.Core.OperationEngine;
using System.Windows;

namespace QUARATOR.CardFile.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// <para>адаптер создания неперсонализированных карт </para>
    /// </summary>
    [RServiceName("NOTPERS.CreateListCard", AutoAddErrorParam = false)]
    internal class RCreateNotPersCardsAdapter : RExecServiceAdapter
    {
        /// <summary>
        /// Wraps the arguments for the NOTPERS.CreateListCard service call; only properties marked
        /// RServiceProperty become service parameters, and the others hold the selected objects
        /// they are derived from.
        /// </summary>
        public RCreateNotPersCardsAdapter(IScriptState ss, decimal? count, ICardRange cardRange, ICardDising cardDesign, ICurrency currency, IDepartment creationDepartment, IExternalSystem personalizationCenter, DateTime? BeginDate, DateTime? EndDate, string cMEN, IDepartment distributionDepartment, bool isDoNotUseEnvelopePIN)
        {
            SS              = ss;
            Count           = count;
            CardRange       = cardRange;
            CardDesign      = cardDesign;
            Currency        = currency;
            // The RDepartment.Empty placeholder is stored as null, so OWID reaches the service as
            // null rather than as the placeholder's ID.
            CreationDepartment = (creationDepartment== RDepartment.Empty?null:creationDepartment);
            PersonalizationCenter = personalizationCenter;
            this.BeginDate      = BeginDate;
            this.EndDate        = EndDate;
            CMEN                = cMEN;
            // Same rule as the creation department: the Empty placeholder becomes null, so DIDE is
            // sent as null.
            DistributionDepartment = (distributionDepartment == RDepartment.Empty ? null : distributionDepartment); 
            // The flag is sent as a number, 1 when envelopes are not used for PINs and 0
            // otherwise, because the service parameter is decimal.
            NoEnvelopePIN       = isDoNotUseEnvelopePIN ? 1 :0;     
        }
        
        /// <summary>
        /// Состояние скрипта
        /// </summary>
        [RNonServiceProperty]
        public IScriptState SS { get; private set; }
        
        /// <summary>
        /// Номер исходного документа
        /// </summary>
        [RServiceProperty("nOPID")]
        decimal? OPID { get { return SS.OPID; } }

        /// <summary>
        /// Идентификатор хронологии
        /// </summary>
        [RServiceProperty("nPHID")]
        decimal? PHID { get { return (decimal)SS.PHID; } }

        /// <summary>
        /// Внешний ключ к таблице INCOMINGPAYMENT (Справочник входящих платежей)
        /// </summary>
        [RServiceProperty("nINCD")]
        decimal? INCD { get { return null; } }

        /// <summary>
        /// Кол-во карт
        /// </summary>
        [RServiceProperty("nCount")]
        public decimal? Count { get; set; }

        /// <summary>
        /// Диапазон создаваемых карт
        /// </summary>
        [RNonServiceProperty]
        public ICardRange CardRange { get; set; }

        /// <summary>
        /// Идентификатор диапазона создаваемых карт
        /// </summary>
        [RServiceProperty("nIBRC")]
        decimal? IBRC { get { return CardRange == null ? (decimal?)null : CardRange.ID; } }

        /// <summary>
        /// Дизайн создаваемой карты
        /// </summary>
        [RNonServiceProperty]
        public ICardDising CardDesign { get; set; }

        /// <summary>
        /// Внешний ключ к таблице CARDDESING (Дизайн карты)
        /// </summary>
        [RServiceProperty("nDECO")]
        decimal? DECO
        {
            get
            {
                // With no design selected, nDECO is passed as null instead of throwing.
                return CardDesign == null ? (decimal?)null : CardDesign.ID;
            }

        }

        /// <summary>
        /// Валюта транспортных карт
        /// </summary>
        [RNonServiceProperty]
        public ICurrency Currency { get; set; }
        

        /// <summary>
        /// Внешний ключ к таблице Currency (Валюта)
        /// </summary>
        [RServiceProperty("nCURC")]
        decimal? CURC { get { return Currency == null || Currency.ID == (decimal)0 ? (decimal?)null : Currency.ID; } }

        /// <summary>
        /// Подразделение, в котором создаются карты
        /// </summary>
        [RNonServiceProperty]
        public IDepartment CreationDepartment { get; set; }

        /// <summary>
        /// Внешний ключ к таблице organization (Организационное подразделение)
        /// </summary>
        [RServiceProperty("nOWID")]
        decimal? OWID { get { return CreationDepartment == null ? (decimal?)null : CreationDepartment.ID; } }


        /// <summary>
        /// Центр персонализации
        /// </summary>
        [RNonServiceProperty]
        public IExternalSystem PersonalizationCenter { get; set; }

        /// <summary>
        /// Внешний ключ к таблице Contragent (Контрагент)
        /// </summary>
        [RServiceProperty("nP100")]
        decimal? P100 { get { decimal? ret = null; if (PersonalizationCenter != null && PersonalizationCenter.ID == 0) { ret = null; } else if (PersonalizationCenter != null && PersonalizationCenter.ID != 0) { ret = PersonalizationCenter.ID; } return ret; } }

        /// <summary>
        /// Дата начала
        /// </summary>
        [RServiceProperty("dtBegin")]
        public DateTime? BeginDate { get; set; }

        /// <summary>
        /// Дата окончания
        /// </summary>
        [RServiceProperty("dtEND")]
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// МЕН
        /// </summary>
        [RServiceProperty("sCMEN")]
        public string CMEN { get; set; }

        /// <summary>
        /// Подразделение распространения карт
        /// </summary>
        [RNonServiceProperty]
        public IDepartment DistributionDepartment { get; set; }

        /// <summary>
        /// Внешний ключ к таблице organization (Организационное подразделение)
        /// </summary>
        [RServiceProperty("nDIDE")]
        decimal? DIDE { get { return DistributionDepartment == null ? (decimal?)null : DistributionDepartment.ID; } }
        

        /// <summary>
        /// текст ошибки
        /// </summary>
        [RServiceProperty("sERROR", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Varchar2, Size = 32000)]
        public string Error { get; set; }

        /// <summary>
        /// параметры ошибки
        /// </summary>
        [RServiceProperty("sPARAM", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Varchar2, Size = 32000)]
        public string ErrorParameters { get; set; }
        
        /// <summary>
        /// Не использовать конверты для PIN-кодов
        /// </summary>
        [RServiceProperty("nNoEnvelopePIN")]
        public decimal? NoEnvelopePIN { get; set; }   
    }
}
