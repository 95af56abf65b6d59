/*
 * A phase view model that lazily builds one new acceptance document, lets the window edit it and
 * the recipient list of CheckBlock, and on OK saves the document through the given provider. The
 * activity supplies the inputs, ObjectIDPar and ObjectTypeIDPar, and receives the output,
 * AcceptID. The step can therefore read the new ID only after the save has run.
 */
using System;
using System.Windows.Input;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.Core;
using QUARATOR.CardFile.DALDAVEL.Applications.Activities;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.CardFile.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Модель представления добавления заранее выданного акцепта: a new acceptance of the in-advance
    /// type, owned by the object the step names (the contract in the contract mode), prepared and
    /// dated now; OK saves it and hands its ID back to the step. The conformity block and its
    /// recipients are offered to the window; the acceptance has no field of its own for them.
    /// </summary>
    public class AcceptDocumentInAdvanceGivenOutViewModel : RBaseEditablePhaseViewModel
    {
        private readonly AcceptDocumentInAdvanceGivenOutActivity m_Activity;
        private RAcceptDocument m_CurrentItem;
        private AcceptInAdvanceGivenOutConformityCheckBlock m_CheckBlock;
        /// <summary>
        /// Set by AddRecipientCommand and by the window. DeleteRecipientCommand removes this entry
        /// and is enabled only while it is not null.
        /// </summary>
        private AcceptInAdvanceGivenOutRecipient m_SelectedRecipient;

        public AcceptDocumentInAdvanceGivenOutViewModel(AcceptDocumentInAdvanceGivenOutActivity activity)
            : base(activity)
        {
            m_Activity = activity;
            UseStandardUserConfirmFramework = true;
        }

        /// <summary>Заранее выданный акцепт</summary>
        public RAcceptDocument CurrentItem
        {
            get
            {
                // Built on the first read. Every later read, including those from IsPartialPay and
                // VirtOnSave, returns the same document.
                if (m_CurrentItem == null)
                {
                    m_CurrentItem = RBusinessObjectFactory.Current.CreateObject(typeof(RAcceptDocument)) as RAcceptDocument;
                    m_CurrentItem.New = true;
                    m_CurrentItem.TypeID = (long)RObjectStandardTypes.AcceptDocumentInAdvanceGivenOut;
                    m_CurrentItem.Status = AcceptState.Prepared;
                    // Date takes the machine clock, while BeginDate takes the operating date from
                    // the environment, so the two can differ.
                    m_CurrentItem.Date = DateTime.Now;
                    m_CurrentItem.BeginDate = REnvironment.Current.OperDate;
                    // An owner is set only when both step parameters are present, the ID is above
                    // zero and the type ID has a value. Otherwise the document has no owner; for
                    // example, ObjectIDPar 0 leaves Owner unset.
                    if (m_Activity.ObjectIDPar != null && m_Activity.ObjectIDPar.Value > 0 && m_Activity.ObjectTypeIDPar != null && m_Activity.ObjectTypeIDPar.Value.HasValue)
                    {
                        // The as cast leaves Owner null when the factory returns an object that is
                        // not an IObject.
                        m_CurrentItem.Owner = RBusinessObjectFactory.Current.GetObject(m_Activity.ObjectIDPar.Value.Value, (long)m_Activity.ObjectTypeIDPar.Value.Value) as IObject;
                    }
                }
                return m_CurrentItem;
            }
        }

        /// <summary>Разрешена ли частичная оплата</summary>
        public bool IsPartialPay
        {
            // Any value other than Yes, including No, reads as false.
            get { return CurrentItem.IsPartialPayEnabled == RPartialPayInAcceptInAdvanceGivenOut.Yes; }
            set
            {
                CurrentItem.IsPartialPayEnabled = value ? RPartialPayInAcceptInAdvanceGivenOut.Yes : RPartialPayInAcceptInAdvanceGivenOut.No;
                RaisePropertyChanged(() => IsPartialPay);
            }
        }

        /// <summary>Условия соответствия документов акцепту</summary>
        public AcceptInAdvanceGivenOutConformityCheckBlock CheckBlock
        {
            // Created on the first read; both recipient commands work on this single instance.
            get { return m_CheckBlock ?? (m_CheckBlock = new AcceptInAdvanceGivenOutConformityCheckBlock()); }
        }

        /// <summary>Выбранный получатель</summary>
        public AcceptInAdvanceGivenOutRecipient SelectedRecipient
        {
            get { return m_SelectedRecipient; }
            set
            {
                m_SelectedRecipient = value;
                RaisePropertyChanged(() => SelectedRecipient);
            }
        }

        public ICommand AddRecipientCommand
        {
            get
            {
                // A new command is built on each read of this property. Running it adds a fresh
                // recipient, raises the non-empty flag and makes the new entry the selected one.
                return new RDelegateCommand(() =>
                {
                    var recipient = new AcceptInAdvanceGivenOutRecipient();
                    CheckBlock.RecipientDescriptionsCollection.Add(recipient);
                    CheckBlock.IsRecipientDescriptionsCollectionNotEmpty = true;
                    SelectedRecipient = recipient;
                });
            }
        }

        public ICommand DeleteRecipientCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    // Removes the selected entry and clears the selection. The cleared selection
                    // disables this command again through its can-execute check.
                    CheckBlock.RecipientDescriptionsCollection.Remove(SelectedRecipient);
                    CheckBlock.IsRecipientDescriptionsCollectionNotEmpty = true;
                    SelectedRecipient = null;
                }, () => SelectedRecipient != null);
            }
        }

        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            // The document is saved before its ID is read, so AcceptID gets the ID held after
            // saving. The base save runs last.
            CurrentItem.Save(provider);
            m_Activity.AcceptID = new NumberWrapper(CurrentItem.ID);
            base.VirtOnSave(provider, okCommandParam);
        }
    }
}
