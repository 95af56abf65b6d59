using QUARATOR.Common;

namespace QUARATOR.Controls.Xaml
{
    /// <summary>
    /// Collection service that finds records by a part of a string: the text to find is held in
    /// WhatSearch, which the derived services pass on under their own parameter names.
    /// </summary>
    public class RCanSearchByPartOfStringService : RCollectionServiceAdapter
    {
        /// <summary>The part of a string to search by.</summary>
        public string WhatSearch { get; set; }
    }
}
