using System;
using System.Data;
using QUARATOR.Common;
using QUARATOR.Utility;

namespace QUARATOR.Agree.Agree
{
    /// <summary>
    /// Адаптер процедуры INTEREST.RATE(RATE IN OUT NUMBER, P_ACNC IN NUMBER, P_FOR_DATE IN DATE, P_AGREE_SUM IN NUMBER, P_INSC IN NUMBER, P_EXPC IN NUMBER, P_TSPC IN NUMBER, P_FLAG IN NUMBER, P_THSS_VAL IN NUMBER, RETURN_VALUE OUT NUMBER, ERRORCODE OUT NUMBER, ERRORPARAM OUT VARCHAR2);
    /// процедура позвращает действующую процентную ставку по счету "acnC" на дату "opdt" с учетом  суммы "agreeSum"
    /// и др. факторов..
    /// </summary>
    [RServiceName("INTEREST.RATE", ThisOnly = true, AutoAddErrorParam = false)]
    public class GetUsingRateAdapter : RExecServiceAdapter
    {   
        /// <summary>
        /// Defaults when only the account is given: the date is the day after the current operating
        /// date, sum, term and flag are zero, tariff is 1, and deposit and threshold are passed as
        /// null.
        /// </summary>
        public GetUsingRateAdapter(decimal acnc)
        {
            this.acnc = acnc;
            // With an operating date of 10 March the rate is asked for 11 March unless a date is
            // passed explicitly.
            opdt = REnvironment.Current.OperDate.AddDays(1);
            agreeSum = 0;
            insc = null;
            expc = 0; tspc = 1; flag = 0; thss = null;
        }
        /// <summary>
        /// Each longer overload chains to the previous one, so any argument not supplied keeps the
        /// default set in the single-account constructor.
        /// </summary>
        public GetUsingRateAdapter(decimal acnc, DateTime opdt)
            : this(acnc)
        {
            this.opdt = opdt;
        }
        public GetUsingRateAdapter(decimal acnc, DateTime opdt, decimal agreeSum)
            : this(acnc, opdt)
        {
            this.agreeSum = agreeSum;
        }
        public GetUsingRateAdapter(decimal acnc, DateTime opdt, decimal agreeSum, decimal? insc)
            : this(acnc, opdt, agreeSum)
        {
            this.insc = insc;
        }
        public GetUsingRateAdapter(decimal acnc, DateTime opdt, decimal agreeSum, decimal? insc, Int16 expc)
            : this(acnc, opdt, agreeSum, insc)
        {
            this.expc = expc;
        }
        public GetUsingRateAdapter(decimal acnc, DateTime opdt, decimal agreeSum, decimal? insc, Int16 expc, Int16 tspc)
            : this(acnc, opdt, agreeSum, insc, expc)
        {
            this.tspc = tspc;
        }
        public GetUsingRateAdapter(decimal acnc, DateTime opdt, decimal agreeSum, decimal? insc, Int16 expc, Int16 tspc, Int16 flag)
            : this(acnc, opdt, agreeSum, insc, expc, tspc)
        {
            this.flag = flag;
        }
        /// <summary>
        /// Passing null for insc or thss sends a database null, while the Int16 parameters can
        /// never be null and always send a number.
        /// </summary>
        public GetUsingRateAdapter(decimal acnc, DateTime opdt, decimal agreeSum, decimal? insc, Int16 expc, Int16 tspc, Int16 flag, decimal? thss)
            : this(acnc, opdt, agreeSum, insc, expc, tspc, flag)
        {
            this.thss = thss;
        }

        #region Input properties
        /// <summary>
        /// счет
        /// </summary>
        [RServiceProperty("P_ACNC")]
        public decimal acnc { get; set; }
        /// <summary>
        /// дата
        /// </summary>
        [RServiceProperty("P_FOR_DATE")]
        public DateTime opdt { get; set; }
        /// <summary>
        /// остаток
        /// </summary>
        [RServiceProperty("P_AGREE_SUM")]
        public decimal agreeSum { get; set; }
        /// <summary>
        /// вклад
        /// </summary>
        [RServiceProperty("P_INSC")]
        public decimal? insc { get; set; }
        /// <summary>
        /// срок вклада
        /// </summary>
        [RServiceProperty("P_EXPC")]
        public Int16 expc { get; set; }
        /// <summary>
        /// Тариф
        /// </summary>
        [RServiceProperty("P_TSPC")]
        public Int16 tspc { get; set; }
        /// <summary>
        /// Флажок для CONTRACT
        /// 0  - стандартный способ
        /// 1 - просчетное значение для дебетового остатка
        /// 2 - просчетное значение для кредитового остатка
        /// </summary>
        [RServiceProperty("P_FLAG")]
        public Int16 flag { get; set; }
        /// <summary>
        /// Sent as P_THSS_VAL; null by default.
        /// </summary>
        [RServiceProperty("P_THSS_VAL")]
        public decimal? thss { get; set; }
        #endregion
        #region Output properties

