using System.Collections.Generic;

namespace QUARATOR.AccountPlan.Objects
{
    /// <summary>
    /// One position of a byte mask: its name, the values it may take and the value chosen.
    /// </summary>
    public class ByteMaskItem
    {
        public string Name
        {
            get;
            set;
        }
        public List<ByteMaskItemValue> Choices
        {
            get;
            set;
        }
        public ByteMaskItemValue Selected
        {
            get;
            set;
        }
    }
}
