/*
 * Reads the unit links of one agreement through the read procedure in the attribute, passing Agid
 * as the AGID parameter.
 */
using QUARATOR.Common;
using QUARATOR.Core.Collection;

namespace QUARATOR.Business.Agree.LegalAgree
{
    /// <summary>
    /// Коллекция связей контрактами с юридическими лицами
    /// </summary>
    [RReadCollection("agreend.GetUnitsForAgree", AutoAddErrorParam = false)]
    public class RAgreeLegalUnitLinkCollection : RBaseObjectCollection<RAgreeLegalUnitLink>
    {
        #region Конструкторы
        public RAgreeLegalUnitLinkCollection() { }

        /// <summary>
        /// Loads at once only for a positive id. For zero or a negative id the collection stays
        /// empty until Load is called.
        /// </summary>
        public RAgreeLegalUnitLinkCollection(decimal AgreeId)
        {
            Agid = AgreeId;
            if (Agid > 0) { Load(); }
        }
        #endregion

        #region Методы
        /// <summary>
        /// Sealed so derived collections cannot change loading; it only delegates to the base.
        /// </summary>
        public sealed override void Load()
        {
            base.Load();
        }

        [RServiceProperty("AGID")]
        public decimal Agid { get; set; }

        #endregion
    }
}