        /// <summary>
        /// Ставка по тарифному плану
        /// </summary>
        [RServiceProperty(Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.UNumber)]
        public decimal ReturnValue { get; set; }
        #endregion
    }

    /// <summary>
    /// Адаптер процедуры TARIFF.TARIFFRATE(P_TSPC IN NUMBER, ACNC IN NUMBER, AGID IN NUMBER, DATE IN DATE, CURC IN NUMBER, AGREE_SUM IN NUMBER, 
    /// ACGN IN NUMBER, INRT OUT NUMBER, INSC OUT NUMBER, INCS OUT NUMBER, ERRORCODE OUT NUMBER, ERRORPARAM OUT VARCHAR2);
    /// процедура TARIFFRATE вычисляет значения ставки вознаграждения и тарифных скидок и накидок по договорам,
    /// по счетам учета доходов от операций с ценными бумагами и по счету вознаграждения.
    /// </summary>
    [RServiceName("TARIFF.TARIFFRATE", ThisOnly = true, AutoAddErrorParam = false)]
    public class GetRateForTariffAdapter : RExecServiceAdapter
    {
        /// <summary>
        /// Defaults: the date is the day after the current operating date, the agreement sum is
        /// zero, the accrual account is 1 and the currency code is null.
        /// </summary>
        public GetRateForTariffAdapter(decimal acnc, decimal agid, int tspc)
        {
            this.acnc = acnc;
            this.agid = agid;
            this.tspc = tspc;
            date = REnvironment.Current.OperDate.AddDays(1);
            agreeSum = 0;
            acgn = 1;
            curc = null;
        }
        /// <summary>
        /// Overloads chain in order, so later arguments cannot be set without also giving all
        /// earlier ones.
        /// </summary>
        public GetRateForTariffAdapter(decimal acnc, decimal agid, int tspc, DateTime date)
            : this(acnc, agid, tspc)
        {
            this.date = date;
        }
        public GetRateForTariffAdapter(decimal acnc, decimal agid, int tspc, DateTime date, decimal agreeSum)
            : this(acnc, agid, tspc, date)
        {
            this.agreeSum = agreeSum;
        }
        public GetRateForTariffAdapter(decimal acnc, decimal agid, int tspc, DateTime date, decimal agreeSum, decimal acgn)
            : this(acnc, agid, tspc, date, agreeSum)
        {
            this.acgn = acgn;
        }
        /// <summary>
        /// Only this overload sets the currency; with the shorter ones CURC is sent as null.
        /// </summary>
        public GetRateForTariffAdapter(decimal acnc, decimal agid, int tspc, DateTime date, decimal agreeSum, decimal acgn, decimal curc)
            : this(acnc, agid, tspc, date, agreeSum, acgn)
        {
            this.curc = curc;
        }


        #region Input properties
        /// <summary>
        //ACNC – идентификатор счета, по которому необходимо определить ставки по накидкам или скидкам. В зависимости от тарифного плана 
        // ACNC – это или счет категории «1» – счет, на котором учитывается основной долг, или соответственно счет=AGACC.
        /// </summary>
        [RServiceProperty("ACNC")]
        public decimal acnc { get; set; }
        /// <summary>
        /// Уникальный номер записи ассоциации счет - соглашение. Является ключом в таблице
        /// </summary>
        [RServiceProperty("AGID")]
        public decimal agid { get; set; }
        /// <summary>
        /// Id Тарифного плана
        /// </summary>
        [RServiceProperty("P_TSPC")]
        public int tspc { get; set; }
        /// <summary>
        /// Дата на которую необходимо определить ставки вознаграждения
        /// </summary>
        [RServiceProperty("FOR_DATE")]
        public DateTime date { get; set; }
        /// <summary>
        /// остаток по графе N4
        /// </summary>
        [RServiceProperty("AGREE_SUM")]
        public decimal agreeSum { get; set; }
        /// <summary>
        /// счет начисления
        /// </summary>
        [RServiceProperty("ACGN")]
        public decimal acgn { get; set; }
        /// <summary>
        /// код валюты (цифровой), в которую по курсу переводится сумма "страничного" остатка по задолженности в валюте тарифного плана
        /// </summary>
        [RServiceProperty("CURC")]
        public decimal? curc { get; set; }
        #endregion
        #region Output properties
        /// <summary>
        /// Ставка по сроку вклада
        /// </summary>
        [RServiceProperty("INSC", Direction = ParameterDirection.Output, OutDbType = DbParameterType.UNumber)]
        public decimal? insc { get; set; }
        /// <summary>
        /// Ставка по тарифному плану
        /// </summary>
        [RServiceProperty("INRT", Direction = ParameterDirection.Output, OutDbType = DbParameterType.UNumber)]
        public decimal? inrt { get; set; }
        /// <summary>
        /// Ставка по сумме
        /// </summary>
        [RServiceProperty("INCS", Direction = ParameterDirection.Output, OutDbType = DbParameterType.UNumber)]
        public decimal? incs { get; set; }
        #endregion
    }
}
