/*
 * Holds the documents of one agreement's nominal account, read by
 * AGREE.NominalAccount_GetDocuments with the agreement ID passed as p_nAGID. Two product-level
 * settings come from the typical link between the agreement's bank product and nominal account
 * document types: the list of allowed document types, and whether only one document is permitted.
 * Both are computed on first read and then kept in private fields that nothing shown here resets.
 * The collection also creates new unsaved documents and deletes its current ones.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using QUARATOR.Business.Agree;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.MetaData;
using QUARATOR.ReferenceBase;
using QUARATOR.Framework;
using QUARATOR.BankProduct.Product;
using QUARATOR.Business.Core;
using QUARATOR.TypeManager;

namespace QUARATOR.Business.Document
{
    [RReadCollection("AGREE.NominalAccount_GetDocuments", ThisOnly = true, ColID = "N42DOID", ColTypeID = "N42OBTP", AutoAddErrorParam = false)]
    public class RNominalAccountDocumentCollection : RObjectCollection<INominalAccountDocument>, INominalAccountDocumentCollection
    {
        private bool? onlyOneDocument = null;
        private List<IType> availableNominalAccountDocumentTypes = null;

        public RNominalAccountDocumentCollection(IBaseAgree agree)
            : base()
        {
            // Agree must be set before AgreeId, OnlyOneDocument or
            // AvailableNominalAccountDocumentTypes are read, since each of them dereferences it.
            Agree = agree;
        }
        public IBaseAgree Agree { get; set; }

        #region реализация INominalAccountDocumentCollection

        /// <summary>
        /// Supplies the agreement ID to the read procedure as the p_nAGID parameter.
        /// </summary>
        [RServiceProperty("p_nAGID")]
        decimal AgreeId
        {
            get 
            { 
                return Agree.ID;
                
            }
        }
        public bool OnlyOneDocument
        {
            get
            {
                // Computed once from the product. A later change to Agree or to its product does
                // not refresh the cached answer.
                if (!onlyOneDocument.HasValue)
                {
                    onlyOneDocument = IsOnlyOneDocument(Agree.BankProduct);
                }
                return onlyOneDocument.Value;
            }
        }

        public List<IType> AvailableNominalAccountDocumentTypes
        {
            get
            {
                if (availableNominalAccountDocumentTypes == null)
                {
                    availableNominalAccountDocumentTypes = GetAvailableNominalAccountDocumentTypes(Agree.BankProduct);
                }
                return availableNominalAccountDocumentTypes;
            }
        }

        List<IType> GetAvailableNominalAccountDocumentTypes(IProductBase bankProduct)
        {
            var result = new List<IType>();    
            // Each link member has the product on one side and a document type on the other, and
            // the loop takes whichever side is not the product. With product metadata ID 10 and a
            // member whose primary is 10 and secondary is 25, type 25 is added.
            List<ITypicalLinkMember> members = RTypicalLinkCollectionPull.GetTypicalLinkMembers(StandardTypicalLink.NominalAccountDocument, bankProduct.MetaDataID, 0);
            decimal id;
            foreach (ITypicalLinkMember member in members)
            {
                if (member.PrimaryMemberType.ID == bankProduct.MetaDataID)
                {
                    id = member.SecondaryMemberType.ID;
                }
                else
                {
                    id = member.PrimaryMemberType.ID;
                }
                // One declaration is added per link member, so repeated links yield repeated types
                // in the list.
                result.Add(RTypePull.GetTypeDeclaration(id));
            }

            return result;
        }

        bool IsOnlyOneDocument(IProductBase bankProduct)
        {
            // Only the first link is examined. If the product has no link at all, member is null
            // and many documents are allowed.
            var member = RTypicalLinkCollectionPull.GetTypicalLinkMembers(StandardTypicalLink.NominalAccountDocument, bankProduct.MetaDataID, 0).FirstOrDefault();
            if (member == null)
            {
                return false;
            }
            // The flags on the document side decide. Only their first character counts, and "U"
            // means a single document. Flags starting with "U" give true, while empty or null
            // flags give false.
            string flag = string.Empty;
            if (member.PrimaryMemberType.ID == bankProduct.MetaDataID)
            {
                flag = member.SecondaryMemberFlags;
            }
            else
            {
                flag = member.PrimaryMemberFlags;
            }

            return !String.IsNullOrEmpty(flag) && flag.Substring(0, 1) == "U";
        }
        #endregion реализация INominalAccountDocumentCollection
        #region методысоздания и удаления

        public INominalAccountDocument CreateDocument(IBaseAgree agree, IMetadataType type)
        {
            // A null type becomes type ID 0, and an agreement that is not an RBaseAgree is passed
            // as null. The new document is only returned; it is not added to this collection.
            var newDoc = new RNominalAccountDocument(agree as RBaseAgree, (type != null ? Convert.ToInt64(type.ID) : 0));
            return newDoc;

        }

        public override void Delete(IRSaveProvider provider)
        {
            // Iterates over a ToList copy so that a document leaving Items during its own Delete
            // does not disturb the loop.
            foreach (INominalAccountDocument doc in Items.ToList())
            {
                doc.Delete(provider);
            }
        }
        #endregion методысоздания и удаления
    }
}
