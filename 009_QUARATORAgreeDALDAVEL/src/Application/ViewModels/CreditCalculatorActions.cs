/*
 * Declares the adapters the credit calculator uses to reach named database services. Two
 * collections read currencies and individual products for an operation date, one adapter checks
 * whether a rate exists for an agreement, account group and currency, and one runs the calculation
 * procedure. A last collection reads the schedule rows of a stored calculation as HistoryDebtsItem
 * objects. Nearly every calculation parameter is declared InputOutput and P_PROTOCOL is Output
 * only. CreditCalculatorData's constructor copies results back out of those properties, and a CSID
 * with NUM pair is what HistoryDebtsCollection takes for the schedule query.
 */
using System;
using System.Data;
using QUARATOR.Common;
using QUARATOR.BankProduct.Product;
using QUARATOR.Business.Money;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels
{
    /// <summary>
    /// Reads RCurrency items from CREDIT.GetCurrencyExistProduct, and its only input is the date in
    /// ODDT, sent as OperDate.
    /// </summary>
    [RReadCollection("CREDIT.GetCurrencyExistProduct", ThisOnly = true, ColID = "B74CURC")]
    internal class CurrencyExistProductCollection : RObjectCollection<RCurrency>
    {
        [RServiceProperty("OperDate")]
        public DateTime ODDT { get; set; }

        /// <summary>
        /// There is no parameterless constructor, so every instance carries an OperDate value.
        /// </summary>
        public CurrencyExistProductCollection(DateTime oddt)
        {
            ODDT = oddt;
        }
    }

    /// <summary>
    /// Same shape as the currency collection, but yields RProductBase items from
    /// CREDIT.GetIndividualProduct under its own ColID.
    /// </summary>
    [RReadCollection("CREDIT.GetIndividualProduct", ThisOnly = true, ColID = "T31AGRC")]
    internal class IndividualProductCollection : RObjectCollection<RProductBase>
    {
        [RServiceProperty("OperDate")]
        public DateTime ODDT { get; set; }

        public IndividualProductCollection(DateTime oddt)
        {
            ODDT = oddt;
        }
    }

    /// <summary>
    /// Sends three decimal codes and gets a single return value back; AutoAddErrorParam is false
    /// here, while the calculation adapter sets it true.
    /// </summary>
    [RServiceName("INTEREST.RATE_AGTP_ACGN", AutoAddErrorParam = false)]
    internal class CreditRateAdapter : RExecServiceAdapter
    {
        [RServiceProperty("P_AGTP")]
        public decimal AgreementCode { get; set; }

        [RServiceProperty("P_ACGN")]
        public decimal AccountGroupName { get; set; }

        [RServiceProperty("P_CURC")]
        public decimal CurrencyCode { get; set; }

        /// <summary>
        /// Nullable, so a result with no value can be held as null rather than read as zero.
        /// </summary>
        [RServiceProperty("exist", Direction= ParameterDirection.ReturnValue, 
            OutDbType = DbParameterType.RDBDecimal)]
        public decimal? Exist { get;set;}

        /// <summary>
        /// Arguments go in the order agreement, account group, currency, matching the P_AGTP,
        /// P_ACGN, P_CURC properties.
        /// </summary>
        public CreditRateAdapter(decimal AgrCode, decimal accGrName, decimal currCode)
        {
            AgreementCode = AgrCode;
            AccountGroupName = accGrName;
            CurrencyCode = currCode;
        }
    }

    /// <summary>
    /// Carries every input of one calculation run and, through the same properties, its outputs,
    /// such as the computed sums and the schedule identifiers.
    /// </summary>
    [RServiceName("CREDIT.CREDIT_CALCULATOR", AutoAddErrorParam = true, ThisOnly=true)]
    internal class StartCalculationProcedureAdapter : RExecServiceAdapter
    {
        /// <summary>
        /// OPID and CSID may be sent as null; CreditCalculatorData reads a null CSID as 0.
        /// </summary>
        [RServiceProperty("P_OPID", Direction = ParameterDirection.InputOutput,
            OutDbType = DbParameterType.RDBDecimal)]
        public decimal? OPID { get; set; }

        [RServiceProperty("P_CSID", Direction = ParameterDirection.InputOutput,
            OutDbType = DbParameterType.RDBDecimal)]
        public decimal? CSID { get; set; }

        [RServiceProperty("P_AGRC", Direction = ParameterDirection.InputOutput,
            OutDbType = DbParameterType.RDBDecimal)]
        public decimal AGRC { get; set; }

        [RServiceProperty("P_SUMM", Direction = ParameterDirection.InputOutput,
            OutDbType = DbParameterType.RDBDecimal)]
        public decimal CSUM { get; set; }

        [RServiceProperty("P_PART", Direction = ParameterDirection.InputOutput,
            OutDbType = DbParameterType.RDBDecimal)]
        public decimal PSUM { get; set; }

        [RServiceProperty("P_INSC", Direction = ParameterDirection.InputOutput,
            OutDbType = DbParameterType.RDBDecimal)]
        public decimal INSC { get; set; }

        [RServiceProperty("P_INRT", Direction = ParameterDirection.InputOutput,
            OutDbType = DbParameterType.RDBDecimal)]
        public decimal INRT { get; set; }

        [RServiceProperty("P_INCS", Direction = ParameterDirection.InputOutput,
            OutDbType = DbParameterType.RDBDecimal)]
        public decimal INCS { get; set; }

        [RServiceProperty("P_DTEF", Direction = ParameterDirection.InputOutput,
            OutDbType = DbParameterType.RDBDate)]
        public DateTime DTEF { get; set; }

        /// <summary>
        /// May be null; CreditCalculatorData then uses DTEF as the close date too.
        /// </summary>
        [RServiceProperty("P_DTEX", Direction = ParameterDirection.InputOutput,
            OutDbType = DbParameterType.RDBDate)]
        public DateTime? DTEX { get; set; }

        /// <summary>
        /// May be null; CreditCalculatorData then stores 0 periodic payments.
        /// </summary>
        [RServiceProperty("P_PNUM", Direction = ParameterDirection.InputOutput,
            OutDbType = DbParameterType.RDBDecimal)]
        public decimal? NORP { get; set; }

        [RServiceProperty("P_LAST", Direction = ParameterDirection.InputOutput,
            OutDbType = DbParameterType.RDBDecimal)]
        public decimal NUM { get; set; }

        [RServiceProperty("P_TINSC", Direction = ParameterDirection.InputOutput,
            OutDbType = DbParameterType.RDBDecimal)]
        public decimal TINSC { get; set; }

        [RServiceProperty("P_TINRT", Direction = ParameterDirection.InputOutput,
            OutDbType = DbParameterType.RDBDecimal)]
        public decimal TINRT { get; set; }

        [RServiceProperty("P_TINCS", Direction = ParameterDirection.InputOutput,
            OutDbType = DbParameterType.RDBDecimal)]
        public decimal TINCS { get; set; }

        [RServiceProperty("P_PROC", Direction = ParameterDirection.InputOutput,
            OutDbType = DbParameterType.RDBDecimal)]
        public decimal SumPerc { get; set; }

        [RServiceProperty("P_COMM", Direction = ParameterDirection.InputOutput,
            OutDbType = DbParameterType.RDBDecimal)]
        public decimal SumComm { get; set; }

        /// <summary>
        /// Output only, so the constructor's protocol argument gives it an initial value but it is
        /// not declared as an input.
        /// </summary>
        [RServiceProperty("P_PROTOCOL", Direction = ParameterDirection.Output,
            OutDbType = DbParameterType.RDBString)]
        public string Protocol { get; set; }

        /// <summary>
        /// The last six parameters are optional, so a twelve-argument call leaves TINSC, TINRT,
        /// TINCS, SumPerc and SumComm at 0 and Protocol at null.
        /// </summary>
        public StartCalculationProcedureAdapter
            (decimal? opid, decimal? csid, decimal agrc, decimal csum,
                decimal psum, decimal insc, decimal inrt, decimal incs,
                DateTime dtef, DateTime? dtex, decimal? norp, decimal num,
                decimal tinsc = 0, decimal tinrt = 0, decimal tincs = 0, decimal sumperc = 0,
                decimal sumcomm = 0, string protocol = null)
        {
            OPID = opid;
            CSID = csid;
            AGRC = agrc;
            CSUM = csum;
            PSUM = psum;
            INSC = insc;
            INRT = inrt;
            INCS = incs;
            DTEF = dtef;
            DTEX = dtex;
            NORP = norp;
            NUM = num;
            TINSC = tinsc;
            TINRT = tinrt;
            TINCS = tincs;
            SumPerc = sumperc;
            SumComm = sumcomm;
            Protocol = protocol;
        }
    }

    /// <summary>
    /// Unlike the two collections above, this one derives from RBaseObjectCollection and sets
    /// neither ThisOnly nor ColID.
    /// </summary>
    [RReadCollection("CREDIT.GetCalcultorGraf")]
    internal class HistoryDebtsCollection : RBaseObjectCollection<HistoryDebtsItem>
    {
        /// <summary>
        /// Not nullable here, although the adapter's CSID is, so a caller holding a null CSID must
        /// settle on a value before building this collection.
        /// </summary>
        [RServiceProperty("P_CSID", Direction = ParameterDirection.InputOutput,
            OutDbType = DbParameterType.RDBDecimal)]
        public decimal CSID { get; set; }

        /// <summary>
        /// NUM goes out as P_CALC, not under a name of its own.
        /// </summary>
        [RServiceProperty("P_CALC", Direction = ParameterDirection.InputOutput,
            OutDbType = DbParameterType.RDBDecimal)]
        public decimal NUM { get; set; }

    	public HistoryDebtsCollection(decimal csid, decimal num)
    	{
    		CSID = csid;
    		NUM = num;
    	}
    }

    /// <summary>
    /// One schedule row, each property filled from the saved column with the same name.
    /// </summary>
    internal class HistoryDebtsItem : RBaseObject
    {

        [RSavedProperty("AGID")]
        public decimal AGID { get; set; }

        [RSavedProperty("OTYP")]
        public decimal OTYP { get; set; }

        [RSavedProperty("BEGD")]
        public DateTime BEGD { get; set; }

        [RSavedProperty("FIXD")]
        public DateTime FIXD { get; set; }

        [RSavedProperty("EXPD")]
        public DateTime EXPD { get; set; }

        [RSavedProperty("PERD")]
        public DateTime PERD { get; set; }

        [RSavedProperty("OSUM")]
        public decimal OSUM { get; set; }

        [RSavedProperty("NROS")]
        public decimal NROS { get; set; }
        
        [RSavedProperty("STAT")]
        public decimal STAT { get; set; }
    }
}
