/*
 * Declares the service adapters that call FINANCIALSHEMA procedures for tax accounting detail
 * templates, where each RServiceProperty names the procedure parameter its property is bound to.
 * The load service passes one fixed IDTP value. Delete, insert and update form an inheritance
 * chain: insert adds the data fields to the delete key, and update reuses insert's parameters
 * unchanged, differing only in the procedure named on its attribute.
 */
namespace QUARATOR.Business.Financial.Internal.Service
{
    using QUARATOR.Common;

    #region Loadcolls

    [RReadCollection("FINANCIALSHEMA.GetTaxAccountingTemplates", Method = RReadMethod.Execute)]
    internal class RTaxAccountingDetailTemplatesLoadService : RCollectionServiceAdapter
    {
        /// <summary>
        /// Readonly and set only in the constructor, so each instance loads the templates for one
        /// IDTP, passed as p_nIDTP.
        /// </summary>
        private readonly decimal m_IDTP;
       
        public RTaxAccountingDetailTemplatesLoadService(decimal nIDTP)
            : base()
        {
            this.m_IDTP = nIDTP;
        }

        #region Properties

        [RServiceProperty("p_nIDTP")]
        public decimal IDTP
        {
            get
            {
                return this.m_IDTP;
            }
        }

        #endregion
    }
    #endregion

    [RServiceName("FINANCIALSHEMA.TaxAccountingDetail_Delete", AutoAddErrorParam = true)]
    internal class RTaxAccountingDetailTemplateDeleteService : RExecServiceAdapter
    {
        /// <summary>
        /// These three properties form the record key. The insert and update services inherit them,
        /// so every call sends document ID, template number and type.
        /// </summary>
        [RServiceProperty("p_nTypicalDocumentID")]
        public long TypicalDocumentID { get; set; }
         
        [RServiceProperty("p_nTemplateNumber")]
        public int TemplateNumber { get; set; }

        [RServiceProperty("p_nTypeID")]
        public long TypeID { get; set; }
    }

    [RServiceName("FINANCIALSHEMA.TaxAccountingDetail_Insert", AutoAddErrorParam = true)]
    internal class RTaxAccountingDetailTemplateInsertService : RTaxAccountingDetailTemplateDeleteService
    {
        /// <summary>
        /// RTaxAccountingDetailTemplate.VirtSave fills ClientSearchMethod and BaseIncomeSummaName
        /// with different values depending on the template type.
        /// </summary>
        [RServiceProperty("p_sClientSearchMethod")]
        public string ClientSearchMethod { get; set; }

        [RServiceProperty("p_nIncomeCode")]
        public string IncomeCode { get; set; }

        [RServiceProperty("p_sBaseIncomeSummaName")]
        public string BaseIncomeSummaName { get; set; }

        [RServiceProperty("p_sPaidTaxSummaName")]
        public string PaidTaxSummaName { get; set; }

        [RServiceProperty("p_sIncomeDateSearchMethod")]
        public string IncomeDateSearchMethod { get; set; }

        [RServiceProperty("p_sComment")]
        public string Comment { get; set; }
    }

    [RServiceName("FINANCIALSHEMA.TaxAccountingDetail_Update", AutoAddErrorParam = true)]
    internal class RTaxAccountingDetailTemplateUpdateService : RTaxAccountingDetailTemplateInsertService
    {
    }
}
