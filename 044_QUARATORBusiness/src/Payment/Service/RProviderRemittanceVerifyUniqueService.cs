/*
 * Describes a PROVIDER_ONLINE.Remittance_IsUniqueEXID call that checks a remittance's external
 * identifier for uniqueness, sending the remittance type and external id as inputs. No error
 * parameters are declared here; the attribute sets AutoAddErrorParam to true.
 */
using QUARATOR.Common;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Business.Payment.Service
{
    /// <summary>
    /// Провайдерный сервис проверки перевода на признак уникальности
    /// </summary>
    [RServiceNameAttribute("PROVIDER_ONLINE.Remittance_IsUniqueEXID", AutoAddErrorParam = true)]
    internal class RProviderRemittanceVerifyUniqueService : RExecServiceAdapter
    {
        private RBaseOnlineRemittance objRemittance;
        public RProviderRemittanceVerifyUniqueService(RBaseOnlineRemittance p_objRemittance)
        {
            this.objRemittance = p_objRemittance;
        }

        [RNonServiceProperty]
        private RBaseOnlineRemittance Remittance
        {
            get
            {
                return this.objRemittance;
            }
        }

        #region Входные параметры

        [RServiceProperty("p_nOBTP")]
        private decimal RemittanceTypeID
        {
            get
            {
                return this.Remittance.TypeID;
            }
        }

        [RServiceProperty("p_sEXID")]
        private string RemittanceExternalID
        {
            get
            {
                // A null external id is sent as an empty string, so the parameter always carries a
                // string value.
                if (this.Remittance.ExternalId == null)
                {
                    return string.Empty;
                }
                return this.Remittance.ExternalId;
            }
        }
        #endregion
    }
}
