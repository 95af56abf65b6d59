using System;

namespace QUARATOR.TypeManager
{
    /// <summary>
    /// Especifica las opciones de carga de un tipo.
    /// </summary>
    [Flags]
    internal enum RTypePullOptions
    {
        /// <summary>
        /// The underlying type is int here, unlike the uint-based flag enums alongside it.
        /// </summary>
        None = 0,
        /// <summary>
        /// Reglas de validación que se crean en tiempo de ejecución sin el pull de las reglas.
        /// </summary>
        WithoutValidationRules = 0x1,
    }
}
