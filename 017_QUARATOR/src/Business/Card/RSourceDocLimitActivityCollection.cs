/*
 * Keeps the activity limits of one card source document. They are read by a collection procedure
 * that takes the document ID as its parameter. After loading, every item is stamped with that ID.
 * Two variant slots, 0 and 1, are kept filled: GetEmptyCollection creates both as empty new items,
 * and FillToFullVariants adds whichever slot is missing. On save, a collection that holds only
 * untouched new items triggers one delete for the whole document. Any other collection is saved
 * item by item by the base class.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Data;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Card.Model.Implementation; 
using QUARATOR.Business.Card.Services;

namespace QUARATOR.Business.Card
{
    [RReadCollection("RCARD_NET.CardSourceDoc_GetLOACRS", Method = RReadMethod.DataProvider, AutoAddErrorParam = false)]
    public class RSourceDocLimitActivityCollection : RBaseObjectCollection<RSourceDocLimitActivity>
    {
        /// <summary>
        /// Stays null when the parameterless constructor is used. CardSourceDocID,
        /// FillToFullVariants and Save dereference it, so it must be assigned before any of them
        /// runs.
        /// </summary>
        private RCardSourceDoc objCardSourceDoc;
        
        public RSourceDocLimitActivityCollection(RCardSourceDoc p_objCardSourceDoc)
        {
            objCardSourceDoc = p_objCardSourceDoc;
        }

        public RSourceDocLimitActivityCollection()
        {
        }

        [RNonServiceProperty]
        public RCardSourceDoc CardSourceDoc
        {
            get { return objCardSourceDoc; }
            set 
            {
                // Null is rejected here, so once set through this property the document can only
                // be replaced, not cleared.
                if (value != null)
                    objCardSourceDoc = value;
                else
                    throw new ArgumentNullException();    
            }
        }

        /// <summary>
        /// Supplies the p_nOBID parameter of the read procedure. Reading it with no document
        /// assigned throws a NullReferenceException.
        /// </summary>
        [RServiceProperty("p_nOBID")]
        private Decimal CardSourceDocID
        {
            get { return CardSourceDoc.ID; }
        }

        public override void Load(QUARATOR.Common.IRSaveProvider provider)
        {
            base.Load(provider);
            // Each loaded item gets the owning document's ID. Without a document, the items keep
            // the values they were loaded with.
            if (CardSourceDoc != null)
            {
                foreach (RSourceDocLimitActivity item in this)
                {
                    item.OperationDocumentID = CardSourceDoc.ID;
                }
            }
        }

        public static RSourceDocLimitActivityCollection GetEmptyCollection(RCardSourceDoc sourceDoc)
        {
            RSourceDocLimitActivityCollection returnColl = new RSourceDocLimitActivityCollection(sourceDoc);
            // Exactly two items are created, for variant values 0 and 1. Each is marked new and
            // reset to the empty template, so IsEmpty and NeedToSave treat them as placeholders
            // until edited.
            for (Int32 i = 0; i < 2; i++)
            {
                RSourceDocLimitActivity newItem = new RSourceDocLimitActivity();
                newItem.New = true;
                newItem.OperationDocumentID = sourceDoc.ID;
                newItem.ActivityVariant = (LimitActivityVariants)i;
                newItem.SetEmpty();
                returnColl.Add(newItem);
            }
            return returnColl;
        }

        public RSourceDocLimitActivity FindByVariant(LimitActivityVariants variant)
        {
            // Returns the first item with that variant, or null when none exists.
            return this.Where(v => v.ActivityVariant == variant).FirstOrDefault();
        }

        public void FillToFullVariants()
        {
            for (Int32 i = 0; i < 2; i++)
            {
                LimitActivityVariants var = (LimitActivityVariants)i;
                // Only missing variants are added. Existing items, and any duplicates of a
                // variant, are left untouched.
                if (this.FindByVariant(var) == null)
                {
                    RSourceDocLimitActivity newItem = new RSourceDocLimitActivity();
                    newItem.New = true;
                    newItem.OperationDocumentID = CardSourceDoc.ID;
                    newItem.ActivityVariant = var;
                    newItem.SetEmpty();
                    this.Add(newItem);
                }
            }
        }

        public Boolean IsEmpty
        {
            get
            {
                // The collection counts as empty only if every item is new and still equals the
                // empty template; a collection with no items also counts as empty. For example, a
                // single loaded item (New false) makes it non-empty even if all its values are
                // empty.
                Boolean isEmptyCollection = true;
                foreach (RSourceDocLimitActivity item in this)
                {
                    if (!item.New)
                    {
                        isEmptyCollection = false;
                    }
                    else if(item.New && !RCardLimitActivityBase.IsEmptyLimitActivity(item))
                    {
                        isEmptyCollection = false;
                    }

                    if (!isEmptyCollection)
                        break;
                }
                return isEmptyCollection;
            }
        }

        public override void Save(QUARATOR.Common.IRSaveProvider provider)
        {
            // An empty collection issues one delete for the whole document instead of saving each
            // item.
            if (IsEmpty)
            {
                RDeleteAllSourceDocLimitActivity service = new RDeleteAllSourceDocLimitActivity(CardSourceDoc);
                service.Execute(provider);
            }
            else
                base.Save(provider);
        }
    }
}
