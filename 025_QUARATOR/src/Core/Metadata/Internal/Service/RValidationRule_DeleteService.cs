/*
 * Describes the delete call of a validation rule: the service named
 * TYPE_MANAGER.ValidationRule_Delete receives the rule's ID through a single property.
 */
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Core.Metadata.Internal.Service
{
    /// <summary>
    /// Удаление правила проверки.
    /// </summary>
    [RServiceName("TYPE_MANAGER.ValidationRule_Delete", AutoAddErrorParam = false)]
    internal class RValidationRule_DeleteService : RErrorExecBaseService
    {
        public RValidationRule_DeleteService()
        {
        }

        /// <summary>
        /// The parameter is InputOutput, so the rule ID is sent in and a numeric value can be read
        /// back into it.
        /// </summary>
        [RServiceProperty("p_nP02APID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Numeric)]
        public decimal ValidationRuleID { get; set; }
    }
}
