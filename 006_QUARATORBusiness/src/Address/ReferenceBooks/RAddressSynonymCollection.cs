using System.Collections.Generic;
using System.Linq;
using QUARATOR.Business.Address.ReferenceBooks.Services;
using QUARATOR.Common;
using QUARATOR.Utility;
using QUARATOR.BusinessFactory;

namespace QUARATOR.Business.Address.ReferenceBooks
{
    /// <summary>
    /// Коллекция синонимов.
    /// </summary>
    [RReadCollection("ADRESS.Synonym_GetListCRS"
        , AutoAddErrorParam = false
        , Method = RReadMethod.AsServiceAdapter
        , ColID = "j11obid")]
    public class RAddressSynonymCollection : RObjectCollection<RAddressSynonym>
    {
        private RAddressReferenceBookElement objOwnerElement; // владелец синонимов.

        /// <summary>
		/// Конструктор.
		/// </summary>
		public RAddressSynonymCollection() { }

        /// <summary>
        /// Конструктор по coll.
        /// </summary>
        /// <param name="coll">Коллекция id.</param>
        public RAddressSynonymCollection(IEnumerable<RAddressSynonym> coll)
            : base(coll)
        { }

        /// <summary>
        /// Sets the owner whose id becomes the "p_nREFN" parameter of the synonym list load.
        /// </summary>
        public RAddressSynonymCollection(RAddressReferenceBookElement p_objOwnerElement)
        {
            this.OwnerElement = p_objOwnerElement;
        }

        /// <summary>
        /// Возвращает список объектов типа связи "Подчиняет" для обрабатываемого объекта.
        /// </summary>
        /// <param name="p_nReferenceBookTypeId">Код справочника, по которому верхний уровень .</param>
        /// <param name="p_nViewingAddressType">Обрабатываемый справочник.</param>
        /// <param name="p_nAssigningAddressType">Подчиняемый справочник</param>
        /// <returns>Коллеция объектов типа связи "Подчиняет".</returns>
        public static RAddressSynonymCollection GetNotAssignedObject
            (decimal p_nReferenceBookTypeId
            , decimal p_nViewingAddressType
            , decimal p_nAssigningAddressType)
        {
            RAddressSynonymCollection returnAssignesCollection = new RAddressSynonymCollection();

            // Loading goes through this service rather than the collection's own stored procedure,
            // so OwnerElement is not needed here.
            RGetNotAssignedPointsService service
                = new RGetNotAssignedPointsService(p_nReferenceBookTypeId, p_nViewingAddressType, p_nAssigningAddressType);
            // The adapter must be assigned before Load, otherwise Load reads through the
            // collection's default stored procedure.
            returnAssignesCollection.Adapter = service;

            returnAssignesCollection.Load();

            return returnAssignesCollection;
        }

        [RNonServiceProperty]
        public RAddressReferenceBookElement OwnerElement
        {
            get { return this.objOwnerElement; }
            set { this.objOwnerElement = value; }
        }

        /// <summary>
        /// Read as the "p_nREFN" parameter on load; OwnerElement must be set before loading, or
        /// this throws on a null reference.
        /// </summary>
        [RServiceProperty("p_nREFN")]
        private decimal OwnerElementID
        {
            get { return this.OwnerElement.ID; }
        }

        /// <summary>
        /// Возвращает элемент коллекции по ID.
        /// </summary>
        /// <param name="p_nAddressSynonymID">Код элемента.</param>
        public RAddressSynonym FindByID(decimal p_nAddressSynonymID)
        {
            // First throws when no synonym matches, so a missing id gives null; the catch also
            // hides any other failure during the search.
            try
            {
                return this.First(p => p.ID == p_nAddressSynonymID);
            }
            catch
            {
                return null;
            }
        }
    }
}
