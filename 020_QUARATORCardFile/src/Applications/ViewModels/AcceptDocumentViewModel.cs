/*
 * Runs the phase that puts an external payment document on the card file. It builds or loads an
 * accept and lets the user pick a decision code and, where allowed, a partial sum. On save it
 * stores the accept, links it to the payment document, records its ID as an ACCEPT_ID
 * bank-operation parameter and writes the sum into the card-file document. The payment document,
 * the agreement and the card-file document are loaded lazily, the first two from
 * ScriptState.BankOperation parameters. In rollback mode the constructor undoes an earlier accept
 * and completes the phase without user input.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Input;
using QUARATOR.Business;
using QUARATOR.Business.Money;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.ViewModel.Core;
using QUARATOR.Common;
using QUARATOR.Business.Payment;
using QUARATOR.Business.BankOperation;
using QUARATOR.Core;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.ExternalSystem;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Agree;
using QUARATOR.CYDALIX.Filter;
using QUARATOR.Business.Document;
using QUARATOR.Business.AgreeRequisite;
using QUARATOR.Business.Reference;
using QUARATOR.Business.Requisite;
using QUARATOR.CardFile.Applications.Activities;
using QUARATOR.BankOperation;

namespace QUARATOR.CardFile.Applications.ViewModels
{
    /// <summary>Принятие документа на картотеку</summary>
    public class AcceptDocumentViewModel : RBaseEditablePhaseViewModel
    {
        private QUARATOR.CardFile.Applications.Activities.AcceptWorkMode m_WorkMode;
        private RAcceptDocument m_CurrentItem;
        /// <summary>
        /// Static, so the filtered list is loaded once and shared by every instance of this view
        /// model.
        /// </summary>
        private static IStandardCollection m_DecisionCodes;
        private RBaseAgree m_Agree;
        private RBaseExternalPayment m_Document;
        private RCardFileDocument m_CardFileDocument;
        /// <summary>
        /// Sum being edited in the form. It starts as a copy of the payment document's sum and is
        /// what gets written to the accept name and the card-file document.
        /// </summary>
        private ISum m_CurrentItemSumm;
        /// <summary>
        /// Holds -1 when the activity supplies no mode, which keeps IsSummEnabled false.
        /// </summary>
        private Decimal m_FullPartiallyMode;

        ///<summary>Создание редактора принятия документа на картотеку</summary>
        ///<param name='activity'></param>
        public AcceptDocumentViewModel(IActivity activity)
            : base(activity)
        {
            // The cast throws if the phase is started with any other activity type.
            AcceptDocumentActivity acceptActivity = (AcceptDocumentActivity)activity;
            m_WorkMode = acceptActivity.WorkMode;

            // Rollback path: if an accept exists for the document, it removes the link and then
            // the accept, puts the document's full sum back on the card file and completes the
            // phase. With no accept found, it only completes the phase.
            if (ScriptState.Rollback)
            {
                RGetAcceptIDByObject g = new RGetAcceptIDByObject(Document);
                g.Execute();
                if (g.AcceptID > 0)
                {
                    m_CurrentItem = RBusinessObjectFactory.Current.GetObject(g.AcceptID, g.AcceptTypeID) as RAcceptDocument;
                    deleteAccept();
                    saveOldCardFileDocument();
                    // Clears errors left by the undo steps before completing, so they do not block
                    // the phase.
                    ErrorCollection.Clear();
                    OnOkCommand();
                }
                else
                {
                    ErrorCollection.Clear();
                    OnOkCommand();
                }
            }
            else
            {
                // The mode is read only outside rollback, because only the editing form uses
                // IsSummEnabled.
                m_FullPartiallyMode = acceptActivity.FullPartiallyMode != null && acceptActivity.FullPartiallyMode.Value.HasValue ? acceptActivity.FullPartiallyMode.Value.Value : -1;
                // With no accept ID a fresh accept is created and flagged New so that Save inserts
                // it. Otherwise the existing accept is fetched and loaded.
                if (acceptActivity.AcceptIDValue == null || acceptActivity.AcceptIDValue.HasValue == false)
                {
                    this.m_CurrentItem = RBusinessObjectFactory.Current.CreateObject(typeof(RAcceptDocument)) as RAcceptDocument;
                    this.m_CurrentItem.New = true;
                }
                else
                {
                    this.m_CurrentItem = RBusinessObjectFactory.Current.GetObject(acceptActivity.AcceptIDValue.Value, typeof(RAcceptDocument)) as RAcceptDocument;
                    this.m_CurrentItem.Load();
                }

                // The owner is set only when the document has a positive type and ID, using a
                // freshly loaded instance of the document.
                if (Document != null && Document.TypeID > 0 && Document.ID > 0)
                {
                    IBaseObject doc = RBusinessObjectFactory.Current.GetObject(Document.ID, Document.TypeID);
                    doc.Load();
                    CurrentItem.Owner = (IObject)doc;
                }
                // Every new session starts with the decision set to Accept and the state set to
                // Decided, dated now.
                CurrentDecisionCode = new RStandardCollectionItem(RAcceptDocumentDecisionCode.Accept, "", "", "");
                CurrentItem.Status = AcceptState.Decided;
                CurrentItem.Date = System.DateTime.Now;
                // Document must be an RBaseRemittance here or the cast throws. The sum is rebuilt
                // from currency and minimal-unit amount, so edits do not touch Document.Sum.
                m_CurrentItemSumm = new QUARATOR.Business.Money.RSum(((QUARATOR.Business.Payment.RBaseRemittance)Document).Sum.Currency, ((QUARATOR.Business.Payment.RBaseRemittance)Document).Sum.AmountInMinimalUnit.Value);

            }
            ErrorCollection.Clear();


        }

        #region IsEditable - режим редактирования
        /// <summary>Является ли режим редактирования возможным</summary>
        public Boolean IsEditable
        {
            get { return !(m_WorkMode == AcceptWorkMode.View); }
        }
        #endregion

        #region IsRejectEnabled - блокировать/рметить
        /// <summary>Возможно ли изменить состояние (блокировка/разблокировка)</summary>
        public Boolean IsRejectEnabled
        {
            // Rejecting is possible only in an editable form with a decision other than Accept
            // chosen.
            get { return IsEditable && CurrentDecisionCode != null && CurrentDecisionCode.ID != RAcceptDocumentDecisionCode.Accept; }
        }
        #endregion

        #region IsNotRollbackMode
        public Boolean IsNotRollbackMode
        {
            get
            {
                return !ScriptState.Rollback;
            }
        }
        #endregion

        #region CurrentItem - текущий элемент.
        public RAcceptDocument CurrentItem
        {
            get { return m_CurrentItem; }
        }
        #endregion

        #region CurrentDecisionCode - текущий код решения
        public IStandardCollectionItem CurrentDecisionCode
        {
            get
            {
                // The getter returns the DecisionCodes entry whose ID matches, not the stored
                // object. An item whose ID is not in that list, such as RejectPayment, therefore
                // reads back as null.
                if (CurrentItem.DecisionCodeItem == null) { return null; }
                return DecisionCodes.FirstOrDefault<IStandardCollectionItem>(p => p.ID == CurrentItem.DecisionCodeItem.ID);
            }
            set
            {
                CurrentItem.DecisionCodeItem = value;
                RaisePropertyChanged(() => CurrentDecisionCode);
            }
        }
        #endregion

        #region CardFileDocument - документ на картотеке
        public RCardFileDocument CardFileDocument
        {
            get
            {
                if (m_CardFileDocument == null)
                {
                    // The card-file document is fetched by the payment document's ID with the
                    // RCardFileDocument type, so both share one ID.
                    m_CardFileDocument = RBusinessObjectFactory.Current.GetObject(Document.ID, typeof(RCardFileDocument)) as RCardFileDocument;
                }
                return m_CardFileDocument;
            }
            set { m_CardFileDocument = value; }
        }
        #endregion

        #region DecisionCodes - список кодов решений

        ///<summary>Список кодов решений</summary>
        public static IStandardCollection DecisionCodes
        {
            get
            {
                if (m_DecisionCodes == null)
                {
                    // RejectPayment is removed once, when the list is first loaded, so it is never
                    // offered as a choice.
                    m_DecisionCodes = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.AcceptDecisionCode);
                    m_DecisionCodes.Remove(m_DecisionCodes.FirstOrDefault<IStandardCollectionItem>(cur => cur.ID == RAcceptDocumentDecisionCode.RejectPayment));
                }
                return m_DecisionCodes;
            }
        }
        #endregion

        #region Agree - соглашение
        public RBaseAgree Agree
        {
            get
            {
                if (m_Agree == null)
                {
                    // Both AGID (ID) and AGTP (type ID) must be present on the bank operation,
                    // because the result of FirstOrDefault is dereferenced without a check.
                    m_Agree = RBusinessObjectFactory.Current.GetObject(decimal.Parse(ScriptState.BankOperation.Parameters.FirstOrDefault<IBankOperationParameter>(cur => cur.Name == "AGID").Value.ToString()), long.Parse(ScriptState.BankOperation.Parameters.FirstOrDefault<IBankOperationParameter>(cur => cur.Name == "AGTP").Value.ToString())) as RBaseAgree;
                }
                return m_Agree;
            }
            set { m_Agree = value; RaisePropertyChanged(() => Agree); }
        }
        #endregion  

        #region Document - внешний документ
        public RBaseExternalPayment Document
        {
            get
            {
                if (m_Document == null)
                {
                    // The document comes from the SEID (ID) and TYPE (type ID) bank-operation
                    // parameters, which must both be present.
                    m_Document = RBusinessObjectFactory.Current.GetObject(decimal.Parse(ScriptState.BankOperation.Parameters.FirstOrDefault<IBankOperationParameter>(cur => cur.Name == "SEID").Value.ToString()), long.Parse(ScriptState.BankOperation.Parameters.FirstOrDefault<IBankOperationParameter>(cur => cur.Name == "TYPE").Value.ToString())) as RBaseExternalPayment;
                }
                return m_Document;
            }
            set { m_Document = value; }
        }
        #endregion

        #region CurrentItemSumm - текущий документ на картотеке
        public ISum CurrentItemSumm
        {
            get { return m_CurrentItemSumm; }
        }

        public Decimal? CurrentItemSummAmount
        {
            get { return CurrentItemSumm.Amount; }
            set
            {
                CurrentItemSumm.Amount = value;
                // The minimal-unit amount is derived by dividing by the currency's CRCF. For
                // example, Amount 150 with CRCF 0.01 gives 15000.
                CurrentItemSumm.AmountInMinimalUnit = CurrentItemSumm.Amount / CurrentItemSumm.Currency.CRCF;
              
                // Once the amount differs from the document's full amount, the decision is forced
                // back to Accept. Any other decision is possible only for the full sum.
                if (!IsCancelPaymentEnabled)
                {
                    CurrentDecisionCode = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.AcceptDecisionCode).FindByID(Convert.ToInt32(RAcceptDocumentDecisionCode.Accept));
                }
                RaisePropertyChanged(() => CurrentItemSumm);
                RaisePropertyChanged(() => IsCancelPaymentEnabled);
            }
        }
        #endregion

        #region IsCancelPaymentEnabled - можно ли принять отмененный платеж
        /// <summary>Можно ли принять отмененный платеж</summary>
        public Boolean IsCancelPaymentEnabled
        {
            get
            {
                // Compares the edited amount with the payment document's own amount. The result is
                // true only when the full sum is kept.
                return Document.Sum.Amount == CurrentItemSumm.Amount;
            }
        }
        #endregion

        #region IsSummEnabled - можно ли изменить сумму
        /// <summary>Возможно ли изменить сумму</summary>
        public Boolean IsSummEnabled
        {
            // Editing the sum is allowed only for a positive full/partial mode. An absent mode
            // (-1) or zero locks it.
            get { return m_FullPartiallyMode > 0; }
        }
        #endregion

        #region СloseFormCommand - отмена ввода
        public ICommand СloseFormCommand
        {
            get
            {
                // A new command object is returned on every read.
                return new RDelegateCommand(() =>
                {
                    closeForm();
                });
            }
        }
        #endregion

        #region SaveFormCommand - сохранения формы
        public ICommand SaveFormCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    saveAccept();
                });
            }
        }
        #endregion

        #region Методы

        #region Save - сохранение акцепта
        /// <summary>Сохранение акцепта</summary>
        private void saveAccept()
        {
            // The order matters. The accept is saved first, so the link and ACCEPT_ID use its ID.
            // Each step commits its own transaction, so a later failure leaves earlier steps in
            // place, shows the errors and skips OnOkCommand.
            try
            {
                saveAcceptBase();
                createLinkBetweenPayDocumentAndAccept();
                createAcceptAnalyticalSign();
                saveCardFileDocument();
                OnOkCommand();
            }
            catch (RGeneralException gE)
            {
                ShowErrors(gE.ErrorCollection);
            }
            catch (Exception exc)
            {
                // Exceptions that are not already RGeneralException are wrapped so that their
                // errors can be shown the same way.
                RGeneralException gE = new RGeneralException("Ошибка сохранения", exc);
                ShowErrors(gE.ErrorCollection);
            }
        }
        private void deleteAccept()
        {
            // The link is deleted in its own transaction before the accept is deleted.
            deleteLinkBetweenPayDocumentAndAccept();
            IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();

            try
            {
                provider.BeginTransaction(ScriptState);
                CurrentItem.Delete(provider);
                provider.Commit();
            }
            catch (Exception excp)
            {
                provider.Rollback();
                // A failure is thrown, so the phase is not completed and the card-file sum is kept.
                throw new RGeneralException("Ошибка сохранения акцепта", excp);
            }
            // Completes the phase after a successful delete. The rollback path in the constructor
            // calls OnOkCommand again afterwards.
            OnOkCommand();
          
        }
        private void saveAcceptBase()
        {
            IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();

            try
            {
                provider.BeginTransaction(ScriptState);
                // The accept's Name stores the accepted amount in minimal units as text.
                CurrentItem.Name = CurrentItemSumm.AmountInMinimalUnit.ToString();
                CurrentItem.Save(provider);
                provider.Commit();
            }
            catch (Exception excp)
            {
                provider.Rollback();
                throw new RGeneralException("Ошибка сохранения акцепта", excp);
            }
        }
        private void saveCardFileDocument()
        {
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                try
                {
                    provider.BeginTransaction(ScriptState);
                    // Writes the edited (possibly partial) sum into the card-file document.
                    CardFileDocument.Sum.Amount = CurrentItemSumm.Amount;
                    CardFileDocument.Sum.AmountInMinimalUnit = CurrentItemSumm.AmountInMinimalUnit;
                    CardFileDocument.Save(provider);
                    provider.Commit();
                }
                catch (Exception excp)
                {
                    provider.Rollback();
                    throw new RGeneralException("Ошибка сохранения документа на картотеке", excp);
                }
            }
        }
        private void saveOldCardFileDocument()
        {
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                try
                {
                    provider.BeginTransaction(ScriptState);
                    // Restores the card-file document's sum to the payment document's full sum.
                    // Rollback uses this after deleting the accept.
                    CardFileDocument.Sum.Amount = Document.Sum.Amount;
                    CardFileDocument.Sum.AmountInMinimalUnit = Document.Sum.AmountInMinimalUnit;
                    CardFileDocument.Save(provider);
                    provider.Commit();
                }
                catch (Exception excp)
                {
                    provider.Rollback();
                    throw new RGeneralException("Ошибка сохранения документа на картотеке", excp);
                }
            }
        }
        private void createLinkBetweenPayDocumentAndAccept()
        {
            QUARATOR.Business.Core.RObjectLink link = new QUARATOR.Business.Core.RObjectLink();
            link.New = true;
            link.Owner = Document;
            link.Comment = "{0}";
            link.ApplicationState = RTypicalLinkMemberState.Active;

            // Typical link 196 is the same one deleteLinkBetweenPayDocumentAndAccept searches for.
            // The member is chosen with the payment document's type as primary and the accept's
            // type as secondary.
            QUARATOR.Business.TypeManager.RTypicalLink docAccept = RBusinessObjectFactory.Current.GetObject(196, typeof(QUARATOR.Business.TypeManager.RTypicalLink)) as QUARATOR.Business.TypeManager.RTypicalLink;
            ITypicalLinkMember member = docAccept.MemberCollection.FirstOrDefault(p => p.SecondaryMemberTypeID == CurrentItem.TypeID && p.PrimaryMemberTypeID == Document.TypeID);
            IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();

            try
            {
                link.Create(member, Document, null, CurrentItem, null, DateTime.Now, null, REnvironment.Current.User, "0", RTypicalLinkMemberState.Active);
                provider.BeginTransaction(ScriptState);
                link.Save(provider);
                provider.Commit();
                // The link is added to both in-memory collections only after the commit succeeds.
                // Rollback later finds the link through Document.ObjectLinkCollection.
                Document.ObjectLinkCollection.Add(link);
                CurrentItem.ObjectLinkCollection.Add(link);
            }
            catch (Exception err)
            {
                provider.Rollback();
                throw new RGeneralException("Ошибка создания связи акцепта с документом", err);
            }
        }
        private void deleteLinkBetweenPayDocumentAndAccept()
        {

            // Matches only a link owned by this document and built on typical link 196. If none is
            // found, nothing is deleted.
            IObjectLink link = Document.ObjectLinkCollection.FirstOrDefault(cur => cur.Owner.ID == Document.ID && cur.Owner.TypeID == Document.TypeID && cur.TypicalLink.ID == 196);
            if (link != null)
            {
                IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();
                try
                {
                    provider.BeginTransaction(ScriptState);
                    link.Delete(provider);
                    provider.Commit();
                }
                catch (Exception exc)
                {
                    provider.Rollback();
                    throw exc;
                }
            }
        }
        private void createAcceptAnalyticalSign()
        {
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                try
                {
                    RBankOperationParameter p = new RBankOperationParameter();
                    p.BankOperation = this.ScriptState.BankOperation;
                    p.OperationDocument = null;
                    p.Name = "ACCEPT_ID";
                    p.Type = TypeOfParameter.Number;
                    p.New = true;
                    // Stores the accept's ID as a numeric parameter of the current bank operation.
                    // saveAccept calls this after saveAcceptBase, so the ID is that of the saved
                    // accept.
                    p.Value = CurrentItem.ID.ToString();
                    provider.BeginTransaction(this.ScriptState);
                    p.Save(provider);
                    provider.Commit();
                }
                catch (Exception exc)
                {
                    provider.Rollback();
                    // The wrapped message embeds the inner exception's stack trace and message.
                    RGeneralException exc1 = new RGeneralException("Ошибка сохранения параметра ACCEPT_ID:  \n StackTrace: " + exc.StackTrace + ". \n Message: " + exc.Message, exc);
                    throw exc1;
                }
            }
        }
        #endregion

        #region closeForm - отмена ввода документа
        private void closeForm()
        {
            OnCloseCommand();
            // USER_CANCEL is added after closing, so the error collection marks the phase as
            // cancelled by the user.
            ErrorCollection.Add(RError.USER_CANCEL);
        }
        #endregion

        #endregion
    }
}
