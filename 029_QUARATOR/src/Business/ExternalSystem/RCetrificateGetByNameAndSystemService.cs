/*
 * Wraps a call to a stored procedure that looks up a certificate ID from a certificate name and an
 * external system name. The constructor fills both input parameters. The caller then executes the
 * service and reads the outputs: the ID, the error text and the error parameters. The outputs have
 * private setters, which the service adapter fills from the mapped output parameters.
 */
using QUARATOR.Common;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Core;
using System.Data;

namespace QUARATOR.Business.ExternalSystem
{
    [RServiceName("PROVIDER_CERTIFICATE.Certificate_GetId", AutoAddErrorParam=false)]
    internal class RCetrificateGetByNameAndSystemService : RExecServiceAdapter
    {
        public RCetrificateGetByNameAndSystemService(string p_sName, string p_sExternalSystemName) : base()
        {
            // The name and system name are set once here, are private, and become the p_sNAME and
            // p_sSYSN input parameters.
            Name = p_sName;
            ExternalSystemName = p_sExternalSystemName;
        }

        private string sName;
        private string sExternalSystemName;
        private decimal? nCertID;
        private string sError;
        private string sErrorParams;

        [RServicePropertyAttribute("p_sNAME")]
        private string Name
        {
            get { return this.sName; }
            set { this.sName = value; }
        }

        [RServicePropertyAttribute("p_sSYSN")]
        private string ExternalSystemName
        {
            get { return this.sExternalSystemName; }
            set { this.sExternalSystemName = value; }
        }

        [RServicePropertyAttribute("p_nOBID", Direction = ParameterDirection.Output, OutDbType = 
            DbParameterType.Integer)]
        public decimal? CertificateID 
        {
            get { return this.nCertID; }
            private set { this.nCertID = value; }
        }
        /// <summary>
        /// The error text comes back as a VarChar output of size 100, and the error parameters as
        /// one of size 4000.
        /// </summary>
        [RServicePropertyAttribute("p_Error", Direction = ParameterDirection.Output, OutDbType = 
            DbParameterType.VarChar, Size = 100)]
        public string Error
        {
            get { return this.sError; }
            private set { this.sError = value; }
        }
        [RServicePropertyAttribute("p_Error_Param", Direction = ParameterDirection.Output, OutDbType = 
            DbParameterType.VarChar, Size = 4000)]
        public string ErrorParams
        {
            get { return this.sErrorParams; }
            private set { this.sErrorParams = value; }
        }
    }
}
