/*
 * Holds a single decimal ID that is mapped to the COLUMN_VALUE column.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.Client
{
    internal class ClientBaseIdentDocTypeID: RBaseObject
    {
        [RSavedProperty("COLUMN_VALUE")]
        // ReSharper disable once InconsistentNaming
        public decimal ID {get; set;}
    }
}
