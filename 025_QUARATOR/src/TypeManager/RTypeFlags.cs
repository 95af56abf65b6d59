using System;

namespace QUARATOR.TypeManager
{
    /// <summary>
    /// Abstract and Standard are separate bits, so a value can carry both or neither unless callers
    /// keep them apart.
    /// </summary>
    [Flags]
    internal enum RTypeFlags : uint
    {
        NoBits = 0,
        /// <summary>
        /// Representa a un tipo abstracto en el meta-modelo (Es decir que no puede crear una instancias directamente del tipo. El framework 
        /// se encargará de analizar los subtipos que tiene este tipo para dar una alternativa al usuario para crear una instancia con el tipo
        /// elegido por el usuario).
        /// </summary>
        Abstract = 1,
        /// <summary>
        /// Tipo estándar, se diferencia de Abstract en que puede crear una instancia directamente de un tipo.
        /// </summary>
        Standard = 0x2,
        /// <summary>
        /// No acepta que sea subtipado por otros tipos.
        /// </summary>
        Sealed = 0x4,
        /// <summary>
        /// Pull system metadata. 
        /// </summary>
        LoadingAllAttributesRealizations = 0x8,
        /// <summary>
        /// Reglas de validación que se crean en tiempo de ejecución sin el pull de las reglas.
        /// </summary>
        WithoutMandatoryAndValidationRules = 0x10,
        /// <summary>
        /// Tipos que manejan la auditoría de las operaciones para mantener un histórico y mostrarlo en un AuditLogView().
        /// </summary>
        Auditable = 0x20,
        /// <summary>
        /// Not documented; it shares the value 0x40 with VisibilityRestrictionsSupported in
        /// RAttributeRealizationFlags, but the two enums are unrelated.
        /// </summary>
        ExistsCustomAttributes = 0x40,
        /// <summary>
        /// Every bit of the uint is set, so masking with it keeps all current and future flags.
        /// </summary>
        AllBits = 0xFFFFFFFF
    }
}
