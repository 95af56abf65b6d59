/*
 * Loads the source documents of an operation, identified by the script state's OPID and PHID, and
 * attaches related data to them. Load reads the base rows and takes a document type from them. By
 * that type it loads extended documents, block-status extensions and limit-activity sets, matching
 * each by operation document ID. It then loads cards and links them either to extended documents
 * by reissue card number or to base documents by card number. ExecuteOperation runs the card
 * operation for the whole set under one shared type.
 */
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Common;
using QUARATOR.Collection;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.Card.Services;
using QUARATOR.Card.Model.Implementation;
using QUARATOR.Card.PLSQL.StroredProcedures;

namespace QUARATOR.Business.Card
{
    [RReadCollection("RCARD_NET.BaseCardOperationSourceDoc_Get", Method = RReadMethod.ReturnCursor, AutoAddErrorParam = false, ColID = "N22OBID")]
    public class RBaseCardSourceDocCollection : RObjectCollection<RBaseCardSourceDoc>
    {
        public RBaseCardSourceDocCollection(IScriptState scriptState)
            : base()
        {
            ScriptState = scriptState;
        }

        /// <summary>
        /// Leaves ScriptState null, so it must be assigned before Load, because the OPID and PHID
        /// getters dereference it.
        /// </summary>
        public RBaseCardSourceDocCollection()
            : base()
        {
        }

        [RNonServiceProperty]
        public IScriptState ScriptState { get; set; }

        [RServiceProperty("p_nOPID")]
        private decimal OPID => ScriptState.OPID;

        [RServiceProperty("p_nPHID")]
        private decimal PHID => ScriptState.PHID;

        public override void Load(IRSaveProvider provider)
        {
            base.Load(provider);

            // Takes the type of the first loaded document only; an empty collection leaves None.
            RCardSourceDocOperationTypes doctype = RCardSourceDocOperationTypes.None;
            foreach (var sd in this)
            {
                doctype = sd.DocumentType;
                break;
            }

            RCardSourceDocCollection docCollection = null;
            if (RBaseCardSourceDoc.HasDocumentTypeExtendedCardSourceDoc(doctype))
            {
                docCollection = new RCardSourceDocCollection(ScriptState);
                docCollection.Load();

                foreach (var sd in this)
                {
                    // Reassigns doctype for each element, so after this loop it holds the last
                    // document's type, and that value drives the status, limit and card checks
                    // below.
                    doctype = sd.DocumentType;

                    if (sd.HasExtendedCardSourceDoc)
                        sd.External_SetExtendedCardSourceDoc(docCollection.Where(i => i.ID == sd.OperationDocumentID).FirstOrDefault());
                }
            }

            if (RBaseCardSourceDoc.HasDocumentTypeStatusCardSourceDoc(doctype))
            {
                RCardBlockSourceDocExtensionCollection blockDocCollection = new RCardBlockSourceDocExtensionCollection(ScriptState);
                blockDocCollection.Load();

                foreach (var sd in this)
                {
                    sd.External_SetStatusCardSourceDoc(blockDocCollection.Where(i => i.ID == sd.OperationDocumentID).FirstOrDefault());
                }
            }

            if (RBaseCardSourceDoc.HasDocumentTypeLimitActivityCardSourceDoc(doctype))
            {
                RSourceDocLimitActivityCollection limitActivityCollection = new RSourceDocLimitActivityCollection();
                limitActivityCollection.Adapter = new RReadSourceDocLimitActivityCollectionService(ScriptState);
                limitActivityCollection.Load();

                foreach (var sd in this)
                {
                    // Limit activities belong to the extended document, so they are matched by its
                    // ID rather than by the base document's ID.
                    IList<RSourceDocLimitActivity> limitActivity = limitActivityCollection.Where(i => i.OperationDocumentID == sd.ExtendedCardSourceDoc.ID).ToList();
                    if (limitActivity == null || limitActivity.Count == 0)
                    {
                        limitActivity = RSourceDocLimitActivityCollection.GetEmptyCollection(sd.ExtendedCardSourceDoc);
                    }
                    sd.ExtendedCardSourceDoc.External_SetLimitActivityCollection(limitActivity, sd.ExtendedCardSourceDoc);
                    // FillToFullVariants runs only when the attached set has exactly one entry.
                    if (limitActivity.Count == 1)
                    {
                        sd.ExtendedCardSourceDoc.LimitActivityCollection.FillToFullVariants();
                    }
                }
            }

            RCardBaseCollection cardCollection = new RCardBaseCollection();
            // True only when extended documents were loaded and the last document's type is
            // NewLink or Reissue. In that case cards are read by reissued number and set as
            // ReissueCard on each extended document. Otherwise each base document gets the Card
            // whose PAN equals its CardNumber, or null when no PAN matches.
            bool getRepnCardByReissued = docCollection != null && (doctype == RCardSourceDocOperationTypes.NewLink || doctype == RCardSourceDocOperationTypes.Reissue);
            cardCollection.Adapter = new RReadSourceDocRepnCardCollectionService(ScriptState, getRepnCardByReissued);
            cardCollection.Load();

            if (getRepnCardByReissued)
            {
                foreach (var sd in docCollection)
                {
                    sd.External_SetReissueCard(cardCollection.Where(i => i.PAN == sd.ReissueCardNumber).FirstOrDefault() as RCardBase);
                }
            }
            else
            {
                foreach (var sd in this)
                {
                    sd.External_SetCard(cardCollection.Where(i => i.PAN == sd.CardNumber).FirstOrDefault() as RCardBase);
                }
            }            
        }

        /// <summary>
        /// Runs the operation for the given type and turns a non-empty Error from the service into
        /// an RGeneralException carrying its ErrorParameters; a null or empty Error means success.
        /// </summary>
        public void ExecuteOperation(IRSaveProvider pConnection, IScriptState scriptState, RCardSourceDocOperationTypes documentType, RNeedValidCardForTreeModes needValidForTree)
        {
            RExecuteCardOperationService exec = new RExecuteCardOperationService(scriptState, documentType, null, needValidForTree);
            exec.Execute(pConnection);

            if (string.IsNullOrEmpty(exec.Error) == false)
            {
                throw new RGeneralException(exec.Error, exec.ErrorParameters);
            }
        }

        /// <summary>
        /// Derives one common type: if all documents share a type, that type is passed on, while
        /// mixed types or an empty collection pass None. For example, Reissue, Reissue gives
        /// Reissue; Reissue, NewLink gives None at the second element and stops scanning.
        /// </summary>
        public void ExecuteOperation(IRSaveProvider pConnection, IScriptState scriptState, RNeedValidCardForTreeModes needValidForTree)
        {
            RCardSourceDocOperationTypes doctype = RCardSourceDocOperationTypes.None;
            foreach (var sd in this)
            {
                if (sd.DocumentType != doctype)
                {
                    if (doctype == RCardSourceDocOperationTypes.None)
                    {
                        doctype = sd.DocumentType;
                    }
                    else
                    {
                        doctype = RCardSourceDocOperationTypes.None;
                        break;
                    }
                }
            }
            this.ExecuteOperation(pConnection, scriptState, doctype, needValidForTree);
        }
    }
}
