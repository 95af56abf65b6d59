/*
 * Validates the cash currency exchange form, computes a trial set of accounting entries for the
 * operation and builds the per-currency cash journal shown to the cashier. RunCalculate either
 * starts an exchange-rate-group selection activity, when a rate tree is set, or runs Calculate on
 * a new thread. Calculate checks the form through OnCalcValidate, saves the documents and the
 * chosen-rate parameter in one transaction, asks RAccountingProcess for entries and turns them
 * into TreasureTransactionCollection through MakeTreasureTransactionCollection, GetTreasure and
 * SetAttrTreasure. The InTreasure and OutTreasure turnovers are shared state: GetTreasure may
 * reuse them and overwrite their amounts. Whether saving is enabled depends on the operation
 * direction and on the suspicious-operation check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using QUARATOR.BankOperation;
using QUARATOR.Business.Accounting;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Money;
using QUARATOR.Business.Payment;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.FinancialMonitoring.Oes;
using QUARATOR.Unity.Core;
using ViewModel = QUARATOR.ViewModel.Core;
using QUARATOR.Collection;



namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Модель представления для "Покупка/продажа валюты наличными"
    /// </summary>
    public partial class CashOperationViewModel : ViewModel::RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Clears ErrorCollection and refills it with errors and warnings. Returns true when
        /// nothing was collected, otherwise whatever ShowErrors returns for the collected entries.
        /// </summary>
        private bool OnCalcValidate()
        {
            ErrorCollection.Clear();

            // The required amount depends on which side the user entered: for ValueTREASURE the
            // exchange sum must be set, for CurrencyAccount the document sum. Null and zero are
            // treated alike.
            if (SelectedAmType == AmountType.ValueTREASURE &&
                (ClientDocExchangeSum == null || ClientDocExchangeSum.GetValueOrDefault() == 0))
            {
                SetError("", "Не задана " + ListAmType.FindByID(SelectedAmType).FullName);
            }
            else if (SelectedAmType == AmountType.CurrencyAccount &&
                     (ClientDocSum == null || ClientDocSum.GetValueOrDefault() == 0))
            {
                SetError("", "Не задана " + ListAmType.FindByID(SelectedAmType).FullName);
            }

            // Each entered side also needs its currency: ValueTREASURE is checked against
            // SelectedOutTreasure and CurrencyAccount against SelectedInTreasure.
            if (SelectedAmType == AmountType.ValueTREASURE && SelectedOutTreasure == null)
                SetError("", "Не задана валюта для параметра: " + ListAmType.FindByID(SelectedAmType).FullName);

            else if (SelectedAmType == AmountType.CurrencyAccount && SelectedInTreasure == null)
                SetError("", "Не задана валюта для параметра: " + ListAmType.FindByID(SelectedAmType).FullName);

            // When the second currency field is visible, the opposite side's currency is checked
            // too. A null SelectedOutAmountType is looked up as -1 only to build the message text.
            if (IsVisOutCurrency == Visibility.Visible)
            {
                if (SelectedAmType == AmountType.CurrencyAccount && SelectedOutTreasure == null)
                    SetError("", "Не задана валюта для параметра: " + ListOutAmountType.FindByID(SelectedOutAmountType ?? -1).FullName);

                else if (SelectedAmType == AmountType.ValueTREASURE && SelectedInTreasure == null)
                    SetError("", "Не задана валюта для параметра: " + ListOutAmountType.FindByID(SelectedOutAmountType ?? -1).FullName);
            }

            // The warning is raised only when the name equals the empty string exactly.
            if (ClientDoc.Client.FullName == string.Empty)
                SetWarning("", "Не задана фамилия клиента");

            // These two pairs, a cash amount entered for a sale or an account amount entered for a
            // buy, mark the result as preliminary. Calculate uses the same pairs to keep the save
            // button disabled.
            if (((SelectedAmType == AmountType.ValueTREASURE && SelectedOperation.ID == (decimal)OperationType.Sale) ||
                (SelectedAmType == AmountType.CurrencyAccount && SelectedOperation.ID == (decimal)OperationType.Buy)))
                SetWarning("", "Предварительный расчёт!");



            // Unit count checks run only in the customer-serving and operational phases. The
            // closing-cashier phase and any other phase skip them.
            if (ScriptState.IDTP != (decimal)EPhaseOperationType.ClosingCashier)
            {
                if (ScriptState.IDTP == (decimal)EPhaseOperationType.CustomerServes ||
                    ScriptState.IDTP == (decimal)EPhaseOperationType.Operational)
                {
                    // Valuables registered by nominal or by number need a non-zero unit count. A
                    // missing count on the incoming side is an error, while on the outgoing side
                    // it is only a warning.
                    if (SelectedInTreasureState != null &&
                        ((SelectedInTreasureState.IsNominalEnumeration ?? false) ||
                         (SelectedInTreasureState.IsNumberedEnumeration ?? false)) &&
                        (InTreasure.CreditTreasureTurnover.TreasureUnitCount ?? 0) == 0)
                    {
                        SetError("", "Не задано количество вносимой ценности");
                    }
                    if (SelectedOutTreasureState != null &&
                        ((SelectedOutTreasureState.IsNominalEnumeration ?? false) ||
                         (SelectedOutTreasureState.IsNumberedEnumeration ?? false)) &&
                        (OutTreasure.DebitTreasureTurnover.TreasureUnitCount ?? 0) == 0)
                    {
                        SetWarning("", "Не задано количество вносимой ценности");
                    }
                }
            }

            // ShowErrors is called only when at least one entry was collected.
            return ErrorCollection.Count <= 0 || ShowErrors(ErrorCollection);
        }
        /// <summary>
        /// With a rate tree selected, no calculation starts here: SetExchangeRateByTree opens a
        /// selection activity instead. Otherwise Calculate runs on a separate thread, so the caller
        /// returns at once.
        /// </summary>
        private void RunCalculate()
        {
            if (ExchangeRateTreeID != null)
            {
                SetExchangeRateByTree();
            }
            else
            {
                var t = new System.Threading.Thread(Calculate);
                t.Start();
            }
        }
        /// <summary>
        /// Loads the department's exchange rates for the chosen tree inside a transaction that is
        /// rolled back even on success. The documents are saved first so the rates load against
        /// their current state, but none of those saves persist.
        /// </summary>
        private void SetExchangeRateByTree()
        {
            bool res = false;
            RDepartmentExchangeRatesCollection col = null;
            try
            {
                using (var provider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    // Locking the provider serializes this transaction with any other code that
                    // locks the same provider instance.
                    lock (provider)
                    {
                        try
                        {
                            provider.BeginTransaction(ScriptState);
                            if (OperationDocument.NeedToSave)
                                OperationDocument.Save(provider);
                            if (AdditionalInfo.NeedToSave)
                                AdditionalInfo.Save(provider);
                            if (ClientDoc.NeedToSave)
                                ClientDoc.Save(provider);
                            AdditionalInfo.Save(provider);
                            col = new RDepartmentExchangeRatesCollection(ScriptState.Department, OperationDocument, new RObject((decimal)ExchangeRateTreeID));
                            col.Load();
                            // Rolling back on success discards the saves above. Only the loaded
                            // collection col is kept.
                            provider.Rollback();
                            res = true;
                        }
                        catch (RGeneralException x)
                        {
                            // Both failure paths roll back only while a transaction is still
                            // active. They then rethrow as RGeneralException so the outer catch
                            // shows every error the same way.
                            if (provider.IsTransactionActive)
                                provider.Rollback();
                            throw new RGeneralException(x.ErrorCollection);
                        }
                        catch (Exception x)
                        {
                            if (provider.IsTransactionActive)
                                provider.Rollback();
                            // Exceptions of any other type are wrapped using their full text.
                            throw new RGeneralException(x.ToString());
                        }
                    }
                }
            }
            catch (RGeneralException x) { ShowErrors(x.ErrorCollection); }

            // res becomes true only after the load completes, so col is non-null here and errors
            // never start the activity.
            if (res)
            {
                ListExchangeRate = col;
                var p = new QUARATOR.Activity.Core.ActivityParameters();
                ExchangeRateByTreeActivity.ExchangeRatesCollection = col;
                ExchangeRateByTreeActivity.PresetRate = SelectedExchangeRate;
                // The loaded rates and the currently selected rate preset the selection activity.
                // The parameter object p is passed empty.
                ExchangeRateByTreeActivity.Start(p, Activity as QUARATOR.Activity.Core.IVisualActivity, "Ожидание выбора группы курсовых ставок");
            }
        }

        /// <summary>
        /// Runs on the worker thread started by RunCalculate. After validation and the
        /// temporary-error check, one transaction does the following in order: it removes previous
        /// entries, saves changed documents, writes the rate parameter, saves the incoming
        /// treasure, generates entries, builds the journal and deletes an unused InTreasure. Any
        /// failure rolls all of it back.
        /// </summary>
        private void Calculate()
        {
            IsLongAction = true;
            LongActionText = "Идет создание учетных документов";
            if (OnCalcValidate())
            {
                using (var provider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                // Pending temporary errors abort the calculation before any transaction starts.
                // The busy flag is cleared before returning.
                IErrorCollection ec = GetTemporaryErrors;
                if (ec.Count > 0)
                {
                    ShowErrors(GetTemporaryErrors);
                    IsLongAction = false;
                    return;
                }

                try
                {
                    // CalculateIsOk stays false unless every step up to and including the commit
                    // succeeds.
                    CalculateIsOk = false;
                    provider.BeginTransaction(ScriptState);
                    TreasureTransactionCollection.Clear();
                    // Clearing the journal and removing this phase's earlier entries makes a
                    // repeated calculation replace the previous result instead of adding to it.
                    RAccountingProcess.RemoveAccountingTransactions(provider, OperationDocument, ScriptState.PHID);
                    if (OperationDocument.NeedToSave)
                        OperationDocument.Save(provider);
                    if (AdditionalInfo.NeedToSave)
                        AdditionalInfo.Save(provider);
                    if (ClientDoc.NeedToSave)
                        ClientDoc.Save(provider);
                    //записать желаемый к получению курс по валюте
                    SetHP_TYPE_CURRRATE(provider);

                    // InTreasure is saved in every case except when only the cash amount was
                    // entered and no out amount type is selected.
                    if (SelectedAmType != AmountType.ValueTREASURE || SelectedOutAmountType != null)
                        InTreasure.Save(provider);
                    RAccountingProcessResult res = RAccountingProcess.MakeAccountingTransactions(
                        provider, OperationDocument, ScriptState.PHID, false);

                    MakeTreasureTransactionCollection(res);

                    //Если внесенная ценность не была перемещена в кассу, то надо удалить из БД
                    if (TreasureTransactionCollection.Exists(i => i.Treasure.ID == InTreasure.ID) == false)
                        InTreasure.Delete(provider);

                    // Everything saved above, including the rate parameter and any InTreasure
                    // deletion, becomes permanent only here.
                    provider.Commit();

                    // Saving stays disabled for the two preliminary pairs flagged in
                    // OnCalcValidate: a buy with an account amount and a sale with a cash amount.
                    IsEnabledBtnSave = !(SelectedAmType == AmountType.CurrencyAccount && SelectedOperation.ID == (decimal)OperationType.Buy) &&
                        !(SelectedAmType == AmountType.ValueTREASURE && SelectedOperation.ID == (decimal)OperationType.Sale);
                    // When accounting entries exist, the suspicious-operation check decides
                    // whether saving stays enabled, but cannot enable it for a preliminary calculation.
                    if (AccountingTransactionCollection.Count > 0)
                        IsEnabledBtnSave = CheckSuspectOperation() && IsEnabledBtnSave;
                    // These flags are set only on a successful commit. A failed run leaves
                    // IsFirstStart unchanged.
                    CalculateIsOk = true;
                    IsFirstStart = false;
                    IsLongAction = false;
                }
                catch (RGeneralException x)
                {
                    provider.Rollback();
                    IsLongAction = false;
                    ShowErrors(x.ErrorCollection, x.Message);
                }
                catch (Exception x)
                {
                    provider.Rollback();
                    IsLongAction = false;
                    ShowErrors(x);
                }
                }
            }
            // This line is also reached when validation fails or an error was shown, so the busy
            // indicator is cleared on every path.
            IsLongAction = false;
        }

        /// <summary>
        /// Builds the cash journal from the generated entries. Cash-account credits are summed per
        /// currency as negative amounts and cash-account debits per currency as positive amounts.
        /// The two lists are then merged per currency and netted, and any currency whose net is
        /// zero is dropped. For example, a 100 credit and a 30 debit in one currency net to -30,
        /// which gives a single outgoing row of 30.
        /// </summary>
        private void MakeTreasureTransactionCollection(RAccountingProcessResult res)
        {
            AccountingTransactionCollection = res.AccountingTransactionCollection;

            // The sum and factor list is rebuilt sorted by Name for display.
            AccountingSumOrFactorCollection = new RAccountingSumOrFactorCollection(
                res.AccountingSumOrFactorCollection.OrderBy(i => i.Name));


            //расход из кассы по валютам
            var buff = AccountingTransactionCollection
                .Where(i => i.CreditAccount.IsCashAccount)
                .GroupBy(l => new { CreditCurrency = l.CreditSum.Currency.ID })
                .Select(cl => new { CurrencyID = cl.Key.CreditCurrency, TransactionSum = -cl.Sum(c => c.CreditSum.Amount) })
                .ToList();

            //приход в кассу по валютам
            var debitBuff = AccountingTransactionCollection
                .Where(i => i.DebitAccount.IsCashAccount &&
                            (!AdjustmentTreasure ||
                             i.DebitSum.Currency.ID != ClientDoc.Sum.Currency.ID ||
                             i.DebitSum.Amount != ClientDoc.Sum.Amount))
                .GroupBy(l => new { DebitCurrency = l.DebitSum.Currency.ID })
                .Select(cl => new { CurrencyID = cl.Key.DebitCurrency, TransactionSum = cl.Sum(c => c.DebitSum.Amount) })
                .ToList();

            // When AdjustmentTreasure is set, debitBuff leaves out any cash debit whose currency
            // and amount both equal ClientDoc.Sum, so that entry is not counted as cash income.
            buff.AddRange(debitBuff);


            //обьеденил операции по валюте, суммировал их для вывода в журнал
            List<TreasureTransaction> newbuff = buff.GroupBy(l => new { Currency = l.CurrencyID })
                .Select(cl => new TreasureTransaction(GetTreasure(cl.Key.Currency, cl.Sum(c => c.TransactionSum)),
                    Math.Abs(cl.Sum(c => c.TransactionSum) ?? 0),
                    (cl.Sum(c => c.TransactionSum) ?? 0) > 0 ? "Приход" : "Расход")).Where(i => i.TransactionSum != 0).ToList();

            // Incoming valuables that are not cash currency do not appear among the cash-account
            // entries. They are therefore added explicitly as incoming with the client document
            // sum. The null checks guard the property accesses below.
            if (InTreasure.CreditTreasureTurnover.TypicalTreasureState != null && (InTreasure.CreditTreasureTurnover.TypicalTreasure != null))
            {
                if ((InTreasure.CreditTreasureTurnover.TypicalTreasure.Category.ID != (decimal)ETreasureCategory.Currency || InTreasure.CreditTreasureTurnover.TypicalTreasureState.TreasureCategoryStateID != (decimal)ETANominalEnumeration.CASH))
                {
                    newbuff.Add(new TreasureTransaction(InTreasure, ClientDoc.Sum.Amount, "Приход"));
                }
            }

            // The same applies to outgoing non-cash valuables, which are added with the exchange
            // sum.
            if ((OutTreasure.DebitTreasureTurnover.TypicalTreasureState != null) && (OutTreasure.DebitTreasureTurnover.TypicalTreasure != null))
            {
                if (OutTreasure.DebitTreasureTurnover.TypicalTreasure.Category.ID != (decimal)ETreasureCategory.Currency ||
                    OutTreasure.DebitTreasureTurnover.TypicalTreasureState.TreasureCategoryStateID != (decimal)ETANominalEnumeration.CASH)
                {
                    newbuff.Add(new TreasureTransaction(OutTreasure, ClientDoc.ExchangeSum.Amount, "Расход"));
                }
            }

            TreasureTransactionCollection = newbuff;

            // These notifications let the bound grids and caption properties pick up the new
            // entries and totals.
            RaisePropertyChanged(() => AccountingTransactionCollection);
            RaisePropertyChanged(() => AccountingSumOrFactorCollection);
            RaisePropertyChanged(() => btCaptionSummDR);
            RaisePropertyChanged(() => btCaptionSummCR);
            RaisePropertyChanged(() => btCaptionSummMel);
            RaisePropertyChanged(() => btCaptionSummMelV);
            RaisePropertyChanged(() => btCaptionComission);
        }

        /// <summary>
        /// Сохраняет в параметры операции информацию о желаемом к получению курсе из таблицы курсов
        /// </summary>
        /// <param name="provider"></param>
        private void SetHP_TYPE_CURRRATE(IRSaveProvider provider)
        {
            // A new parameter record is created on every call and saved within the caller's
            // transaction. Repeated calculations rely on the earlier entry removal rather than
            // updating an existing record.
            RBankOperationParameter bankOperationParameter = new RBankOperationParameter();
            bankOperationParameter.BankOperation = OperationDocument.BankOperation;
            bankOperationParameter.OperationDocument = OperationDocument;
            bankOperationParameter.Name = HP_TYPE_CURRRATE;
            bankOperationParameter.Type = TypeOfParameter.Guid;
            bankOperationParameter.New = true;
            //Вставить сюда выбранный курс как значение параметра
            bankOperationParameter.Value = SelectedExchangeRate.ID.ToString();
            bankOperationParameter.Save(provider);
        }
        /// <summary>
        /// Runs the suspicious-operation check in its own transaction, separate from Calculate's
        /// already committed one. Returns true when the controller reports no errors, otherwise the
        /// result of ShowErrors.
        /// </summary>
        private bool CheckSuspectOperation()
        {
            bool ok = true;
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                lock (provider)
                {
                    try
                    {
                        provider.BeginTransaction(ScriptState);
                        ISuspectOperationController controller = ServiceLocator.Instance.Resolve<ISuspectOperationController>();
                        IErrorCollection errorCollection = controller.CheckOperationDocumentAndWriteOES(ScriptState, OperationDocument, provider);
                        // The commit happens before any errors are shown, so whatever the
                        // controller wrote persists regardless of how ShowErrors is answered.
                        provider.Commit();

                        if (errorCollection.Count > 0)
                            ok = ShowErrors(errorCollection);
                    }
                    catch (RGeneralException x)
                    {
                        // Failures are rolled back if still active and rethrown as
                        // RGeneralException, carrying either the original error collection or the
                        // exception text.
                        if (provider.IsTransactionActive)
                            provider.Rollback();
                        throw new RGeneralException(x.ErrorCollection);
                    }
                    catch (Exception x)
                    {
                        if (provider.IsTransactionActive)
                            provider.Rollback();
                        throw new RGeneralException(x.ToString());
                    }
                }
            }
            return ok;
        }

        /// <summary>
        /// Chooses the turnover record for one net currency row; a negative sum means cash going
        /// out. An inflow in InTreasure's cash currency reuses InTreasure with its credit amount
        /// overwritten. An outflow in OutTreasure's cash currency reuses OutTreasure with the
        /// absolute amount, so a net of -100 becomes a debit of 100. Any other currency gets a new
        /// turnover.
        /// </summary>
        private RTreasureComplexTurnover GetTreasure(decimal? CurrencyID, decimal? transactionSum)
        {
            RTreasureComplexTurnover resTurnover;
            bool IsDedit = (transactionSum ?? 0) < 0;

            if (!IsDedit && (CurrencyID == InTreasure.CreditTreasureTurnover.TypicalTreasure.Currency.ID && InTreasure.CreditTreasureTurnover.TypicalTreasure.Category.ID == (decimal)ETreasureCategory.Currency && InTreasure.CreditTreasureTurnover.TypicalTreasureState.TreasureCategoryStateID == (decimal)ETANominalEnumeration.CASH))
            {
                resTurnover = InTreasure;
                resTurnover.CreditTreasureTurnover.Amount.Amount = transactionSum;
            }
            else if (IsDedit && (CurrencyID == OutTreasure.DebitTreasureTurnover.TypicalTreasure.Currency.ID && OutTreasure.DebitTreasureTurnover.TypicalTreasure.Category.ID == (decimal)ETreasureCategory.Currency && OutTreasure.DebitTreasureTurnover.TypicalTreasureState.TreasureCategoryStateID == (decimal)ETANominalEnumeration.CASH))
            {
                resTurnover = OutTreasure;
                resTurnover.DebitTreasureTurnover.Amount.Amount = Math.Abs(transactionSum ?? 0);
            }
            else
            {
                resTurnover = new RTreasureComplexTurnover(true);
                // The first registered cash state for that currency supplies the typical treasure,
                // its state and the two register flags.
                var turnover = RegistersTreasureStates.FirstOrDefault(i => i.TypicalTreasure.Currency.ID == CurrencyID && ((i.TreasureCategoryStateID) == (decimal)ETANominalEnumeration.CASH));

                // An inflow fills the credit side of the new turnover and an outflow fills the
                // debit side, matching the sides used for reuse above.
                if (!IsDedit)
                {
                    resTurnover.CreditTreasureTurnover.TypicalTreasure = turnover.TypicalTreasure;
                    resTurnover.CreditTreasureTurnover.TypicalTreasureState = new RTypicalTreasureState(turnover.TypicalTreasure.ID, turnover.TypicalState);
                    resTurnover.CreditTreasureTurnover.PiecesRegister = turnover.IsNumberedEnumeration ?? false;
                    resTurnover.CreditTreasureTurnover.NominalRegister = turnover.IsNominalEnumeration ?? false;
                }
                else
                {
                    resTurnover.DebitTreasureTurnover.TypicalTreasure = turnover.TypicalTreasure;
                    resTurnover.DebitTreasureTurnover.TypicalTreasureState = new RTypicalTreasureState(turnover.TypicalTreasure.ID, turnover.TypicalState);
                    resTurnover.DebitTreasureTurnover.PiecesRegister = turnover.IsNumberedEnumeration ?? false;
                    resTurnover.DebitTreasureTurnover.NominalRegister = turnover.IsNominalEnumeration ?? false;
                }
            }
            return SetAttrTreasure(resTurnover, IsDedit);
        }

        /// <summary>
        /// Only turnovers that are not yet stored, with ID 0, get a new sequence ID, the New flag
        /// and the phase, operation and document identifiers. Reused turnovers that already have an
        /// ID are returned unchanged.
        /// </summary>
        private RTreasureComplexTurnover SetAttrTreasure(RTreasureComplexTurnover Treasure, bool IsDedit)
        {
            if (Treasure.ID == 0)
            {
                GetTreasureComplexTurnoverSeqID treasureComplexTurnoverSeqID = new GetTreasureComplexTurnoverSeqID();
                treasureComplexTurnoverSeqID.Execute();
                Treasure.ID = treasureComplexTurnoverSeqID.SeqID;
                Treasure.New = true;

                Treasure.PhaseID = (decimal)ScriptState.PHID;
                Treasure.OperationID = ScriptState.BankOperation.ID;
                // The document ID is always taken from the first operation document of the script
                // state.
                Treasure.OperationDocumentID = ScriptState.OperationDocuments[0].ID;
                // A cashier work regime of 0 is stored as null, and any other value is stored as a
                // decimal.
                Treasure.CashWorkingRegime = CashierWorkRegime == 0 ? (decimal?)null : (decimal)CashierWorkRegime; //UBPS-26172 пометка при продаже валюты из кассы из нее

                // The storing place is set on the side matching the direction, keyed by the
                // current user and SALE_INPUT.
                if (IsDedit)
                    Treasure.DebitTreasureTurnover.TreasureStoringPlace = new RObject(ScriptState.User.ID, (long)TreasureStoringPlaceValue.SALE_INPUT);
                else
                    Treasure.CreditTreasureTurnover.TreasureStoringPlace = new RObject(ScriptState.User.ID, (long)TreasureStoringPlaceValue.SALE_INPUT);
            }
            return Treasure;
        }
    }
}
