/*
 * Manages which document types are linked to a product's nominal account.
 * RProductNominalAccountDocumentType is one stored link row holding a document type, a product
 * meta type and a uniqueness flag. RProductNominalAccountDocumentTypeCollection loads and saves
 * those rows for one product. RProductNominalAccountDocuments wraps the collection and exposes a
 * plain list, ActualDocuments, for editing. Edits to that list reach the links only when
 * NeedToSave runs CheckOnSave, which deletes, adds and updates links to match, and VirtSave then
 * saves the links. OnlyOneDocument is stored on each link but handled as one value per product.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Data;
using QUARATOR.Collection;

using QUARATOR.Operation;
using QUARATOR.Common;

using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.TypeManager;

namespace QUARATOR.BankProduct.Product
{
    [RReadCollection("PRODUCT.NominalAccount_GetTLinkCRS", ThisOnly = true)]
    [RSavedProcedure("PRODUCT.NominalAccount_SaveTLink", AutoAddErrorParam = true, ThisOnly = true)]
    [RDeleteProcedure("PRODUCT.NominalAccount_DeleteTLink", AutoAddErrorParam = true, ThisOnly = true)]
    [RSavedClassProperty("", "p_nNew", "New", SavedOraType = DbParameterType.Double, SavedDirection = ParameterDirection.Input)]
    [RLoadProcedure("PRODUCT.NominalAccount_GetTLinkCRS", AutoAddErrorParam = false)]
    public class RProductNominalAccountDocumentType : RBaseObject
    {
        /// <summary>
        /// Clearing documentType here makes the DocumentType getter resolve the type again from the
        /// new ID on its next read.
        /// </summary>
        [RSavedProperty("MBST", "p_nDocumentTypeID", DeleteName = "p_nDocumentTypeID", DeleteOraType = DbParameterType.Double)]
        private Nullable<decimal> DocumentTypeID 
        {
            get { CheckLoad(); return documentTypeID; }
            set { 
                documentTypeID = value;
                RaisePropertyChanged(()=>DocumentTypeID);
                documentType = null;
                RaisePropertyChanged(() => DocumentType);
            }
        }
        
        [RSavedProperty("OWST", "p_nProductTypeID", DeleteName = "p_nProductTypeID", DeleteOraType = DbParameterType.Double)]
        private Nullable<decimal> ProductMetaID 
        {
            get { CheckLoad(); return productMetaDataID; }
            set { 
                productMetaDataID = value; 
                RaisePropertyChanged(()=>ProductMetaID); 
            }
        }
        
        /// <summary>
        /// Maps the bool to the stored flag: true reads as 1 and false as 0. On set only 1 gives
        /// true, so 0, null or 2 all give false.
        /// </summary>
        [RSavedProperty("UNIQ", "p_nUniquenessFlag")]
        private Nullable<decimal> UniquenessFlag 
        {
            get { CheckLoad(); return OnlyOneDocument ? 1 : 0; }
            set 
            {
                onlyOneDocument = (value == 1);
                RaisePropertyChanged(()=>OnlyOneDocument); 
            }
        }
        

        public RProductNominalAccountDocumentType(){}

        public RProductNominalAccountDocumentType(bool isNew):
            base(isNew){
        
        }

        private Nullable<decimal> documentTypeID;
        private IMetadataType documentType;
        private Nullable<decimal> productMetaDataID;
        private bool onlyOneDocument;
        private List<IMetadataType> beneficiaryTypes;

        /// <summary>
        /// Builds a new link for a product. Going through the DocumentType setter fills
        /// documentTypeID too, and ProductMetaID takes the product's MetaDataID.
        /// </summary>
        public RProductNominalAccountDocumentType(RProductBase product, IMetadataType documentType, bool onlyOneDocument):
            base(true)
        {
            ProductMetaID = product.MetaDataID;
            DocumentType = documentType;
            OnlyOneDocument = onlyOneDocument;
        }

        
        /// <summary>
        /// Resolved lazily: when only the ID is known, the first read fetches the declaration from
        /// RTypePull and caches it until DocumentTypeID is set again. Setting null clears the ID as
        /// well.
        /// </summary>
        public IMetadataType DocumentType 
        {
            get 
            {
                CheckLoad();
                if (documentType == null && DocumentTypeID != null)
                    documentType = RTypePull.GetTypeDeclaration((long)DocumentTypeID);
                return documentType; 
            }
            set 
            {
                documentType = value;
                documentTypeID = documentType==null ? null : (decimal?)documentType.ID;
                
                RaisePropertyChanged(()=>BeneficiaryTypes);
            }
        }

        public bool OnlyOneDocument
        {
            get
            {
                CheckLoad();
                return onlyOneDocument;
            }
            set { 
                onlyOneDocument = value; 
                RaisePropertyChanged(()=>OnlyOneDocument);
            }
        }

        

        /// <summary>
        /// Built once and then cached. It fetches the typical links of kind
        /// TypicalPaymentDocumentBeneficiary for this document type and takes the member on the
        /// other side of each. With document type 5, a link 5→9 and a link 12→5 yield types 9 and
        /// 12. DocumentType must be set, because its ID is read directly.
        /// </summary>
        public List<IMetadataType> BeneficiaryTypes
        {
            get {
                
                    if (beneficiaryTypes == null)
                    {
                        beneficiaryTypes = new List<IMetadataType>();
                        var links = RTypicalLinkCollectionPull.GetTypicalLinkMembers(StandardTypicalLink.TypicalPaymentDocumentBeneficiary,
                            DocumentType.ID, 0);
                        foreach (var link in links)
                        {
                            long id;
                            if ((decimal)link.PrimaryMemberType.ID == DocumentType.ID)
                            {
                                id = link.SecondaryMemberType.ID;
                            }
                            else
                            {
                                id = link.PrimaryMemberType.ID;
                            }
                            beneficiaryTypes.Add((IMetadataType)RTypePull.GetTypeDeclaration((decimal)id));
                        }
                    }

                    return beneficiaryTypes; 
                }
            
        }
    }

    [RReadCollection("PRODUCT.NominalAccount_GetTLinkCRS", ThisOnly = true)]
    public class RProductNominalAccountDocumentTypeCollection : RBaseObjectCollection<RProductNominalAccountDocumentType>
    {
        /// <summary>
        /// Feeds the read procedure's p_nProductTypeID from Product, so Product must be set before
        /// Load.
        /// </summary>
        [RServiceProperty("p_nProductTypeID")]
        private decimal ProductID
        {
            get
            {
                return Product.MetaDataID;
            }
        }

        public RProductBase Product { get; set; }

        public RProductNominalAccountDocumentTypeCollection(RProductBase product)
            : base()
        {
            this.Product = product;
            // True is the default kept when Load finds no rows.
            onlyOneDocument = true;
        }

        private bool onlyOneDocument;
        public bool OnlyOneDocument
        {
            get
            {
                return onlyOneDocument;
            }
            set
            {
                onlyOneDocument = value;
            }
        }

        /// <summary>
        /// The new link takes the collection's current OnlyOneDocument, so set that flag first if
        /// it should differ.
        /// </summary>
        public void AddDocument(IMetadataType documentType)
        {
            var newLink = new RProductNominalAccountDocumentType(Product, documentType, OnlyOneDocument);
            Items.Add(newLink);
        }

        /// <summary>
        /// An unsaved link is dropped outright. A stored one stays in Items marked Deleted, so a
        /// later Save can act on it. An unknown type is ignored.
        /// </summary>
        public void DeleteDocument(IMetadataType documentType)
        {
            var doc = FindByDocumentType(documentType);
            if (doc != null)
            {
                if (doc.New)
                {
                    Items.Remove(doc);
                }else{
                    doc.Deleted = true;
                }
            }
        }


        /// <summary>
        /// Matches by type ID, skips links already marked Deleted, and returns null if none match.
        /// Reading DocumentType may resolve each link's type along the way.
        /// </summary>
        public RProductNominalAccountDocumentType FindByDocumentType(IMetadataType type)
        {
            return Items.Where(p => p.DocumentType.ID == type.ID && !p.Deleted).FirstOrDefault();
        }

        public override void Load()
        {
            base.Load();
            // CheckOnSave gives all links the same flag, so the first row stands for the whole
            // set; with no rows the earlier value stays.
            if (Items.Count > 0)
            {
                var anyOne = Items.First();
                onlyOneDocument = anyOne!=null ? Items.First().OnlyOneDocument : true;
            }
        }

        public override void Save(IRSaveProvider provider)
        {
            base.Save(provider);
        }
    }

    public class RProductNominalAccountDocuments : RBaseObject
    {
        private List<IMetadataType> actualDocuments;
        public List<IMetadataType> ActualDocuments
        {
            get 
            {
                CheckActualDocuments();
                return actualDocuments; 
            }
            set 
            {
                actualDocuments = value;
                RaisePropertyChanged(()=>ActualDocuments);
            }
        }


        public RProductBase Product { get; private set; }

        public RProductNominalAccountDocuments(RProductBase product)
        {
            Product = product;
        }

        public bool OnlyOneDocument
        {
            get
            {
                CheckLoad();
                // CheckLoad is expected to create links.
                return links.OnlyOneDocument;
            }
            // Calling CheckActualDocuments after CheckLoad guarantees that links exists before the
            // flag is written to it.
            set
            {
                CheckLoad();
                CheckActualDocuments();
                links.OnlyOneDocument = value;
                RaisePropertyChanged(() => OnlyOneDocument);
            }
        }

        private RProductNominalAccountDocumentTypeCollection links;

        /// <summary>
        /// Shared by all instances and built on first use: every real child type under type
        /// declaration 1050, leaving out that parent itself.
        /// </summary>
        private static List<IMetadataType> allNominalAccountDocumentTypes;
        public static List<IMetadataType> AllNominalAccountDocumentTypes
        {
            get
            {
                if (allNominalAccountDocumentTypes == null)
                {
                    var parentType = RTypePull.GetTypeDeclaration(1050m);
                    allNominalAccountDocumentTypes = ((IMetadataType)parentType).AllRealChildrenTypes.Where(p => p.ID != parentType.ID).ToList();
                }
                return allNominalAccountDocumentTypes;
            }
        }

        /// <summary>
        /// Returns an empty list when the product has no live link for the type. links must already
        /// exist, so load or edit the object first.
        /// </summary>
        public List<IMetadataType> GetBeneficiaryTypes(IMetadataType type)
        {
            var typeDoc = links.FindByDocumentType(type);
            if (typeDoc == null)
            {
                return new List<IMetadataType>();
            }
            return typeDoc.BeneficiaryTypes;
        }

        
        /// <summary>
        /// Creates the list and the link collection together, and only once; assigning
        /// ActualDocuments afterwards keeps the existing links.
        /// </summary>
        private void CheckActualDocuments()
        {
            if (actualDocuments == null)
            {
                actualDocuments = new List<IMetadataType>();
                links = new RProductNominalAccountDocumentTypeCollection(Product);
            }
        }

        /// <summary>
        /// Reconciles links with ActualDocuments. With links A and B and ActualDocuments B and C, A
        /// is deleted (or removed if never saved), B gets the current OnlyOneDocument, and a new
        /// link is added for C.
        /// </summary>
        private void CheckOnSave()
        {
            CheckActualDocuments();
            // Iterates over a copy, since DeleteDocument may remove new links from the collection
            // during the loop.
            var typesForDelete = links.Where(p => !p.Deleted).ToList();
            foreach (var link in typesForDelete)
            {
                var foundDoc = FindByType(link.DocumentType);
                if (foundDoc == null)
                {
                    links.DeleteDocument(link.DocumentType);
                    continue;
                }
                link.OnlyOneDocument = OnlyOneDocument;
            }

            foreach (var doc in ActualDocuments)
            {
                var foundDoc = links.FindByDocumentType(doc);
                if (foundDoc == null)
                {
                    links.AddDocument(doc);
                }
            }
        }

        private IMetadataType FindByType(IMetadataType type)
        {
            return ActualDocuments.Where(p => p.ID == type.ID).FirstOrDefault();
        }

        /// <summary>
        /// Loads the links and appends the type of each non-deleted one, sorted by type name, to
        /// actualDocuments; the list is not cleared first. OnlyOneDocument is announced as changed
        /// because its value comes from the freshly loaded links.
        /// </summary>
        protected override void VirtLoad(IRSaveProvider pConnection)
        {
            CheckActualDocuments();
            links.Load();
            var foundLinks = links.Where(p => p.Deleted == false).OrderBy(o => o.DocumentType.Name).ToList();
            foreach (var link in foundLinks)
            {
                actualDocuments.Add(link.DocumentType);
            }
            RaisePropertyChanged(() => OnlyOneDocument);
        }

        /// <summary>
        /// Only saves the links; matching them to ActualDocuments happens earlier, in NeedToSave.
        /// </summary>
        protected override void VirtSave(IRSaveProvider provider)
        {
            links.Save(provider);
        }

        /// <summary>
        /// Marks every link, including unsaved ones, as Deleted and saves the collection in one
        /// pass.
        /// </summary>
        protected override void VirtDelete(IRSaveProvider pConnection)
        {
            foreach (var link in links)
            {
                link.Deleted = true;
            }
            links.Save(pConnection);
        }

        /// <summary>
        /// Reading this runs CheckOnSave, so it changes links as a side effect. It reports true
        /// when any link changed or the base object needs saving.
        /// </summary>
        public override bool NeedToSave
        {
            get
            {
                CheckOnSave();
                return links.Changed || base.NeedToSave; 
            }
        }
    }
}
