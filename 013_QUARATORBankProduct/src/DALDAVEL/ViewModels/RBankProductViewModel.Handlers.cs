/*
 * Handles change notifications and commands for the bank product editor. Property changes raised
 * by the product and by its credit, deposit, guarantee and account parts become notifications for
 * this view model's own dependent properties, or reset dependent lists and selections. Command
 * handlers add items to the product's collections or flag them as deleted, and the matching
 * CanClick methods allow them only in edit or new mode and only with the right product flags and
 * selections. Saving first validates accounts and repayment types, then saves the product through
 * the provider and throws one exception carrying every collected error. AddProductAccount_Click
 * subscribes each new account to RegisteredProductAccountVM_PropertyChanged.
 */
#region

using System;
using System.ComponentModel;
using System.Linq;
using QUARATOR.BankProduct.Product;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;
#endregion

namespace QUARATOR.BankProduct.DALDAVEL.ViewModels
{
    /// <summary>
    /// Модель представления банковского продукта
    /// </summary>
    public partial class RBankProductViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Реакция на изменения свойств часть банковского продукта используемого для создания коллекции кредитов
        /// </summary>
        private void CreditProduct_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            // Both default-sum flags for new agreements are re-announced together whenever the
            // new-agreement credit sum changes.
            if (e.PropertyName == nameof(RCreditProductPart.CreditSumForNewlyAgree)) {
                RaisePropertyChanged(() => IsUseMaxIssuingSumAsDefaultForNewlyAgree);
                RaisePropertyChanged(() => IsUseMinIssuingSumAsDefaultForNewlyAgree);
            }
            else if (e.PropertyName == nameof(RCreditProductPart.CreditMaxSum) || e.PropertyName == nameof(RCreditProductPart.CreditMinSum)) {
                // A change to either bound raises both, so views bound to one bound see the pair
                // updated together.
                RaisePropertyChanged(() => CreditMaxSum);
                RaisePropertyChanged(() => CreditMinSum);
            }
            else if (e.PropertyName == nameof(RCreditProductPart.MaxOverdraftSum)) {
                RaisePropertyChanged(() => MaxOverdraftSum);
            }
            else if (e.PropertyName == nameof(RCreditProductPart.MinPledgeSum)) {
                RaisePropertyChanged(() => MinPledgeSum);
            }
            else if (e.PropertyName == nameof(RCreditProductPart.IsCreditLine)) {
                // Only switching to a credit line clears the debt and overdue debt account
                // selections; switching it off leaves the current selections as they are.
                if (CreditProductPart.IsCreditLine) {
                    SelectedDebtAccount = null;
                    SelectedOverdueDebtAccount = null;
                }
            } else if (e.PropertyName == nameof(RCreditProductPart.IsUseAnnuityFormulaWithFirstAndLastNotAnnuityPayment) || e.PropertyName == nameof(RCreditProductPart.IsUseAnnuityFormulaWithFirstNotAnnuityPayment)) {
                // The two annuity flags feed one combined selection, so a change to either
                // re-announces SelectedAnnuityFormulaType.
                RaisePropertyChanged(() => SelectedAnnuityFormulaType);
            }
            else if (e.PropertyName == nameof(RCreditProductPart.ScheduleTypeOfLoanRepayment) || e.PropertyName == nameof(RCreditProductPart.IsOverdraft)) {
                // A schedule type or overdraft change re-announces the prohibition period name and
                // counting flag, and resets the interest schedule type list to null.
                RaisePropertyChanged(() => RepaymentPeriodProhibitionName);
                RaisePropertyChanged(() => IsProhibitionPeriodInCount);
                TypeOfRepaymentScheduleInterestList = null;
            }
            else if (e.PropertyName == nameof(RCreditProductPart.CompulsoryPaymentChoiceTree)) {
                RaisePropertyChanged(() => SelectedCompulsoryPaymentChoiceTree);
            }
            else if (e.PropertyName == nameof(RCreditProductPart.GracePeriodSchemaChoiceTree)) {
                RaisePropertyChanged(() => SelectedGracePeriodSchemaChoiceTree);
            }
            else if (e.PropertyName == nameof(RCreditProductPart.IsCredit)) {
                // The interest schedule type list is reset to null here as well, as in the
                // schedule type branch above.
                TypeOfRepaymentScheduleInterestList = null;
            }
            else if (e.PropertyName == nameof(RCreditProductPart.MethodOfCredit)) {
                // Changing the credit method resets the repayment schedule list, sets the annuity
                // formula type back to None and re-announces both account selections.
                TypeOfRepaymentScheduleList = null;
                SelectedAnnuityFormulaType = RAnnuityFormulaTypes.None;
                RaisePropertyChanged(() => SelectedDebtAccount);
                RaisePropertyChanged(() => SelectedOverdueDebtAccount);
            }
        }

        /// <summary>
        /// Реакция на изменения свойств часть банковского продукта используемого для создания коллекции вкладов
        /// </summary>
        private void DepositProduct_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            // Each deposit part property maps one-to-one to a view model property of the same
            // name; other deposit changes are ignored.
            if (e.PropertyName == nameof(RDepositProductPart.MaxExtraInpaymentsAmount)) {
                RaisePropertyChanged(() => MaxExtraInpaymentsAmount);
            }
            else if (e.PropertyName == nameof(RDepositProductPart.MinExtraInpaymentsAmount)) {
                RaisePropertyChanged(() => MinExtraInpaymentsAmount);
            } else if (e.PropertyName == nameof(RDepositProductPart.InterestIssuanceDays)) {
                RaisePropertyChanged(() => InterestIssuanceDays);
            } else if (e.PropertyName == nameof(RDepositProductPart.InterestCapitalizationPeriodUnitCount)) {
                RaisePropertyChanged(() => InterestCapitalizationPeriodUnitCount);
            }
        }

        /// <summary>
        /// Реакция на изменения свойств часть банковского продукта используемого для создания коллекции банковских гарантий
        /// </summary>
        private void BankGuaranteesProductPart_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            // Same one-to-one mapping for the guarantee amount bounds; all other guarantee
            // properties are ignored.
            if (e.PropertyName == nameof(RBankGuaranteesProductPart.MaxBankGuaranteesAmount)) {
                RaisePropertyChanged(() => MaxBankGuaranteesAmount);
            }
            else if (e.PropertyName == nameof(RBankGuaranteesProductPart.MinBankGuaranteesAmount)) {
                RaisePropertyChanged(() => MinBankGuaranteesAmount);
            }
        }

        /// <summary>
        /// Реакция на изменения свойств обеспечения
        /// </summary>
        private void EnsuringProductPart_PropertyChanged(object sender, PropertyChangedEventArgs e) {
        }

        /// <summary>
        /// Реакция на изменения свойств счетов банковского продукта
        /// </summary>
        private void RegisteredProductAccountVM_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            // Only RProductAccountVM senders are handled; any other sender falls through with no
            // effect.
            var objProductAccount = sender as RProductAccountVM;
            if (objProductAccount != null) {
                // Collects the registered account types matching this account's selected type and
                // currency; entries with a null currency never match.
                var objAccountingPlanAccountListForStatus = RegisteredProductAccountTypes.Where(entry => entry.AccountType.Equals(objProductAccount.SelectedAccountType) && entry.Currency != null && entry.Currency.Equals(objProductAccount.SelectedCurrency)).ToList();
                // Resets the registered types when the account's coloring state disagrees with the
                // match list. For example, a good account with 0 matches is reset, a non-good
                // account with 2 matches is reset, and a good account with 1 match is kept.
                if ((IsGoodAccountToColoring(objProductAccount) && objAccountingPlanAccountListForStatus.Count() == 0) || (!IsGoodAccountToColoring(objProductAccount) && objAccountingPlanAccountListForStatus.Count() > 0))
                    RegisteredProductAccountTypes = null;
            }
        }

        /// <summary>
        /// Реакция на изменения свойств банковского продукта
        /// </summary>
        private void Product_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            // A new typical agreement category resets the subordinate category data (categories,
            // available products, chosen category) and re-announces whether the credit method is
            // editable.
            if (e.PropertyName == nameof(RProductBase.TypicalAgreeCategoryID)) {
                SubordinatesCategories = null;
                AvailableSubordinatesProductList = null;
                SubordinatesCategory = null;
                RaisePropertyChanged(() => IsMethodOfCreditEditable);
                // Special conditions are reset only for legal-person products.
                if (IsLegalPersonBankProduct) 
                    SpecialConditions = null;
            }
            else if (e.PropertyName == nameof(RProductBase.ProlongationAgreeEffectiveDate)) {
                // Each renewal-related product setting maps to one view model flag, which is
                // re-announced on change.
                RaisePropertyChanged(() => IsChangeAgreeEffectiveDateWithRenew);
            }
            else if (e.PropertyName == nameof(RProductBase.RenewalAgreeSaveOldNumber)) {
                RaisePropertyChanged(() => IsSaveOldAgreeNumberWithRenew);
            }
            else if (e.PropertyName == nameof(RProductBase.RenewalAgreeSaveOldAccount)) {
                RaisePropertyChanged(() => IsSaveOldMainAgreeNumberWithRenew);
            }
            else if (e.PropertyName == nameof(RProductBase.IsNominalAccount)) {
                // Switching the nominal account flag resets the nominal account document type
                // collection to null.
                ProductNominalAccountDocumentTypeCollection = null;
            }
            else if (e.PropertyName == nameof(RProductBase.IsCredit)) {
                // Toggling the credit flag re-announces the credit part and every credit-dependent
                // list that the view reads through this view model.
                RaisePropertyChanged(() => CreditProductPart);
                RaisePropertyChanged(() => PeriodOfRepaymentCreditsList);
                RaisePropertyChanged(() => ConditionsForMOPList);
                RaisePropertyChanged(() => RepaymentTypeVMList);
            }
            else if (e.PropertyName == nameof(RProductBase.IsDeposit)) {
                RaisePropertyChanged(() => DepositProductPart);
            }
            else if (e.PropertyName == nameof(RProductBase.Currency)) {
               // The repayment periods and MOP conditions lists are re-announced on a currency
               // change, but the credit part itself is not.
               RaisePropertyChanged(() => PeriodOfRepaymentCreditsList);
               RaisePropertyChanged(() => ConditionsForMOPList);
            }
            else if (e.PropertyName == nameof(RProductBase.MaximalPeriodOfAgree)) {
                // The maximal period drives both the maximum unit count and the unit type, so both
                // are raised.
                RaisePropertyChanged(() => AgreeDurationUnitMax);
                RaisePropertyChanged(() => AgreeDurationUnitType);
            }
            else if (e.PropertyName == nameof(RProductBase.MinimalPeriodOfAgree)) {
                RaisePropertyChanged(() => AgreeDurationUnitMin);
            }
            else if (e.PropertyName == nameof(RProductBase.MultiplicityOfChangesAgreePeriod)) {
                // Both the units and the type derived from the change multiplicity are
                // re-announced together.
                RaisePropertyChanged(() => AgreeMultiplicityOfChangesPeriodUnits);
                RaisePropertyChanged(() => AgreeMultiplicityOfChangesPeriodType);
            }
        }

        /// <summary>
        /// Реакция на изменения свойств коллекции подчиненных продуктов
        /// </summary>
        private void SubordinatesProductsVM_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            // Only IsDefault changes matter; every other property returns early.
            if (e.PropertyName != nameof(RSubordinatesProductsVM.IsDefault))
                return;

            var model = sender as RSubordinatesProductsVM;

            // Acts only when an item becomes default; unsetting one does nothing, so a list with
            // no default is allowed.
            if (model == null || !model.IsDefault) return;
            // Clears IsDefault on every other item, so at most one item stays default. If a
            // cleared item raises its change back into this handler, the check above returns,
            // because that item is now false.
            foreach (var subordinatesProductsVm in SubordinatesProductsVMList) {
                if (subordinatesProductsVm != model && subordinatesProductsVm.IsDefault) {
                    subordinatesProductsVm.IsDefault = false;
                }
            }
 
        }

        /// <summary>
        /// обработка доступности выполнения операции сохранения объекта
        /// </summary>
        protected override bool OnCanOkCommand()
        {
            // Saving is enabled only when the product reports changes to save and the view is in
            // edit or new mode.
            return Product.NeedToSave && IsEditOrNewObject;
        }

        /// <summary>
        /// Обработка инициализации модели представления
        /// </summary>
        protected override void OnInitialize() {
            base.OnInitialize();
            if (AccountIICollection == null) ;
        }

        /// <summary>
        /// Обработка событий сохранения банковского продукта
        /// </summary>
        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam) {
            // Errors from every step are gathered into one collection, so all problems are
            // reported together rather than stopping at the first.
            IErrorCollection objErrorCollection = new RErrorCollection();
            // A null or empty account list is itself an error; the check reads the backing field,
            // while the loop reads the ProductAccountVMList property.
            if (objProductAccountVMList == null || objProductAccountVMList.Count == 0) {
                objErrorCollection.Add(new RGeneralException("Не указаны счета банковского продукта"));
            } else {
                foreach (var entry in ProductAccountVMList) {
                    objErrorCollection.AddRange(entry.Validate(provider));
                }
            }
            // Repayment types are validated only if their list exists; a null list adds no errors.
            if (objRepaymentTypeVMList != null) {
                foreach (var entry in RepaymentTypeVMList) {
                    objErrorCollection.AddRange(entry.Validate(provider));
                }
            }

            // The product is saved even when validation has already collected errors; errors the
            // provider gathered are appended afterwards.
            Product.Save(provider);
            objErrorCollection.AddRange(provider.ErrorCollection);
            // Any error, from validation or from saving, becomes a single RGeneralException
            // wrapping the whole collection.
            if (objErrorCollection.Count() > 0) {
                throw new RGeneralException(objErrorCollection);
            }
        }

        /// <summary>
        /// Инициализация команды добавления нового периода выдачи кредита
        /// </summary>
        private void AddDebtRepaymentPeriodCommand_Click() {
            // Appends a new repayment period bound to Product; the enabling CanClick requires an
            // editable credit overdraft product.
            CreditProductPart.PeriodOfRepaymentCreditList.Add(new RPeriodOfRepaymentCredits(Product, true));
        }

        /// <summary>
        /// Инциализация команды вывода панели для корректировки параметров шаблонной карточки
        /// </summary>
        private void ShowGroupTypicalCardParamsCommand_Click() {
            IsShowGroupTypicalCardParams = true;
        }

        /// <summary>
        /// Инциализация команды скрытия панели корректировки параметров для шаблонной карточки
        /// </summary>
        private void HideGroupTypicalCardParamsCommand_Click() {
            IsShowGroupTypicalCardParams = false;
        }

        /// <summary>
        /// Инициализация команды удаления периода выдачи кредита
        /// </summary>
        private void DelDebtRepaymentPeriodCommand_Click() {
            // Deletion only flags the selected period, which stays in the collection;
            // DelDebtRepaymentPeriodCommand_CanClick ensures a period is selected.
            SelectedPeriodOfRepaymentCredit.Deleted = true;
        }

        /// <summary>
        /// Инциализация команды установки значений для всех реализованных видов погашения
        /// </summary>
        private void SetForAllRepaymentOrderCommand_Click() {
            // Copies five settings (debt account type, currency, interest account type,
            // outstanding sum calculation type, tariff type) from the selected entry to every
            // other entry of the selected repayment type; the selected entry is skipped through
            // Equals.
            foreach (var entry in SelectedRepaymentType.SettignUpRepaymentOnCreditCollection) {
                if (!entry.Equals(SelectedSettignUpRepaymentOnCredit)) {
                    entry.SettignUpRepaymentOnCredit.DebtAccountType = SelectedSettignUpRepaymentOnCredit.SettignUpRepaymentOnCredit.DebtAccountType;
                    entry.SettignUpRepaymentOnCredit.Currency = SelectedSettignUpRepaymentOnCredit.SettignUpRepaymentOnCredit.Currency;
                    entry.SettignUpRepaymentOnCredit.InterestAccountType = SelectedSettignUpRepaymentOnCredit.SettignUpRepaymentOnCredit.InterestAccountType;
                    entry.SettignUpRepaymentOnCredit.OutstandingSumCalcType = SelectedSettignUpRepaymentOnCredit.SettignUpRepaymentOnCredit.OutstandingSumCalcType;
                    entry.SettignUpRepaymentOnCredit.TariffType = SelectedSettignUpRepaymentOnCredit.SettignUpRepaymentOnCredit.TariffType;
                }
            }
        }

        /// <summary>
        /// Инициализация команды добавления нового условия
        /// </summary>
        private void AddConditionsForMOPCommand_Click() {
            // Adds a condition bound to Product; deleting one later only sets Deleted, as with
            // repayment periods.
            CreditProductPart.ConditionsForMOPCollection.Add(new RConditionsForMOP(Product, true));
        }

        /// <summary>
        /// Инициализация команды удаления условия
        /// </summary>
        private void DelConditionsForMOPCommand_Click() {
            SelectedConditionsForMOP.Deleted = true;
        }

        /// <summary>
        /// Реация на нажатие кнопки  "Добавить отчёт"
        /// </summary>
        private void AddProductReport_Click() {
            // Adds the report to the product's collection, then resets the report view model list
            // to null.
            Product.ProductReportsCollection.Add(new RProductReports(true, Product));
            ProductReportVMList = null;
        }

        /// <summary>
        /// Реация на нажатие кнопки "Удалить отчёт"
        /// </summary>
        private void DeleteProductReport_Click() {
            // Flags the underlying report object as deleted and resets the report view model list;
            // DeleteProductReport_CanClick requires a selected report.
            ProductReport.ProductReport.Deleted = true;
            ProductReportVMList = null;
        }

        /// <summary>
        /// Определяет доступность выполнения команды добавления нового периода выдачи кредита
        /// </summary>
        private bool AddDebtRepaymentPeriodCommand_CanClick() {
            // Periods can be added only for an editable credit product that is an overdraft and
            // has a schedule type set with an ID other than 1.
            if (IsEditOrNewObject && Product.IsCredit && CreditProductPart.IsOverdraft && CreditProductPart.ScheduleTypeOfLoanRepayment != null &&
                CreditProductPart.ScheduleTypeOfLoanRepayment.ID != 1) return true;
            return false;
        }

        /// <summary>
        /// Определяет доступность выполнения команды удаления периода выдачи кредита
        /// </summary>
        private bool DelDebtRepaymentPeriodCommand_CanClick() {
            // Deleting additionally requires a selected period whose DebtAmount is nonzero.
            if (IsEditOrNewObject && Product.IsCredit && CreditProductPart.IsOverdraft && CreditProductPart.ScheduleTypeOfLoanRepayment != null && CreditProductPart.ScheduleTypeOfLoanRepayment.ID != 1 && SelectedPeriodOfRepaymentCredit != null && SelectedPeriodOfRepaymentCredit.DebtAmount != 0) return true;
            return false;
        }

        /// <summary>
        /// Определяет доступность выполнения команды удаления условия
        /// </summary>
        private bool DelConditionsForMOPCommand_CanClick() {
            // Same gate as adding a condition, plus a selected condition; it checks the credit
            // part's IsCredit rather than IsOverdraft.
            if (IsEditOrNewObject && Product.IsCredit && CreditProductPart.IsCredit && CreditProductPart.ScheduleTypeOfLoanRepayment != null &&
                CreditProductPart.ScheduleTypeOfLoanRepayment.ID != 1 && SelectedConditionsForMOP != null) return true;
            return false;
        }

        /// <summary>
        /// Определяет доступность выполнения команды установки значений для всех реализованных видов погашения
        /// </summary>
        private bool SetForAllRepaymentOrderCommand_CanClick() {
            // Requires edit mode, a credit part, a selected repayment type that IsSet, and a
            // selected setting to copy from.
            if (IsEditOrNewObject && CreditProductPart != null && SelectedRepaymentType != null && SelectedRepaymentType.IsSet && SelectedSettignUpRepaymentOnCredit != null) return true;
            return false;
        }

        /// <summary>
        /// Определяет доступность выполнения команды добавления нового условия
        /// </summary>
        private bool AddConditionsForMOPCommand_CanClick() {
            if (IsEditOrNewObject && Product.IsCredit && CreditProductPart.IsCredit && CreditProductPart.ScheduleTypeOfLoanRepayment != null &&
                CreditProductPart.ScheduleTypeOfLoanRepayment.ID != 1) return true;
            return false;
        }

        /// <summary>
        /// Определяет доступность выполнения команды удаления отчёта
        /// </summary>
        private bool DeleteProductReport_CanClick() {
            // Report deletion needs both a selected report and edit or new mode.
            if (ProductReport == null || !IsEditOrNewObject)
                return false;
            return true;
        }

        /// <summary>
        /// Обработка команды добавления нового счета
        /// </summary>
        private void AddProductAccount_Click() {
            // Wraps a newly made product account, passing the edit mode and legal-person flag into
            // the view model.
            var debtAccountObject = new RProductAccountVM(RProductAccount.MakeNewAccount(Product), Product, IsEditOrNewObject, IsLegalPersonBankProduct);
            ProductAccountVMList.Add(debtAccountObject);
            SelectedProductAccount = debtAccountObject;
            // Subscribing here lets later type or currency edits on the new account reset the
            // registered types.
            debtAccountObject.PropertyChanged += RegisteredProductAccountVM_PropertyChanged;
        }

        /// <summary>
        /// Обработка команды удаления счёта
        /// </summary>
        private void DeleteProductAccount_Click() {
            // The account object is only flagged deleted, while its view model is removed from the
            // visible list.
            SelectedProductAccount.ProductAccount.Deleted = true;
            ProductAccountVMList.Remove(SelectedProductAccount);
            // The set of accounts has changed, so the registered account types are reset.
            RegisteredProductAccountTypes = null;
        }
    }
}
