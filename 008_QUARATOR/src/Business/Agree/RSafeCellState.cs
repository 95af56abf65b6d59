/*
 * Safe cell state lookup item: ID from P04SCDE, Name from P04NAME.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.Agree
{
    [RSavedClassProperty("P04NAME", "Name")]
    [RSavedClassProperty("P04SCDE", "ID")]
    public class RSafeCellState : RObject
    {
        public RSafeCellState() { }

    }
}
