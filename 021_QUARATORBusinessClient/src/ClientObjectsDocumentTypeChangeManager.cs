/*
 * Finds a client's agreements and cards whose identity document type is not among the types of the
 * client's active identity documents, and can move the agreements to a new type.
 * CheckForInvalidObjects must run first: it fills InvalidClientAgreements, InvalidClientCards,
 * FoundInvalidReferencedObjects and CheckResultText. The caller then sets
 * NewDocumentTypeForObjects and calls SaveAgreeChanges with a save provider. Agreements and cards
 * load lazily on first use and stay cached for the manager's life; only the agreements can be
 * marked for reload, and cards are reported but never changed here.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Card;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;

#endregion

namespace QUARATOR.Business.Client
{
    public class ClientObjectsDocumentTypeChangeManager
    {
        private IList<ICard> m_ClientCards;
        public ClientObjectsDocumentTypeChangeManager(INatural client)
        {
            Client = client;
        }
        public INatural Client { get; private set; }
        public bool FoundInvalidReferencedObjects { get; private set; }
        public string CheckResultText { get; private set; }
        public INaturalIdentDocType NewDocumentTypeForObjects { get; set; }
        private bool m_bFirstClientAgreementsLoad = true;
        private bool m_bFirstClientCardsLoad = true;
        private IList<IBaseAgree> m_ClientAgreements = new List<IBaseAgree>();

        /// <summary>
        /// Loads through ClientAgreementCollection on the first read and on the first read after
        /// ReReadClientAgreements. With a null Client it returns the initial empty list.
        /// </summary>
        private IList<IBaseAgree> ClientAgreements
        {
            get
            {
                if (Client != null && m_bFirstClientAgreementsLoad)
                {
                    ClientAgreementCollection agreeCollection = new ClientAgreementCollection(Client);
                    agreeCollection.Load();
                    m_ClientAgreements = agreeCollection;
                    m_bFirstClientAgreementsLoad = false;
                }
                return m_ClientAgreements;
            }
        }
        public IList<IBaseAgree> InvalidClientAgreements { get; set; }

        /// <summary>
        /// Built once from ClientCardCollection on the first read. With a null Client it returns
        /// null, and nothing in this class resets it.
        /// </summary>
        private IList<ICard> ClientCards
        {
            get
            {
                if (Client != null && m_bFirstClientCardsLoad)
                {
                    m_ClientCards = new ClientCardCollection(Client);
                    m_bFirstClientCardsLoad = false;
                }
                return m_ClientCards;
            }
        }
        public IList<ICard> InvalidClientCards { get; set; }

        public void ReReadClientAgreements()
        {
            // Only raises the flag; the reload happens on the next read of ClientAgreements, for
            // example in CheckForInvalidObjects.
            m_bFirstClientAgreementsLoad = true;
        }
        public void SaveAgreeChanges(IRSaveProvider provider)
        {
            // Requires CheckForInvalidObjects to have run, because InvalidClientAgreements stays
            // null until then.
            foreach (IBaseAgree agree in InvalidClientAgreements)
            {
                // The Contains check keeps an agreement from being added twice when this runs
                // again with the same provider. The cast to IObject throws InvalidCastException
                // for an agreement that does not implement it.
                if (!provider.HistoryObjects.Contains((IObject)agree))
                {
                    provider.HistoryObjects.Add((IObject)agree);
                }
                agree.ChangeAgreeDocumentType(NewDocumentTypeForObjects);
            }
        }
        public void CheckForInvalidObjects()
        {
            InvalidClientAgreements = new List<IBaseAgree>();
            InvalidClientCards = new List<ICard>();
            FoundInvalidReferencedObjects = false;
            CheckResultText = string.Empty;
            // Client must not be null, since ActiveIdentDocs is read right here. The Select is
            // deferred, so the active documents are enumerated again for each agreement and card
            // checked.
            var clientActiveDocumentTypes = Client.ActiveIdentDocs.Select((INaturalIdentDoc document) => document.Type);
            foreach (IBaseAgree agree in ClientAgreements)
            {
                // For interface-typed operands == compares references, so a match needs the same
                // type instance, not just an equal ID. An agreement with a null type passes only
                // if some active document also has a null type.
                if (clientActiveDocumentTypes.Where((INaturalIdentDocType clientActiveDocumentType) => clientActiveDocumentType == agree.DocumentType).Count() == 0)
                {
                    InvalidClientAgreements.Add(agree);
                    FoundInvalidReferencedObjects = true;
                    CheckResultText +=
                        string.Format("Договор: {0} ({1})", agree.ID, agree.DocumentType != null ? agree.DocumentType.Name : "Тип документа не указан") + Environment.NewLine;
                }
            }
            // Cards follow the same matching rule as agreements; their message line shows the PAN
            // instead of an ID.
            foreach (ICard card in ClientCards)
            {
                if (clientActiveDocumentTypes.Where((INaturalIdentDocType clientActiveDocumentType) => clientActiveDocumentType == card.DocType).Count() == 0)
                {
                    InvalidClientCards.Add(card);
                    FoundInvalidReferencedObjects = true;
                    CheckResultText +=
                        string.Format("Карта: {0} ({1})", card.PAN, card.DocType != null ? card.DocType.Name : "Тип документа не указан") + Environment.NewLine;
                }
            }
            if (FoundInvalidReferencedObjects)
            {
                // The header is prepended only when something was found, so CheckResultText stays
                // empty when every object is valid.
                CheckResultText = "Существуют объекты, для которых нет действующего документа для данного клиента: " + Environment.NewLine + CheckResultText;
            }
        }
    }
}
