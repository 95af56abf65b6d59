/*
 * Holds the parameters of VIRTUAL_TABLES.ADD_VIRTUAL_N30 for one agreement. The constructor fills
 * p_agid, p_agtp, p_clid, p_curc and p_owid, and setAdditionalParams fills the 32 other properties
 * in one call; any of those never set stays null. Every value sits in a public property tagged
 * with its parameter name, so callers can also set single values directly. All values must be in
 * place before the service runs, since these properties are what gets sent.
 */
using System;
using QUARATOR.Common;
using QUARATOR.Business.Agree;
using QUARATOR.Financial;

namespace QUARATOR.Agree.Services
{
    [RServiceName("VIRTUAL_TABLES.ADD_VIRTUAL_N30", AutoAddErrorParam = false)]
    public class RMakeVirtualTablesAdapter : RExecServiceAdapter
    {
        /// <summary>
        /// Argument order differs from property order: agtp comes first and agid third. All five
        /// are decimals, so a swapped argument still compiles.
        /// </summary>
        public RMakeVirtualTablesAdapter(decimal agtp, decimal clid, decimal agid, decimal curc, decimal owid)
        {
            p_agid = agid;
            p_agtp = agtp;
            p_clid = clid;
            p_curc = curc;
            p_owid = owid;
        }

        #region public params

        /// <summary>
        /// Core parameters: only the constructor or a direct assignment sets them, since
        /// setAdditionalParams leaves them alone.
        /// </summary>
        [RServiceProperty("AGID")]
        public decimal p_agid { get; set; }

        [RServiceProperty("AGTP")]
        public decimal p_agtp { get; set; }

        [RServiceProperty("CLID")]
        public decimal p_clid { get; set; }

        /// <summary>
        /// p_owid below is nullable, yet the constructor always gives it a value.
        /// </summary>
        [RServiceProperty("CURC")]
        public decimal p_curc { get; set; }

        /// Уполномоченный банк списка платежей
        [RServiceProperty("OWID")]
        public decimal? p_owid { get; set; }
        #endregion

        #region additional params

        /// Дата начала действия договора
        [RServiceProperty("DTST")]
        public DateTime? p_DTST { get; set; }

        /// Дата окончания действия договора
        [RServiceProperty("DTEF")]
        public DateTime? p_DTEF { get; set; }

        /// Дата досрочного закрытия договора
        [RServiceProperty("DTEX")]
        public DateTime? p_DTEX { get; set; }

        /// Срок действия лицензии ЦБ
        [RServiceProperty("OPRI")]
        public decimal? p_OPRI { get; set; }

        /// Код банковского агента
        [RServiceProperty("AGPR")]
        public decimal? p_AGPR { get; set; }

        /// Схема ставок по плавающей ставке
        [RServiceProperty("SCDE")]
        public decimal? p_SCDE { get; set; }

        /// Базовая плавающая ставка
        [RServiceProperty("BSPR")]
        public decimal? p_BSPR { get; set; }

        /// <summary>
        /// Комиссия клиента
        ///<para>таблица CMP</para> 
        /// </summary>
        [RServiceProperty("CMPC")]
        public decimal? p_CMPC { get; set; }

        /// Направление отсрочки
        [RServiceProperty("TAGO")]
        public decimal? p_TAGO { get; set; }
        
        /// Плата за овердрафт
        [RServiceProperty("OVDR")]
        public decimal? p_OVDR { get; set; }

        /// Продолжительность отсрочки
        [RServiceProperty("DCTP")]
        public decimal? p_DCTP { get; set; }

        /// Минимальный остаток по лицевому счету клиента
        [RServiceProperty("MINB")]
        public decimal? p_MINB { get; set; }

        /// Минимальная сумма размещаемых средств
        [RServiceProperty("MIND")]
        public decimal? p_MIND { get; set; }

        /// Сумма договора
        [RServiceProperty("CSUM")]
        public decimal? p_CSUM { get; set; }

        /// Идентификатор частоты начисления %
        [RServiceProperty("FRID")]
        public decimal? p_FRID { get; set; }

        /// Статус счета для клиента
        [RServiceProperty("MBST")]
        public decimal? p_MBST { get; set; }

        /// Идентификатор вида договора
        [RServiceProperty("VAID")]
        public decimal? p_VAID { get; set; }

        /// Идентифмкатов JUR агента
        [RServiceProperty("JAID")]
        public decimal? p_JAID { get; set; }

        /// Код договора
        [RServiceProperty("AGCD")]
        public string p_AGCD { get; set; }

