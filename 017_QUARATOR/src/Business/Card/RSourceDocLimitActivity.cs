/*
 * Holds one activity limit that belongs to a source document and records that document's ID.
 * Saving and deleting go through dedicated service objects that receive this item. A new item that
 * still matches the empty limit template is not saved at all.
 */
using System;
using System.Linq.Expressions;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.Card.Services;
using QUARATOR.Card.Model.Implementation;

namespace QUARATOR.Business.Card
{
    [RLoadProcedure("DUMMY", AutoAddErrorParam = false)]
    [RSavedProcedure("DUMMY", ThisOnly = true)]
    [RDeleteProcedure("DUMMY")]
    public class RSourceDocLimitActivity : RCardLimitActivity
    {
        public RSourceDocLimitActivity()
        {
        }

        [RSavedProperty("n24seid")]
        public Decimal OperationDocumentID
        {
            get
            {
                CheckLoad();
                return operationDocumentID;
            }
            set
            {
                operationDocumentID = value;
                RaisePropertyChanged(() => this.OperationDocumentID);
            }

        }

        private Decimal operationDocumentID;

        protected override void VirtSave(QUARATOR.Common.IRSaveProvider provider)
        {
            RSaveSourceDocLimitActivity service = new RSaveSourceDocLimitActivity(this);
            service.Execute(provider);
        }

        protected override void VirtDelete(QUARATOR.Common.IRSaveProvider pConnection)
        {
            RDeleteSourceDocLimitActivity service = new RDeleteSourceDocLimitActivity(this);
            service.Execute(pConnection);
        }

        /// <summary>
        /// A new item that still equals the empty template reports no need to save. This keeps the
        /// placeholder items that the collection creates for each variant out of storage. An item
        /// that is not new follows the base rule even when it is empty.
        /// </summary>
        public override Boolean NeedToSave
        {
            get
            {
                return base.NeedToSave && (!this.New || !IsEmptyLimitActivity(this));
            }
        }
    }
}
