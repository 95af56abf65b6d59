/*
 * Describes one call to the TYPE_MANAGER.ValidationRule_Insert service, with AutoAddErrorParam
 * turned off. Each property is paired with the parameter name given in its RServiceProperty
 * attribute, for example Name with p_sP02NAME. Deriving from RValidationRule_DeleteService brings
 * that class's members into the same call.
 */
using QUARATOR.Common;

namespace QUARATOR.Core.Metadata.Internal.Service
{
    /// <summary>
    /// Добавление правила проверки. Inherits the ValidationRuleID parameter from the delete
    /// service, so one call sends every field and gets the ID back.
    /// </summary>
    [RServiceName("TYPE_MANAGER.ValidationRule_Insert", AutoAddErrorParam = false)]
    internal class RValidationRule_InsertService : RValidationRule_DeleteService
    {
        public RValidationRule_InsertService()
        {
        }

        /// <summary>
        /// The pairing with the service parameter comes from the attribute string alone, so a
        /// misspelled parameter name still compiles.
        /// </summary>
        [RServiceProperty("p_sP02NAME")]
        public string Name { get; set; }

        [RServiceProperty("p_nP02PRID")]
        public long BaseValidationRuleID { get; set; }

        [RServiceProperty("p_nP02DMID")]
        public long ExternalObjectID { get; set; }

        [RServiceProperty("p_nP02GRID")]
        public decimal AttributeID { get; set; }

        [RServiceProperty("p_nP02TPID")]
        public decimal TypeDeclarationID { get; set; }

        [RServiceProperty("p_sP02INFO")]
        public string AdditionalInfo { get; set; }

        [RServiceProperty("p_nP02FLAG")]
        public int Flags { get; set; }

        [RServiceProperty("p_nP02TYPE")]
        public long TypeID { get; set; }

        [RServiceProperty("p_nP02STAT")]
        public int StateID { get; set; }

        [RServiceProperty("p_sP02EXPR")]
        public string Expression { get; set; }

        [RServiceProperty("p_nForwardToChildren")]
        public int ForwardToChildren { get; set; }
    }
}