        /// Дата отмены кредитного договора
        [RServiceProperty("DEND")]
        public DateTime? p_DEND { get; set; }
        
        /// Текст примечания *
        [RServiceProperty("COMM")]
        public string p_COMM { get; set; }

        /// Начало действия соглашения о завышенном остатке
        [RServiceProperty("OVEF")]
        public DateTime? p_OVEF { get; set; }

        /// Окончание действия соглашения о завышенном остатке
        [RServiceProperty("OVEX")]
        public DateTime? p_OVEX { get; set; }

        /// <summary>
        /// DOFO and PLCN have no description; they are set through setAdditionalParams or by direct
        /// assignment.
        /// </summary>
        [RServiceProperty("DOFO")]
        public decimal? p_DOFO { get; set; }

        [RServiceProperty("PLCN")]
        public decimal? p_PLCN { get; set; }

        /// Тип графика обслуживания
        [RServiceProperty("SOID")]
        public decimal? p_SOID { get; set; }

        /// Признак необходимости добавления банковского выходного дня к сроку действия договора
        [RServiceProperty("APNX")]
        public decimal? p_APNX { get; set; }

        /// Правило изменения графика льготного периода
        [RServiceProperty("IDLM")]
        public string p_IDLM { get; set; }

        /// Фактический день начала начисления процентов
        [RServiceProperty("PFDD")]
        public decimal? p_PFDD { get; set; }
        
        /// <summary>
        /// OBID, NTOC and CLRC are also filled through setAdditionalParams. CLRC is the only one
        /// whose argument has a default there.
        /// </summary>
        [RServiceProperty("OBID")]
        public decimal? p_OBID { get; set; }

        [RServiceProperty("NTOC")]
        public string p_NTOC { get; set; }
	
        [RServiceProperty("CLRC")]
        public decimal? p_CLRC { get; set; }

        #endregion

        /// <summary>
        /// Overwrites all 32 additional properties at once, null included, so a second call clears
        /// any value the caller leaves null. The agid, agtp, clid, curc and owid arguments are not
        /// assigned, so the five core properties keep the constructor's values. Arguments are
        /// positional and most share the type decimal?. curc sits between dtex and opri, and owid
        /// between bspr and cmpc, so a shifted argument compiles and lands in the wrong parameter.
        /// </summary>
        public void setAdditionalParams( decimal? agid, 
                            decimal? agtp, 
                            decimal? clid, 
                            DateTime? dtst,
                            DateTime? dtef,
                            DateTime? dtex,
                            decimal? curc, 
                            decimal? opri,
                            decimal? agpr,
                            decimal? scde,
                            decimal? bspr,
                            decimal? owid,
                            decimal? cmpc,
                            decimal? tago,
                            decimal? ovdr,
                            decimal? dctp,
                            decimal? minb,
                            decimal? mind,
                            decimal? csum,
                            decimal? frid,
                            decimal? mbst,
                            decimal? vaid,
                            decimal? jaid,
                            string agcd,
                            DateTime? dend,
                            string comm,
                            DateTime? ovef, 
                            DateTime? ovex, 
                            decimal? dofo, 
                            decimal? plcn, 
                            decimal? soid, 
                            decimal? apnx, 
                            string idlm,
                            decimal? pfdd,
                            decimal? obid,
                            string ntoc,
                            decimal? clrc = null)
        {
            // No argument is checked or converted; each one is assigned as given to the property
            // of the same name.
            p_DTST = dtst;
	        p_DTEF = dtef;
	        p_DTEX = dtex;
	        p_OPRI = opri;
	        p_AGPR = agpr;
	        p_SCDE = scde;
	        p_BSPR = bspr;
	        p_CMPC = cmpc;
	        p_TAGO = tago;
	        p_OVDR = ovdr;
	        p_DCTP = dctp;
	        p_MINB = minb;
	        p_MIND = mind;
	        p_CSUM = csum;
	        p_FRID = frid;
	        p_MBST = mbst;
	        p_VAID = vaid;
	        p_JAID = jaid;
	        p_AGCD = agcd;
	        p_DEND = dend;
	        p_COMM = comm;
	        p_OVEF = ovef;
	        p_OVEX = ovex;
	        p_DOFO = dofo;
	        p_PLCN = plcn;
	        p_SOID = soid;
	        p_APNX = apnx;
	        p_IDLM = idlm;
	        p_PFDD = pfdd;
	        p_OBID = obid;
	        p_NTOC = ntoc;
	        // clrc defaults to null, so a caller that omits it clears p_CLRC even if the
	        // constructor or an earlier call had set it.
	        p_CLRC = clrc;
        }
    }
}
