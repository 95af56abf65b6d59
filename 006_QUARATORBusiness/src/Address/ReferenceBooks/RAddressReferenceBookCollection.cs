/*
 * Holds address reference-book elements read through the service adapter
 * ADRESS.ReferenceBook_GetListCRS, keyed by the j01ptid column. When the collection is built
 * around a parent element, that parent's ID and type are sent as the service parameters p_nPPID
 * and p_nMBST, so the loaded list is limited to that parent. FindByID then searches the loaded
 * items in memory.
 */
using System.Linq;
using System.Collections.Generic;
using QUARATOR.Common;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.Address.ReferenceBooks.Services;

namespace QUARATOR.Business.Address.ReferenceBooks
{
    /// <summary>
    /// Коллекция объектов классификатора
    /// Коллекция частей адресов.
    /// </summary>
    [RReadCollection("ADRESS.ReferenceBook_GetListCRS"
        , AutoAddErrorParam = false
        , Method = RReadMethod.AsServiceAdapter
        , ColID = "j01ptid")]
    public class RAddressReferenceBookCollection : RObjectCollection<RAddressReferenceBookElement>
    {
        private RAddressReferenceBookElement objParentElement;

        public RAddressReferenceBookCollection()
        { }

        public RAddressReferenceBookCollection(IEnumerable<RAddressReferenceBookElement> coll)
            : base(coll)
        { }

        /// <summary>
        /// Only this constructor sets ParentElement. The getters that build the service parameters
        /// read it, so a collection created any other way needs ParentElement assigned before it is
        /// loaded.
        /// </summary>
        public RAddressReferenceBookCollection(RAddressReferenceBookElement p_objParentElement)
        {
            this.ParentElement = p_objParentElement;
        }

        [RNonServiceProperty]
        public RAddressReferenceBookElement ParentElement
        {
            get { return this.objParentElement; }
            set { this.objParentElement = value; }
        }

        [RServiceProperty("p_nPPID")]
        private decimal ParentID
        {
            // Reading this throws if ParentElement is null, because the parent is dereferenced
            // directly.
            get { return this.ParentElement.ID; }
        }

        [RServiceProperty("p_nMBST")]
        private decimal ParentTypeID
        {
            get { return (decimal)this.ParentElement.TypeID; }
        }

        /// <summary>
        /// Возвращает элемент коллекции по ID.
        /// </summary>
        /// <param name="p_nAddressReferenceBookElementID">Код элемента.</param>
        public RAddressReferenceBookElement FindByID(decimal p_nAddressReferenceBookElementID)
        {
            try
            {
                // First throws when no element matches, and the catch turns that, or any other
                // failure, into null. With duplicate IDs the earliest element wins.
                return this.First(p => p.ID == p_nAddressReferenceBookElementID);
            }
            catch
            {
                return null;
            }
        }

    }
}
