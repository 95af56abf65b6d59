/*
 * Packs the fields of an RInterestShema into read-only properties for the
 * InterestShema.Save_InterestShema service call, each tagged with the name of the service
 * parameter it maps to. The constructor copies the values once, so later changes to the source
 * object do not reach an adapter that already exists.
 */
using QUARATOR.Business.Agree;
using QUARATOR.Business.Core;
using QUARATOR.Business.Finacial;
using QUARATOR.Business.Money;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;

namespace QUARATOR.Financial.Account
{
    /// <summary>
    /// Адаптер для сохранения модели графика погашения
    /// </summary>
    [RServiceName("InterestShema.Save_InterestShema", AutoAddErrorParam = true)]
    internal class SaveInterestShemaAdapter : RExecServiceAdapter
    {
        /// <summary>
        /// Private setters mean only the constructor fills these values, and from outside they can
        /// only be read.
        /// </summary>
        [RServiceProperty("ID")]
        public decimal ID { get; private set; }

        [RServiceProperty("Name")]
        public string Name { get; private set; }

        [RServiceProperty("CurrCode")]
        public decimal CurrCode { get; private set; }

        [RServiceProperty("InterestMetodCode")]
        public decimal InterestMetodCode { get; private set; }

        [RServiceProperty("BalanceTermUnitOfTimeMeasure")]
        public string BalanceTermUnitOfTimeMeasure { get; private set; }

        [RServiceProperty("BaseRateType")]
        public decimal BaseRateType { get; private set; }

        [RServiceProperty("AgreementID")]
        public decimal AgreementID { get; private set; }

        [RServiceProperty("BalanceTermDefinitionMethod")]
        public decimal BalanceTermDefinitionMethod { get; private set; }

        [RServiceProperty("InterestPeriodUnitOfTimeMeasure")]
        public string InterestPeriodUnitOfTimeMeasure { get; private set; }

        [RServiceProperty("ShortInterestPeriodUnitOfTimeMeasure")]
        public string ShortInterestPeriodUnitOfTimeMeasure { get; private set; }

        [RServiceProperty("FileID")]
        public decimal FileID { get; private set; }

        [RServiceProperty("SourceID")]
        public decimal SourceID { get; private set; }

        [RServiceProperty("BaseRateUsingType")]
        public decimal BaseRateUsingType { get; private set; }

        [RServiceProperty("InterestPeriodShortBenchmark")]
        public string InterestPeriodShortBenchmark { get; private set; }

        [RServiceProperty("BankingAccomodationCategory")]
        public decimal BankingAccomodationCategory { get; private set; }

        [RServiceProperty("AnnualSwitchInterestRate")]
        public decimal AnnualSwitchInterestRate { get; private set; }

        [RServiceProperty("MSInterestRate")]
        public decimal MSInterestRate { get; private set; }

        [RServiceProperty("InterestRateSelectionSum")]
        public string InterestRateSelectionSum { get; private set; }

        /// <summary>
        /// The constructor does not set New or Deleted, so both keep the default value false in
        /// every adapter built here.
        /// </summary>
        [RServiceProperty("New")]
        public bool New { get; private set; }

        [RServiceProperty("Deleted")]
        public bool Deleted { get; private set; }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="InterestShema">Экземпляр параметров</param>
        public SaveInterestShemaAdapter(RInterestShema InterestShema)
        {
            // Copies each value straight through with no checks or conversion. A null
            // InterestShema throws NullReferenceException on this first read, before any property
            // is filled.
            ID = InterestShema.ID;
            Name = InterestShema.Name;
            CurrCode = InterestShema.CurrCode;
            InterestMetodCode = InterestShema.InterestMetodCode;
            BalanceTermUnitOfTimeMeasure = InterestShema.BalanceTermUnitOfTimeMeasure;
            BaseRateType = InterestShema.BaseRateType;
            AgreementID = InterestShema.AgreementID;
            BalanceTermDefinitionMethod = InterestShema.BalanceTermDefinitionMethod;
            InterestPeriodUnitOfTimeMeasure = InterestShema.InterestPeriodUnitOfTimeMeasure;
            ShortInterestPeriodUnitOfTimeMeasure = InterestShema.ShortInterestPeriodUnitOfTimeMeasure;
            FileID = InterestShema.FileID;
            SourceID = InterestShema.SourceID;
            BaseRateUsingType = InterestShema.BaseRateUsingType;
            InterestPeriodShortBenchmark = InterestShema.InterestPeriodShortBenchmark;
            BankingAccomodationCategory = InterestShema.BankingAccomodationCategory;
            AnnualSwitchInterestRate = InterestShema.AnnualSwitchInterestRate;
            MSInterestRate = InterestShema.MSInterestRate;
            InterestRateSelectionSum = InterestShema.InterestRateSelectionSum;
        }
    }


}
