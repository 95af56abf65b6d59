/*
 * Holds one card recipient row as an RObject: a card ID, a register ID, a register type and an
 * optional flag. Each property is tagged with a saved name such as OBID or T24MBID, and both class
 * procedures are set to EMPTY.
 */
using System;
using System.Xml.Serialization;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.BankTopology.Applications.ViewModels;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    #region Mô tả class RCardRecipient
    /// <summary>
    /// RCardRecipient class
    /// </summary>
    #endregion
    [RSavedProcedure("EMPTY"), RLoadProcedure("EMPTY")]
    public class RCardRecipient : RObject
    {

        
        
        /// <summary>
        /// CardID column
        /// </summary>
        [RSavedProperty("OBID")]
        public decimal CardID { get; set; }


        /// <summary>
        /// RegisterID column
        /// </summary>
        [RSavedProperty("T24MBID")]
        public decimal RegisterID { get; set; }

        [RSavedProperty("T24MBST")]
        public decimal RegisterTypeID { get; set; }

        /// <summary>
        /// Nullable, so the flag can stay unset instead of defaulting to false.
        /// </summary>
        [RSavedProperty("T24TRNU")]
        public Nullable<bool> NumberedEnumeration { get; set; }





    }

}
