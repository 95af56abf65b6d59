using System;
using System.Windows;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Card;
using QUARATOR.Card.DALDAVEL.Application.Activities;
using QUARATOR.Card.Model.Implementation;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Card.DALDAVEL.Application.ViewModels
{
    /// <summary>
    /// Model of the chargeback screen of an original card transaction: in create mode the
    /// chargeback is copied from the original that the step names, otherwise the step names the
    /// chargeback itself, as on the adjustment screen.
    /// </summary>
    public class RChargebackViewModel : RBaseEditablePhaseViewModel
    {
        private decimal _idCardTransactionId;
        private RCardTransaction _cardTransaction;
        private decimal _idChargebackTransactionId;
        private RChargebackCardTransaction _chargebackMessage;

        public RChargebackViewModel(IActivity activity)
            : base(activity)
        {
            var _activity = (RChargebackActivity)Activity;

            switch (decimal.ToInt32(_activity.ModeOfWork.Value.Value))
            {
                case (int)ModeOfWork.Create:
                    SetEditMode(ViewModelEditMode.Create);
                    Title = @"Создание возвратного платежа по карточной транзакции";
                    break;
                case (int)ModeOfWork.Edit:
                    SetEditMode(ViewModelEditMode.Edit);
                    Title = @"Редактирование возвратного платежа по карточной транзакции";
                    break;
                default:
                    SetEditMode(ViewModelEditMode.View);
                    Title = @"Просмотр возвратного платежа по карточной транзакции";
                    break;
            }

            // The activity builds this model only with an identifier: in create mode it is the
            // original transaction, otherwise the chargeback.
            if (IsNewObject)
            {
                _idCardTransactionId = _activity.S01MessageId.Value.Value;
            }
            else
            {
                _idChargebackTransactionId = _activity.S01MessageId.Value.Value;
            }
            Title += @" " + _activity.S01MessageId.Value.Value.ToString("F0");

            if (ChargebackMessage == null)
            {
                Activity.Terminate();
            }
            else if (IsNewObject)
            {
                // The step's return transaction type replaces the emission type the copy sets.
                ChargebackMessage.TPRF = (int?)_activity.TypeOfMess.Value ?? ChargebackMessage.TPRF;
                // The copy holds the original's whole amount, the base of a chargeback's sum scaled
                // to its share of the full amount.
                ChargebackMessage.СhargebackTrAmountFull = ChargebackMessage.TrAmount;
            }
            else if (IsEditObject && ChargebackMessage.SCDE >= 2)
            {
                // Only messages with SCDE below 2 can be edited; others open read-only.
                SetEditMode(ViewModelEditMode.View);
            }
        }

        public decimal? nEMID
        {
            get
            {
                return ScriptState.EMID;
            }
        }

        /// <summary>
        /// The original transaction the chargeback is created for; null when the chargeback is
        /// opened by its own identifier.
        /// </summary>
        public RCardTransaction CardTransaction
        {
            get
            {
                if (_cardTransaction == null && _idCardTransactionId > 0)
                {
                    try
                    {
                        _cardTransaction = new RCardTransaction(_idCardTransactionId);
                        _cardTransaction.Load();
                    }
                    catch (RGeneralException e)
                    {
                        _cardTransaction = null;
                        RFinMessageEditViewModel.pr_putProtocolMessage((@"не удалось получить оригинальную транзакцию с Ид: " + _idCardTransactionId.ToString("F0")) + e.Message, true);
                    }
                }
                return _cardTransaction;
            }
        }

        [RValidateProperty]
        public RChargebackCardTransaction ChargebackMessage
        {
            get
            {
                if (_chargebackMessage == null)
                {
                    if (_idChargebackTransactionId > 0)
                    {
                        try
                        {
                            _chargebackMessage = new RChargebackCardTransaction(_idChargebackTransactionId);
                            _chargebackMessage.Load();
                        }
                        catch (RGeneralException e)
                        {
                            _chargebackMessage = null;
                            RFinMessageEditViewModel.pr_putProtocolMessage((@"не удалось получить возвратный платеж с Ид: " + _idChargebackTransactionId.ToString("F0")) + e.Message, true);
                        }
                    }
                    else if (CardTransaction != null)
                    {
                        // The original's extension, when it has one, hands on the original reason
                        // of the chargeback.
                        ICardTransactionNotOriginal notOriginalExtension = new RCardTransactionNotOriginal(_idCardTransactionId, false);
                        try
                        {
                            notOriginalExtension.Load();
                        }
                        catch (RDBNotFoundException)
                        {
                            notOriginalExtension = null;
                        }
                        _chargebackMessage = new RChargebackCardTransaction(true);
                        _chargebackMessage.CopyFromOriginal(CardTransaction, notOriginalExtension, nEMID);
                    }
                }
                return _chargebackMessage;
            }
        }

        public string CardNumberMasked
        {
            get
            {
                return ChargebackMessage == null ? string.Empty : RCardBase.MakeMask(ChargebackMessage.P002);
            }
        }

        protected override bool OnCanOkCommand()
        {
            return base.OnCanOkCommand() && IsCanEditObject && _chargebackMessage != null && _chargebackMessage.NeedToSave;
        }

        protected override void OnOkCommand()
        {
            MessageBoxResult actionConfirm = MessageBox.Show(@"Сохранить возвратный платеж по карте " + CardNumberMasked + " ?",
                                                             @"Подтверждение операции",
                                                             MessageBoxButton.YesNo,
                                                             MessageBoxImage.Question, MessageBoxResult.No);
            if (actionConfirm == MessageBoxResult.Yes && Save(ChargebackMessage))
            {
                base.OnOkCommand();
            }
        }

        /// <summary>
        /// Saves the chargeback in one database transaction and hands its identifier and clearing
        /// cycle on to the operation; returns true on commit.
        /// </summary>
        private bool Save(RChargebackCardTransaction chargeback)
        {
            using (IRSaveProvider _savePro = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                try
                {
                    _savePro.BeginTransaction(ScriptState);

                    // A new chargeback takes its issuer reference number on its first save.
                    if (!chargeback.New)
                    {
                        chargeback.SetCardIssRefNum();
                    }
                    chargeback.Save(_savePro);

                    ScriptState.SetN14(_savePro, @"TRANSACTION_ID", chargeback.ID.ToString(@"F0"), TypeOfParameter.Number);
                    if (chargeback.ClearinngCycleRecordObject != null)
                    {
                        ScriptState.SetN14(_savePro, @"CICLE_ID", chargeback.ClearinngCycleRecordObject.GetCICLE_ID(), TypeOfParameter.String);
                    }

                    _savePro.Commit();
                    return true;
                }
                catch (RGeneralException e)
                {
                    _savePro.Rollback();
                    ShowErrors(e.ErrorCollection);
                    return false;
                }
            }
        }
    }
}
