/*
 * Defines a generic list that holds only class-level saved-property attributes.
 */
using System.Collections.Generic;

namespace QUARATOR.Common
{
    internal class RSavedClassPropertyCollection : List<RSavedClassPropertyAttribute>
    { 
    }
}
