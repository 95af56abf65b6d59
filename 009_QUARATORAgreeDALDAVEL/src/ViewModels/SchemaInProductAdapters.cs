using QUARATOR.Common;

namespace QUARATOR.Agree.DALDAVEL.ViewModels
{
    /// <summary>
    /// Makes a scheme the main scheme of a product's account group in one currency, or takes that
    /// mark from it.
    /// </summary>
    [RServiceName("INTEREST.ChangeMainSchemaInProduct", AutoAddErrorParam = true)]
    internal class ChangeMainSchemaInProductAdapter : RExecServiceAdapter
    {
        public ChangeMainSchemaInProductAdapter(decimal productId, decimal accountGroupName, decimal currencyId, decimal schemaId, bool isMain)
        {
            AGRC = productId;
            ACGN = accountGroupName;
            ACRC = currencyId;
            INSC = schemaId;
            IsMain = isMain;
        }

        [RServiceProperty("AGRC")]
        public decimal AGRC { get; set; }

        [RServiceProperty("ACGN")]
        public decimal ACGN { get; set; }

        [RServiceProperty("ACRC")]
        public decimal ACRC { get; set; }

        [RServiceProperty("INSC")]
        public decimal INSC { get; set; }

        [RServiceProperty("ISMAIN")]
        public bool IsMain { get; set; }
    }

    /// <summary>
    /// Sets whether a scheme of a product applies to the accounts of the account group and to the
    /// group itself; the change flags tell which of the two was changed.
    /// </summary>
    [RServiceName("INTEREST.UpdateSchemaInAccountProduct", AutoAddErrorParam = true)]
    internal class UpdateSchemaInAccountProductAdapter : RExecServiceAdapter
    {
        public UpdateSchemaInAccountProductAdapter(decimal productId, decimal accountGroupName, decimal currencyId, decimal schemaId,
            bool useAccInGroup, bool useInGroup, bool changeAcService, bool changeService)
        {
            AGRC = productId;
            ACGN = accountGroupName;
            ACRC = currencyId;
            INSC = schemaId;
            UseAccInGroup = useAccInGroup;
            UseInGroup = useInGroup;
            ChangeAcService = changeAcService;
            ChangeService = changeService;
        }

        [RServiceProperty("AGRC")]
        public decimal AGRC { get; set; }

        [RServiceProperty("ACGN")]
        public decimal ACGN { get; set; }

        [RServiceProperty("ACRC")]
        public decimal ACRC { get; set; }

        [RServiceProperty("INSC")]
        public decimal INSC { get; set; }

        [RServiceProperty("BDING")]
        public bool UseAccInGroup { get; set; }

        [RServiceProperty("BINBG")]
        public bool UseInGroup { get; set; }

        [RServiceProperty("CHNGBDING")]
        public bool ChangeAcService { get; set; }

        [RServiceProperty("CHNGBINBG")]
        public bool ChangeService { get; set; }
    }
}
