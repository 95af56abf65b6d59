/*
 * Extends the delete service, so an insert inherits the InputOutput restriction ID parameter
 * alongside the column values declared here, each bound to the parameter named in its attribute.
 * RTypicalRestrictUpdateService derives from this class and changes only the routine name, so the
 * same set of properties serves both insert and update.
 */
using System;
using QUARATOR.Common;

namespace QUARATOR.Business.Core.Internal
{
    [RServiceName("OBJECT_LINK.TypicalRestrict_Insert", AutoAddErrorParam = true)]
    internal class RTypicalRestrictInsertService : RTypicalRestrictDeleteService
    {
        /// <summary>
        /// Nullable, unlike the other numeric parameters, so it can be left unset.
        /// </summary>
        [RServiceProperty("p_nIDTP")]
        public decimal? TypicalOperationDocumentID { get; set; }

        [RServiceProperty("p_nStandard")]
        public int IsStandard { get; set; }

        [RServiceProperty("p_sExpression")]
        public string Expression { get; set; }

        [RServiceProperty("p_nState")]
        public int State { get; set; }

        [RServiceProperty("p_sFlags")]
        public string Flags { get; set; }

        [RServiceProperty("p_nPeriodCount")]
        public int PeriodCount { get; set; }

        [RServiceProperty("p_sPeriodCode")]
        public string PeriodCode { get; set; }

        [RServiceProperty("p_sValidCriteria")]
        public string ValidCriteria { get; set; }

        [RServiceProperty("p_sUseCriteria")]
        public string UseCriteria { get; set; }

        [RServiceProperty("p_nCategory")]
        public int Category { get; set; }

        [RServiceProperty("p_nUsedFor")]
        public int UsedFor { get; set; }

        [RServiceProperty("p_nTag")]
        public int Tag { get; set; }

        [RServiceProperty("p_sName")]
        public string Name { get; set; }
    }
}
