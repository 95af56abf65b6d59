/*
 * Exposes deposit, renewal, insurance and nominal-account settings of the wrapped Product as
 * bindable properties, builds lookup lists on first read and caches them in backing fields,
 * validates single property values, and keeps display lists in step with child collections. The
 * properties convert between UI-friendly shapes and stored values: a nullable number over a zero
 * value, booleans over two-value enums, and a full list over soft-deleted rows. VirtCheckValue
 * adds cross-field checks on top of the base validation, mostly comparing a minimum against its
 * maximum. The collection handlers copy non-deleted items into filtered lists and follow each
 * item's Deleted flag, so toggling that flag moves the item in or out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.BankProduct.Product;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Money;
using QUARATOR.ViewModel.Core;
using QUARATOR.Reference.Management.Banks.Banking;
using QUARATOR.ProductGroup.Product;
using QUARATOR.ReportSelector.ClientSettings;
using QUARATOR.Collection;
using QUARATOR.Core.Metadata.Printing;
using QUARATOR.Core.Metadata.Reflection;

using QUARATOR.Business.AccountPlan;
using QUARATOR.Business.Core;
using QUARATOR.Business.Money.ViewModel;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Types;
using QUARATOR.Legal.Business;
using QUARATOR.BankAuthorizationActivity.BPAct;
using QUARATOR.BankAuthorizationActivity.BPAct.ViewModel;
using QUARATOR.BankAuthorizationActivity.BPCtL.Customer;
using QUARATOR.BankAuthorizationActivity.BPCtL.Customer.ViewModel;
using QUARATOR.BankAuthorizationActivity.Backing;
using QUARATOR.BankAuthorizationActivity.Backing.ViewModel;
using QUARATOR.ViewModel.NominalAccount;
using QUARATOR.AccountPlan;
using System.Collections.Specialized;
using QUARATOR.Financial;
using QUARATOR.ForeignProduct.Product;
using QUARATOR.Shared.ClientSettings;
using QUARATOR.Core.Modularity;
using QUARATOR.Citizenship.Reference.ViewModel;
using QUARATOR.Economics.Reference.ViewModel;
using QUARATOR.Financial.Reference.ViewModel;
using QUARATOR.Tallerio.UBPerationActivity;
using QUARATOR.BankProduct.AccountOperation;

using QUARATOR.Utility.Collection;
using QUARATOR.Utility.Special;
using QUARATOR.Reference.Management.Banks.Economics;
using QUARATOR.RelationshipManagement.Social.Person;
using QUARATOR.User.Administration;
using QUARATOR.User.Administration.ViewModel;
using QUARATOR.BankProduct.JournalOperations.Xaml;
using QUARATOR.DataExport.OperationExport.Print;
using QUARATOR.Shared.Operation;

using QUARATOR.Core.Indicator;
using QUARATOR.DataExport.OperationExport.Print.Common.Orders;
using QUARATOR.BankProduct.AccountOperation.Common;
using QUARATOR.Legal.ClientSettings;
using QUARATOR.Club.Administration;

namespace QUARATOR.BankProduct.DALDAVEL.ViewModels
{
    /// <summary>
    /// вью-модель продукта
    /// </summary>
    public partial class RBankProductViewModel : RBaseEditablePhaseViewModel
    {
        #region свойства

        /// <summary>
        /// часть продукта - депозитирование
        /// </summary>
        [RValidateProperty()]
        public decimal? InterestCapitalizationPeriodUnitCount
        {
            get
            {
                // A stored 0 means no capitalization period (the validation message gives 0 as
                // "absent"), so it is shown as an empty field. For example, stored 0 reads as
                // null, stored 3 reads as 3, and a product without a deposit part also reads as
                // null.
                if ((Product.DepositProductPart != null)
                 && (Product.DepositProductPart.InterestCapitalizationPeriodUnitCount == 0)
                 && (Product.DepositProductPart.InterestCapitalizationPeriodUnitCount != null))
                {
                    return null;
                }
                else
                {
                    return (Product.DepositProductPart != null) ? Product.DepositProductPart.InterestCapitalizationPeriodUnitCount : null;
                }
            }
            set
            {
                // This is the reverse of the getter: clearing the field stores 0, so null and 0
                // round-trip to the same stored value.
                if (value == null)
                {
                    Product.DepositProductPart.InterestCapitalizationPeriodUnitCount = 0;
                }
                else
                {
                    Product.DepositProductPart.InterestCapitalizationPeriodUnitCount = value.Value;
                }
                NotifyPropertyChanged(() => InterestCapitalizationPeriodUnitCount);
            }
        }

        /// <summary>
        /// признак - возможно ли изменение даты подписания СБО в момент продления
        /// </summary>
        public bool IsChangeAgreeEffectiveDateWithRenew
        {
            // Any value other than Change, including values outside the two written by the
            // setter, reads as false.
            get => (Product.ProlongationAgreeEffectiveDate == RProlongationAgreeEffectiveDate.Change);

            // Only Change or DoNotChange is ever written, so after any set the getter's comparison
            // reflects exactly the last value assigned.
            set
            {
                if (value)
                {
                    Product.ProlongationAgreeEffectiveDate = RProlongationAgreeEffectiveDate.Change;
                }
                else
                {
                    Product.ProlongationAgreeEffectiveDate = RProlongationAgreeEffectiveDate.DoNotChange;
                }
                NotifyPropertyChanged(() => IsChangeAgreeEffectiveDateWithRenew);
            }
        }

        /// <summary>
        /// признак сохранения номера СБО при продлении
        /// </summary>
        public bool IsSaveOldAgreeNumberWithRenew
        {
            // Any stored value other than Yes, including one this setter never writes, reads as
            // false.
            get => (Product.RenewalAgreeSaveOldNumber == RRenewalAgreeSaveOldNumber.Yes);

            set
            {
                if (value)
                {
                    // True maps to Yes and false to No. The property change is raised after the
                    // write so bindings re-read the new value.
                    Product.RenewalAgreeSaveOldNumber = RRenewalAgreeSaveOldNumber.Yes;
                }
                else
                {
                    Product.RenewalAgreeSaveOldNumber = RRenewalAgreeSaveOldNumber.No;
                }
                NotifyPropertyChanged(() => IsSaveOldAgreeNumberWithRenew);
            }
        }

        /// <summary>
        /// признак сохранения номера СБО основного продукта при продлении
        /// </summary>
        public bool IsSaveOldMainAgreeNumberWithRenew
        {
            // This follows the same pattern as IsSaveOldAgreeNumberWithRenew, but is backed by
            // RenewalAgreeSaveOldAccount instead.
            get => (Product.RenewalAgreeSaveOldAccount == RRenewalAgreeSaveOldAccount.Yes);

            set
            {
                if (value)
                {
                    Product.RenewalAgreeSaveOldAccount = RRenewalAgreeSaveOldAccount.Yes;
                }
                else
                {
                    Product.RenewalAgreeSaveOldAccount = RRenewalAgreeSaveOldAccount.No;
                }
                NotifyPropertyChanged(() => IsSaveOldMainAgreeNumberWithRenew);
            }
        }

        /// <summary>
        /// типы заполнения очереди погашения процентов
        /// </summary>
        public List<IStandardCollectionItem> InterestPaymentOrderTypeList
        {
            get
            {
                // The list is built on the first read and then reused, so later changes to the
                // standard collection are not seen. The filter keeps only entries whose ID equals
                // ExplicitlySpecifiedType, sorted by ShortName.
                return objInterestPaymentOrderTypeList ?? (objInterestPaymentOrderTypeList = RStandardCollectionPull.
                    GetStandardCollection(RStandardCollectionTypes.FillingQueueRepaymentInterestType).
                    Where(entry => entry.ID == (int)RFillingQueueRepaymentInterestType.ExplicitlySpecifiedType).
                    OrderBy(entry => entry.ShortName).ToList());
            }
        }

        /// <summary>
        /// способ начала периода
        /// </summary>
        public List<IStandardCollectionItem> InterestPaymentPeriodStartMethodEventList
        {
            get
            {
                // Each entry's ShortName must be the integer text of an RPeriodStartingEventType
                // value. int.Parse throws on any other text, and because the list is cached only
                // on success, a failed build is tried again on the next read.
                return objInterestPaymentPeriodStartMethodEventList ?? (objInterestPaymentPeriodStartMethodEventList = RBankProductCollectionPull.StartPeriodMethodList.
                    Where(entry => BitUtility.BitGet((RPeriodStartingEventType)int.Parse(entry.ShortName), RPeriodStartingEventType.ByDate)).
                    OrderBy(entry => entry.Name).ToList());// выбираем только значения, которые начинают период по известной дате
            }
        }

        /// <summary>
        /// список методов корректирования даты 
        /// </summary>
        public IDictionary<RDateCorrectionMethods, string> InterestDateCorrectionMethodList
        {
            get
            {
                if (objInterestDateCorrectionMethodList == null)
                {
                    // The dictionary is built once with every RDateCorrectionMethods value, and
                    // FormationOfPayments is then taken out, so that value can never be offered
                    // for interest dates.
                    objInterestDateCorrectionMethodList = EnumUtility.GetDictionary<RDateCorrectionMethods>();
                    objInterestDateCorrectionMethodList.Remove(RDateCorrectionMethods.FormationOfPayments);
                }
                return objInterestDateCorrectionMethodList;
            }
        }

        /// <summary>
        /// часть продукта - страхование
        /// </summary>
        public REnsuringProductPart EnsuringProductPart
        {
            get
            {
                if (objEnsuringProductPart == null)
                {
                    // The product's insurance part is cached and subscribed to only once. If the
                    // product has none, nothing is cached and the lookup is repeated on each read
                    // until a part exists.
                    objEnsuringProductPart = Product.EnsuringProductPart;
                    if (objEnsuringProductPart != null)
                    {
                        objEnsuringProductPart.PropertyChanged += EnsuringProductPart_PropertyChanged;
                    }
                }
                return objEnsuringProductPart;
            }
        }

        /// <summary>
        /// типы страхования (страхование заемщика или страхование имущества или страхование заемщика и имущества)
        /// </summary>
        public List<IStandardCollectionItem> PossibilityTypesOfEnsuringList
        {
            get
            {
                // Only entries of the yes/no/refusal collection whose ID equals
                // PossibleWithoutRestrictions are kept. The result is sorted by Name and cached
                // after the first read.
                return objPossibilityTypesOfEnsuringList ?? (objPossibilityTypesOfEnsuringList = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.YesNoRefusal).
                    Where(entry => entry.ID == (int)RPossibilityTypesOfEnsuring.PossibleWithoutRestrictions).
                    OrderBy(entry => entry.Name).ToList());
            }
        }

        /// <summary>
        /// доступные потребности от страхования
        /// </summary>
        public List<IStandardCollectionItem> AvailableEnsuringQualityList
        {
            get
            {
                // The user-defined collection of insurance needs is sorted by Name and cached, so
                // edits to that collection after the first read are not reflected.
                return objAvailableEnsuringQualityList ?? (objAvailableEnsuringQualityList = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.AvailableNeedsFromEnsuring).
                                                            OrderBy(entry => entry.Name).ToList());
            }
        }

        /// <summary>
        /// набор выбранных-невыбранных документов-пояснений ответственного
        /// </summary>
        public List<RProductNominalAccountDocumentType> ProductNominalAccountDocumentTypeCollection
        {
            get
            {
                // The list is built only for a nominal-account product that already has a document
                // collection. Otherwise the getter returns the backing field unchanged, which is
                // null until something assigns it.
                if ((objProductNominalAccountDocumentTypeCollection == null) && Product.IsNominalAccount && (Product.ProductNominalAccountDocumentTypeCollection != null))
                {
                    objProductNominalAccountDocumentTypeCollection = new List<RProductNominalAccountDocumentType>();
                    List<RProductNominalAccountDocumentType> objProductNominalAccountDocumentTypeCollectionTemp;
                    //добавление в набор ранее невыбранных документов
                    foreach (IMetadataType objItem in RProductNominalAccountDocuments.AllNominalAccountDocumentTypes)
                    {
                        // The product's rows for this document type are matched by type ID. If
                        // there are several, only the first one is used.
                        objProductNominalAccountDocumentTypeCollectionTemp = Product.ProductNominalAccountDocumentTypeCollection.Where(p => p.DocumentType.ID == objItem.ID).ToList();

                        RProductNominalAccountDocumentType objProductNominalAccountDocumentType;
                        // Every known document type gets a row, so the UI can show unselected
                        // types too. A missing type gets a new row flagged New and Deleted, and
                        // that row is added to the product's own collection, which means this
                        // getter changes the product.
                        if (objProductNominalAccountDocumentTypeCollectionTemp.Count == 0)
                        {
                            // The flag is read while the list is still being built, so it comes
                            // from the first row added so far. For the first type it is false
                            // because the list is still empty.
                            objProductNominalAccountDocumentType = new RProductNominalAccountDocumentType(Product, objItem, IsOnlyOneBeneficiaryDocument);
                            objProductNominalAccountDocumentType.Deleted = true;
                            objProductNominalAccountDocumentType.New = true;
                            Product.ProductNominalAccountDocumentTypeCollection.Add(objProductNominalAccountDocumentType);
                        }
                        else
                        {
                            objProductNominalAccountDocumentType = objProductNominalAccountDocumentTypeCollectionTemp[0];
                        }
                        objProductNominalAccountDocumentTypeCollection.Add(objProductNominalAccountDocumentType);
                    }
                    // Sorting happens after all rows are collected. For example, with known types
                    // C, A, B where the product has only B, rows for C and A are created as
                    // deleted, and the result is A, B, C.
                    objProductNominalAccountDocumentTypeCollection = objProductNominalAccountDocumentTypeCollection.OrderBy(entry => entry.DocumentType.Name).ToList();
                }
                return objProductNominalAccountDocumentTypeCollection;
            }
            // IsOnlyOneBeneficiaryDocument is derived from this list, so replacing the list raises
            // a change for both properties.
            private set
            {
                objProductNominalAccountDocumentTypeCollection = value;
                RaisePropertyChanged(() => IsOnlyOneBeneficiaryDocument);
                RaisePropertyChanged(() => ProductNominalAccountDocumentTypeCollection);
            }
        }

        /// <summary>
        /// маркер документа, являющегося объектом-пояснением ответственного
        /// </summary>
        public bool IsOnlyOneBeneficiaryDocument
        {
            get
            {
                // The flag is taken from the first row of the name-sorted list. The setter keeps
                // every row equal, so this row stands for all of them. An empty or missing list
                // reads as false.
                return (ProductNominalAccountDocumentTypeCollection != null) && (ProductNominalAccountDocumentTypeCollection.Count() > 0) && ProductNominalAccountDocumentTypeCollection[0].OnlyOneDocument;
            }
            // The value is written to every row, including rows marked Deleted, so rows that are
            // selected later already carry it. The change is raised even when the list is null and
            // nothing was written.
            set
            {
                if (ProductNominalAccountDocumentTypeCollection != null)
                {
                    foreach (RProductNominalAccountDocumentType item in ProductNominalAccountDocumentTypeCollection)
                    {
                        item.OnlyOneDocument = value;
                    }
                }
                RaisePropertyChanged(() => IsOnlyOneBeneficiaryDocument);
            }
        }

        #endregion

        /// <summary>
        /// проверка корректности входных данных
        /// </summary>
        /// <param name="propName">имя свойства</param>
        /// <param name="propValue">значение свойства</param>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            // The base class errors come first and checks are added to them. string.Compare with
            // true matches property names regardless of case, and at most one branch runs per
            // call.
            IErrorCollection objErrorCollection = base.VirtCheckValue(propName, propValue);
            if (string.Compare(propName, "MinExtraInpaymentsAmount", true) == 0)
            {
                // The "as decimal?" cast gives null for null and for any boxed type other than
                // decimal, and in that case the check is skipped.
                decimal? objMinAmount = propValue as decimal?;
                if (objMinAmount != null)
                {
                    // The new minimum is compared with the maximum already stored. For example, a
                    // minimum of 500 against a stored maximum of 100 is reported, while a missing
                    // maximum leaves any minimum accepted.
                    if ((MaxExtraInpaymentsAmount != null) && (objMinAmount > MaxExtraInpaymentsAmount))
                    {
                        objErrorCollection.Add(new RError("TEXT", "Минимальный размер дополнительного взноса не должен превышать максимальный"));
                    }
                }
            }
            else if (string.Compare(propName, "MaxExtraInpaymentsAmount", true) == 0)
            {
                // This mirrors the minimum check from the other side and uses the same message, so
                // either edit reports the same conflict.
                decimal? objMaxAmount = propValue as decimal?;
                if (objMaxAmount != null)
                {
                    if (MinExtraInpaymentsAmount != null)
                    {
                        if (objMaxAmount < MinExtraInpaymentsAmount)
                        {
                            objErrorCollection.Add(new RError("TEXT", "Минимальный размер дополнительного взноса не должен превышать максимальный"));
                        }
                    }
                }
            }
            else if (string.Compare(propName, "InterestIssuanceDays", true) == 0)
            {
                decimal? objInterestIssuanceDays = propValue as decimal?;
                // Comparisons with a null value are false, so an empty value passes. Values from 0
                // to 99999 inclusive are accepted; for example, -1 and 100000 are both reported.
                if ((objInterestIssuanceDays < 0) || (objInterestIssuanceDays > 99999))
                {
                    objErrorCollection.Add(new RError("TEXT", @"Срок возможной выдачи процентов должен быть в диапазоне от 1 до 99999"));
                }
            }
            else if (string.Compare(propName, "InterestCapitalizationPeriodUnitCount", true) == 0)
            {
                decimal? objPeriodAmount = propValue as decimal?;
                // Only negative values are rejected here, and null passes. Zero is allowed because
                // it means no capitalization period, as the property's getter treats it.
                if (objPeriodAmount < 0)
                {
                    objErrorCollection.Add(new RError("TEXT", "Период капитализации процентов должен быть в диапазоне от 0 (отсутствует) до 999999"));
                }
            }
            else if (string.Compare(propName, "SelectedDebtAccount", true) == 0)
            {
                RProductAccountShortVM objAccount = propValue as RProductAccountShortVM;
                // The check applies only to a credit part that is not a credit line. A missing
                // account and an account whose type equals RAccountType.Empty both count as not
                // selected.
                if ((CreditProductPart != null) && (!CreditProductPart.IsCreditLine) && ((objAccount == null) || objAccount.AccountType.Equals(RAccountType.Empty)))
                {
                    objErrorCollection.Add(new RError("TEXT", @"Не выбран счет учета ссудной задолженности"));
                }
            }
            else if (string.Compare(propName, "SelectedOverdueDebtAccount", true) == 0)
            {
                RProductAccountShortVM objAccount = propValue as RProductAccountShortVM;
                if ((CreditProductPart != null) && (!CreditProductPart.IsCreditLine) && ((objAccount == null) || objAccount.AccountType.Equals(RAccountType.Empty)))
                {
                    // For legal-person products a missing overdue-debt account is only a warning,
                    // while other products get an error.
                    if (IsLegalPersonBankProduct)
                    {
                        objErrorCollection.Add(new RWarning("TEXT", @"Не выбран счет учета просроченной ссудной задолженности"));
                    }
                    else
                    {
                        objErrorCollection.Add(new RError("TEXT", @"Не выбран счет учета просроченной ссудной задолженности"));
                    }
                }
            }
            else if (string.Compare(propName, "AgreeDurationUnitMin", true) == 0)
            {
                // This check reads the current property values rather than propValue. The order of
                // the two checks matters: the min-greater-than-max comparison runs only after the
                // negative check has passed.
                if (AgreeDurationUnitMin < 0)
                {
                    objErrorCollection.Add(new RError("TEXT", @"Значение должно быть больше 0"));
                }
                else
                {
                    if (AgreeDurationUnitMin > AgreeDurationUnitMax)
                    {
                        objErrorCollection.Add(new RError("TEXT", @"Некорректный период"));
                    }
                }
            }
            else if (string.Compare(propName, "AgreeDurationUnitMax", true) == 0)
            {
                // The same min-greater-than-max comparison is repeated here, so a conflict is
                // flagged whichever of the two bounds is edited.
                if (AgreeDurationUnitMax < 0)
                {
                    objErrorCollection.Add(new RError("TEXT", @"Значение должно быть больше 0"));
                }
                else
                {
                    if (AgreeDurationUnitMin > AgreeDurationUnitMax)
                    {
                        objErrorCollection.Add(new RError("TEXT", @"Некорректный период"));
                    }
                }
            }
            else if (string.Compare(propName, "MinBankGuaranteesAmount", true) == 0)
            {
                // Like the duration checks, this reads the stored property values instead of
                // propValue.
                if (MinBankGuaranteesAmount < 0)
                {
                    objErrorCollection.Add(new RError("TEXT", @"Минимальная сумма банковской гарантии должна быть >= 0"));
                }
                else
                {
                    // Zero counts as unset, so the pair is compared only when both amounts are
                    // positive. For example, 100 and 0 pass, while 100 and 100 are reported
                    // because equal bounds are rejected by the >= check.
                    if ((MinBankGuaranteesAmount > 0) && (MaxBankGuaranteesAmount > 0))
                    {
                        if (MinBankGuaranteesAmount >= MaxBankGuaranteesAmount)
                        {
                            objErrorCollection.Add(new RError("TEXT", @"Минимальная сумма банковской гарантии должна быть меньше максимальной"));
                        }
                    }
                }
            }
            else if (string.Compare(propName, "MaxBankGuaranteesAmount", true) == 0)
            {
                if (MaxBankGuaranteesAmount < 0)
                {
                    objErrorCollection.Add(new RError("TEXT", @"Максимальная сумма банковской гарантии должна быть >= 0"));
                }
                else
                {
                    // The rule is the same as for the minimum, but the message is worded from the
                    // maximum's side.
                    if ((MinBankGuaranteesAmount > 0) && (MaxBankGuaranteesAmount > 0))
                    {
                        if (MinBankGuaranteesAmount >= MaxBankGuaranteesAmount)
                        {
                            objErrorCollection.Add(new RError("TEXT", @"Максимальная сумма банковской гарантии должна быть больше минимальной"));
                        }
                    }
                }
            }
            // Errors and warnings go back in one collection, including the base class entries
            // gathered at the start.
            return objErrorCollection;
        }

        private void ConditionsForMOPCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // New items are mirrored into ConditionsForMOPList and watched only if they are not
            // marked Deleted. The foreach cast throws if the collection raises an item of any
            // other type.
            if (e.NewItems != null)
            {
                foreach (RConditionsForMOP objItem in e.NewItems)
                {
                    if (!objItem.Deleted)
                    {
                        ConditionsForMOPList.Add(objItem);
                        objItem.PropertyChanged += ConditionsForMOPCollectionItem_CollectionChanged;
                    }
                }
            }

            // Removed items are taken out of the display list and unsubscribed, so the view model
            // no longer reacts to them.
            if (e.OldItems != null)
            {
                foreach (RConditionsForMOP objItem in e.OldItems)
                {
                    ConditionsForMOPList.Remove(objItem);
                    objItem.PropertyChanged -= ConditionsForMOPCollectionItem_CollectionChanged;
                }
            }
        }

        private void ConditionsForMOPCollectionItem_CollectionChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of Deleted matters. Marking an item deleted hides it, and clearing the
            // flag appends it again at the end of the list, so its position may differ from the
            // source collection.
            if (e.PropertyName == "Deleted")
            {
                RConditionsForMOP objItem = sender as RConditionsForMOP;
                if (objItem != null)
                {
                    if (objItem.Deleted)
                    {
                        ConditionsForMOPList.Remove(objItem);
                    }
                    else
                    {
                        ConditionsForMOPList.Add(objItem);
                    }
                }
            }
        }

        private void PeriodOfRepaymentCreditList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // This works the same way as the conditions handler: non-deleted new items go into
            // PeriodOfRepaymentCreditsList and are watched for a change of Deleted.
            if (e.NewItems != null)
            {
                foreach (RPeriodOfRepaymentCredits objItem in e.NewItems)
                {
                    if (!objItem.Deleted)
                    {
                        PeriodOfRepaymentCreditsList.Add(objItem);
                        objItem.PropertyChanged += PeriodOfRepaymentCreditListItem_CollectionChanged;
                    }
                }
            }

            // Removed repayment periods are dropped from the list and unsubscribed.
            if (e.OldItems != null)
            {
                foreach (RPeriodOfRepaymentCredits objItem in e.OldItems)
                {
                    PeriodOfRepaymentCreditsList.Remove(objItem);
                    objItem.PropertyChanged -= PeriodOfRepaymentCreditListItem_CollectionChanged;
                }
            }
        }

        private void PeriodOfRepaymentCreditListItem_CollectionChanged(object sender, PropertyChangedEventArgs e)
        {
            // Toggling Deleted on a watched repayment period removes it from the list or appends
            // it again.
            if (e.PropertyName == "Deleted")
            {
                RPeriodOfRepaymentCredits objItem = sender as RPeriodOfRepaymentCredits;
                if (objItem != null)
                {
                    if (objItem.Deleted)
                    {
                        PeriodOfRepaymentCreditsList.Remove(objItem);
                    }
                    else
                    {
                        PeriodOfRepaymentCreditsList.Add(objItem);
                    }
                }
            }
        }

        private void SelectedOverdueDebtAccount_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The selection is cleared on any Deleted notification from the selected account,
            // whatever value the flag changed to.
            if (e.PropertyName == "Deleted")
            {
                SelectedOverdueDebtAccount = null;
            }
        }

        private void SelectedDebtAccount_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any Deleted notification from the selected debt account clears the selection.
            if (e.PropertyName == "Deleted")
            {
                SelectedDebtAccount = null;
            }
        }

        private void SelectedDebtInterestAccount_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any Deleted notification from the selected interest-debt account clears the
            // selection.
            if (e.PropertyName == "Deleted")
            {
                SelectedDebtInterestAccount = null;
            }
        }

        private void SelectedDebtFeeAccount_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any Deleted notification from the selected fee-debt account clears the selection.
            if (e.PropertyName == "Deleted")
            {
                SelectedDebtFeeAccount = null;
            }
        }

        private void ProductReportVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // When the report's printing group changes, ReportSelectorOperationParameterList is
            // set to null, so parameters chosen for the previous group are not kept.
            if (e.PropertyName == "PrintingGroup")
            {
                ReportSelectorOperationParameterList = null;
            }
        }
    }
}
