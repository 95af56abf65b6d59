/*
 * Turns one account tariff/interest scheme into the parameter set for the service that saves it,
 * tying the scheme to the agreement ID passed in separately. Dates and nullable codes pass through
 * unchanged, while the New and Deleted flags become decimals. The class declares its own error
 * output parameters.
 */
namespace QUARATOR.Business.Agree
{
    using QUARATOR.Common;
    
    
    [RServiceName("INTEREST.SaveN38Shema", AutoAddErrorParam = false)]
    internal class SaveN38ShemaAdapter : RExecServiceAdapter
    {
        [RServiceProperty("AgreementCode")]
        public decimal AgreementCode
        {
            get; private set;
        }
        [RServiceProperty("АccountNumberCode")]
        public decimal АccountNumberCode
        {
            get; private set;
        }
        [RServiceProperty("TariffShemaPurposeCode")]
        public decimal? TariffShemaPurposeCode
        {
            get; private set;
        }
        /// <summary>
        /// InterestShemaCode takes the scheme's own ID, while AgreementCode comes from the
        /// constructor argument rather than the scheme.
        /// </summary>
        [RServiceProperty("InterestShemaCode")]
        public decimal InterestShemaCode
        {
            get; private set;
        }
        [RServiceProperty("TariffShemaStartDate")]
        public System.DateTime? TariffShemaStartDate
        {
            get; private set;
        }
        [RServiceProperty("TariffShemaEndDate")]
        public System.DateTime? TariffShemaEndDate
        {
            get; private set;
        }
        [RServiceProperty("EmployerID")]
        public decimal EmployerID
        {
            get; private set;
        }
        [RServiceProperty("AlterationDate")]
        public System.DateTime? AlterationDate
        {
            get; private set;
        }
        [RServiceProperty("Comment_")]
        public string Comment_
        {
            get; private set;
        }
        [RServiceProperty("Arch")]
        public decimal Arch
        {
            get; private set;
        }
        [RServiceProperty("Flags")]
        public decimal? Flags
        {
            get; private set;
        }
        /// <summary>
        /// IsNew and Deleted are each 1 or 0 and are both sent, so a new scheme that is also
        /// deleted gives IsNew 1 and Deleted 1.
        /// </summary>
        [RServiceProperty("IsNew")]
        public decimal IsNew
        {
            get; private set;
        }
        [RServiceProperty("Deleted")]
        public decimal Deleted
        {
            get; private set;
        }
     
        /// <summary>
        /// Because AutoAddErrorParam is false, P_ERROR and P_ERROR_PARAM are declared here as
        /// output parameters of up to 32000 characters.
        /// </summary>
        [RServiceProperty("P_ERROR", Direction = System.Data.ParameterDirection.Output, 
            OutDbType = DbParameterType.NVarChar, Size = 32000)]
        public string P_ERROR { get; set; }

        [RServiceProperty("P_ERROR_PARAM", Direction = System.Data.ParameterDirection.Output, 
            OutDbType = DbParameterType.NVarChar, Size = 32000)]
        public string P_ERROR_PARAM { get; set; }
        
        /// <summary>
        /// The scheme must be non-null, since every field is read from it directly; Agree_ID is
        /// used as-is with no check.
        /// </summary>
        public SaveN38ShemaAdapter(RAccountShema N38Shema, decimal Agree_ID)
        {
            AgreementCode = Agree_ID;
            InterestShemaCode = N38Shema.ID;
            АccountNumberCode = N38Shema.AccountID;
            TariffShemaPurposeCode = N38Shema.TarifID;
            TariffShemaStartDate = N38Shema.StartDate;
            TariffShemaEndDate = N38Shema.EndDate;
            EmployerID = N38Shema.EmployerID;
            AlterationDate = N38Shema.AlterationDate;
            Comment_ = N38Shema.Comment;
            Arch = N38Shema.Arch;
            // Flags is copied from _Flags and may be null.
            Flags = N38Shema._Flags;
            // The boolean New maps to 1 for true and 0 for false, since the parameter is a
            // decimal.
            IsNew = N38Shema.New ? 1 : 0;
            Deleted = N38Shema.Deleted ? 1 : 0;
        }
    }
}
