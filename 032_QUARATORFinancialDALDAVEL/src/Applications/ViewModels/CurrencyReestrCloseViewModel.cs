/*
 * View model of a phase that closes the operator's currency register, or reopens one. It runs a
 * close or open service for a register ID and hands the service's resulting ID back to the owning
 * activity as OutListOperationID. The register ID is either set explicitly or taken lazily from
 * the single balance document attached to the operation. Cancelling, or a close that finds no open
 * register, leaves USER_CANCEL as the only error in the script state before the phase closes.
 */
using System;
using System.Linq;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Financial.Internal.Service;
using QUARATOR.Business.Operation;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Security;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    internal class CurrencyReestrCloseViewModel : RBasePhaseViewModel
    {
        private decimal? listOperationID = null;

        public CurrencyReestrCloseViewModel(IActivity activity)
            : base(activity)
        { }

        /// <summary>
        /// Режим раскрытия реестра
        /// </summary>
        public bool IsOpenReestr { get; set; }

        /// <summary>
        /// ИД реестра для закрытия или ИД реестра подлежащего раскрытию
        /// </summary>
        public decimal? ListOperationID
        {
            get
            {
                // The ID is resolved only while it is still null, and only when the operation has
                // exactly one document whose primary object is a balance document. Otherwise it
                // stays null and the check repeats on the next read.
                if (listOperationID == null)
                    if (ScriptState.OperationDocuments.Count() == 1)
                        if (ScriptState.OperationDocuments[0].PrimaryObjectBaseTypeID ==
                          (long)RMetadataObjectStandardTypes.ObjectTypeBalanceDocument)
                            listOperationID = ScriptState.OperationDocuments[0].PrimaryObjectID;
                return listOperationID;
            }
            set
            {
                listOperationID = value;
            }
        }

        public string Comment { get; set; }

        public System.Windows.Input.ICommand CloseReestrCommand
        {
            get
            {
                // Each read builds a new command around CloseReestr.
                return new RDelegateCommand(delegate() { CloseReestr(); });
            }
        }

        public System.Windows.Input.ICommand CloseCommand
        {
            get
            {
                return new RDelegateCommand(delegate()
                {
                    // Clearing first makes USER_CANCEL the only error the activity gets back.
                    ScriptState.ErrorCollection.Clear();
                    ScriptState.ErrorCollection.Add(new RError("USER_CANCEL"));
                    OnCloseCommand();
                });
            }
        }

        private void CloseReestr()
        {
            // OPID identifies the current operation; a null ListOperationID is passed to the
            // service unchanged.
            RCurrencyReestrCloseService currencyReestrCloseService = new RCurrencyReestrCloseService(ScriptState.OPID, ListOperationID, Comment);
            currencyReestrCloseService.Execute();
            //Следует отменить закрытие формы, т.к реестр не был закрыт
            if (currencyReestrCloseService.RetListOperationID == 0
                && currencyReestrCloseService.RetListOperationID != null)
            {
                // A returned ID of zero means no open register was found, and the errors are
                // replaced by USER_CANCEL. The zero ID is still handed to the activity below, and
                // the form still closes.
                System.Windows.MessageBox.Show("Нет ни одного открытого реестра!");
                ScriptState.ErrorCollection.Clear();
                ScriptState.ErrorCollection.Add(new RError("USER_CANCEL"));
            }
            ((Activities.CurrencyReestrCloseActivity)this.Activity).OutListOperationID =
              new NumberWrapper(currencyReestrCloseService.RetListOperationID);

            OnCloseCommand();
        }

        public void OpenReestr()
        {
            RCurrencyReestrOpenService currencyReestrOpenService = new RCurrencyReestrOpenService(ListOperationID);
            currencyReestrOpenService.Execute();
            // Zero from the open service means the rollback was refused because the operator
            // already has an open register. Any other result, including null, is reported as
            // success. Unlike CloseReestr, this method does not close the form.
            if (currencyReestrOpenService.RetListOperationID == 0
                && currencyReestrOpenService.RetListOperationID != null)
            {
                System.Windows.MessageBox.Show("Откат не возможен, у Вас есть открытый реестр. Допускается только один открытый реестр у операциониста.");
            }
            else
            {
                System.Windows.MessageBox.Show("Реестр открыт.");
            }
            ((Activities.CurrencyReestrCloseActivity)this.Activity).OutListOperationID =
              new NumberWrapper(currencyReestrOpenService.RetListOperationID);
        }
    }
}
