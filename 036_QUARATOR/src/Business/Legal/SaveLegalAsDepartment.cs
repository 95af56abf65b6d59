/*
 * Describes the call to the LEGAL.Legal_SaveAsDepartment service, which records a legal entity as
 * a bank department. The constructor sets only the entity ID. RLegal.VirtSave fills the other
 * properties from the entity and its BankDepartment before calling Execute, and each property is
 * bound to the parameter named in its attribute.
 */
#region Using directives

using QUARATOR.Common;
using System;
using System.Data;
using QUARATOR.Data;
using QUARATOR.Data.Xml;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Common.Attributes;

#endregion
namespace QUARATOR.Business.Legal
{
    [RServiceName("LEGAL.Legal_SaveAsDepartment", AutoAddErrorParam=true)]
    class SaveLegalAsDepartment : RExecServiceAdapter
    {
        public SaveLegalAsDepartment(decimal id)
        {
            LegalId = id;
        }

        [RServiceProperty("p_nJPID")]
        public decimal LegalId
        {
            get;
            set;
        }

        /// <summary>
        /// Sent as the department ID and read back after the call, because the parameter is
        /// input-output.
        /// </summary>
        [RServiceProperty("p_nOWID", OutDbType = DbParameterType.Decimal, Direction = ParameterDirection.InputOutput)]
        public decimal Owid
        {
            get;
            set;
        }

        [RServiceProperty("p_nSBCD")]
        public decimal BankCode
        {
            get;
            set;
        }

        [RServiceProperty("p_nOWST")]
        public decimal OwnerState
        {
            get;
            set;
        }

        [RServiceProperty("p_sOWNM")]
        public string OwnerName
        {
            get;
            set;
        }

        /// <summary>
        /// RLegal sends the department's own ID here when it has no parent.
        /// </summary>
        [RServiceProperty("p_nPARO")]
        public decimal ParentOwner
        {
            get;
            set;
        }

        [RServiceProperty("p_dODDT")]
        public DateTime OperDate
        {
            get;
            set;
        }
        /// <summary>
        /// The property is a bool, but the attribute declares a Decimal type for p_nNew.
        /// </summary>
        [RServiceProperty("p_nNew", OutDbType = DbParameterType.Decimal)]
        public bool New
        {
            get;
            set;
        }

    }
}
