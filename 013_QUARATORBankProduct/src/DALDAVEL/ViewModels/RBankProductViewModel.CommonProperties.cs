/*
 * Supplies the bound properties of a bank product view model: lookup lists for selectors, adapters
 * between nullable UI numbers and the product's agreement periods, and child view-model lists for
 * subordinate products, reports, accounts and card groups. Most lists are built on first get from
 * Product, shared collection pulls or enum dictionaries, and cached in backing fields. Where a
 * private setter exists, assigning null clears the cache and raises PropertyChanged, and the next
 * get rebuilds the list. Several getters branch on the person type of the product, and some lists
 * feed others: SubordinatesCategories drives ContractTermsList and SubordinatesCategory,
 * SubordinatesCategory filters SubordinatesProductsVMList, and ProductReport with
 * ProductReportVMList builds ReportSelectorOperationParameterList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;

using QUARATOR.Core;
using QUARATOR.Core.Exceptions;
using QUARATOR.Core.Metadata.Reflection;

using QUARATOR.Money;

using QUARATOR.AccountPlan;
using QUARATOR.AccountPlan.Helpers;
using QUARATOR.AccountPlan.Models;

using QUARATOR.TypeManager;
using QUARATOR.Business.TypeManager;
using QUARATOR.BankProduct.Product;
using QUARATOR.Common;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Collection;

namespace QUARATOR.BankProduct.DALDAVEL.ViewModels
{
    public partial class RBankProductViewModel
    {
        /// <summary>
        /// Sorted by Name. Only natural-person products load the collection; any other product
        /// caches an empty list, so the lookup is not repeated. There is no setter, so this list
        /// does not follow a later change of person type.
        /// </summary>
        public List<IStandardCollectionItem> TaxBonanzaList
        {
            get
            {
                if (objTaxBonanzaList == null)
                {
                    if (IsNaturalPersonBankProduct)
                    {
                        objTaxBonanzaList = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.TradeCreditManagementPeopleSchedule)
                            .OrderBy(entry => entry.Name).ToList();
                    }
                    else
                    {
                        objTaxBonanzaList = new List<IStandardCollectionItem>();
                    }
                }
                return objTaxBonanzaList;
            }
        }

        /// <summary>
        /// Holds every enum value as given by EnumUtility; unlike the other enum lists here,
        /// nothing is removed.
        /// </summary>
        public IDictionary<RSoldTypicalAgreeClassifier, string> SoldTypicalAgreeClassifierList
        {
            get
            {
                if (objSoldTypicalAgreeClassifierList == null)
                {
                    objSoldTypicalAgreeClassifierList = EnumUtility.GetDictionary<RSoldTypicalAgreeClassifier>();
                }
                return objSoldTypicalAgreeClassifierList;
            }
        }

        /// <summary>
        /// Built once and then filtered. None is always dropped. WiithoutContract is dropped when
        /// there is at least one subordinate category or the product is legal-person, and
        /// legal-person products also lose WithoutBalanceSheet and OnlineContractSigning. Example:
        /// a natural-person product with no categories keeps all three, while a legal-person
        /// product loses all three.
        /// </summary>
        public IDictionary<RContractTerms, string> ContractTermsList
        {
            get
            {
                if (objContractTermsList == null)
                {
                    objContractTermsList = EnumUtility.GetDictionary<RContractTerms>();
                    // по умолчанию устанавливается Начальное значение
                    objContractTermsList.Remove(RContractTerms.None);

                    // SubordinatesCategories can be null here, so it is checked before Count(); the
                    // list is only built once, so later changes to categories or person type need
                    // the private setter to reset it.
                    if ((SubordinatesCategories != null && SubordinatesCategories.Count() > 0) || IsLegalPersonBankProduct)
                    {
                        objContractTermsList.Remove(RContractTerms.WiithoutContract);
                    }
                    if (IsLegalPersonBankProduct)
                    {
                        objContractTermsList.Remove(RContractTerms.WithoutBalanceSheet);
                        objContractTermsList.Remove(RContractTerms.OnlineContractSigning);
                    }
                }
                return objContractTermsList;
            }
            // Assigning null makes the next get run the filtering again with the current
            // categories and person type.
            private set
            {
                objContractTermsList = value;
                RaisePropertyChanged(() => ContractTermsList);
            }
        }

        /// <summary>
        /// None is removed so it cannot be offered as a choice; the setter clears the cache in the
        /// same way as ContractTermsList.
        /// </summary>
        public IDictionary<RDifferentialPaymentMethod, string> DifferentialPaymentMethodList
        {
            get
            {
                if (objDifferentialPaymentMethodList == null)
                {
                    objDifferentialPaymentMethodList = EnumUtility.GetDictionary<RDifferentialPaymentMethod>();
                    // по умолчанию устанавливается Начальное значение
                    objDifferentialPaymentMethodList.Remove(RDifferentialPaymentMethod.None);
                }
                return objDifferentialPaymentMethodList;
            }
            private set
            {
                objDifferentialPaymentMethodList = value;
                RaisePropertyChanged(() => DifferentialPaymentMethodList);
            }
        }

        /// <summary>
        /// Taken from the shared standard Durations collection and ordered by ShortName.
        /// </summary>
        public List<IStandardCollectionItem> DurationUnitTypeList
        {
            get
            {
                if (objDurationUnitTypeList == null)
                {
                    objDurationUnitTypeList = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.Durations).OrderBy(entry => entry.ShortName).ToList();
                }
                return objDurationUnitTypeList;
            }
        }

        /// <summary>
        /// Taken from the bank product pull's own duration list rather than the standard
        /// collection, also ordered by ShortName.
        /// </summary>
        public List<IStandardCollectionItem> DurationUnitTypeWithSuffixList
        {
            get
            {
                if (objDurationUnitTypeWithSuffixList == null)
                {
                    objDurationUnitTypeWithSuffixList = RBankProductCollectionPull.AvailableDurationUnitTypeList.OrderBy(entry => entry.ShortName).ToList();
                }
                return objDurationUnitTypeWithSuffixList;
            }
        }

        #region IDeclarableAgreement

        /// <summary>
        /// A stored count of zero is shown as null, and null is stored back as zero, so an empty
        /// field and zero are the same state. Every non-null value is written to the minimal period
        /// unchanged, zero or negative included; a zero then reads back as null.
        /// </summary>
        [RValidateProperty]
        public decimal? AgreeDurationUnitMin
        {
            get
            {
                if (Product.MinimalPeriodOfAgree.PeriodUnitCount == 0)
                {
                    return null;
                }
                return Product.MinimalPeriodOfAgree.PeriodUnitCount;
            }
            set
            {
                if (!value.HasValue)
                {
                    Product.MinimalPeriodOfAgree.PeriodUnitCount = 0;
                }
                else if (value > 0 && value is decimal)
                {
                    Product.MinimalPeriodOfAgree.PeriodUnitCount = value.Value;
                }
                else
                {
                    Product.MinimalPeriodOfAgree.PeriodUnitCount = value.Value;
                }
                RaisePropertyChanged(() => AgreeDurationUnitMin);
            }
        }

        /// <summary>
        /// Mirrors AgreeDurationUnitMin on MaximalPeriodOfAgree, with the same zero/null mapping
        /// and the same handling of non-positive values.
        /// </summary>
        [RValidateProperty]
        public decimal? AgreeDurationUnitMax
        {
            get
            {
                if (Product.MaximalPeriodOfAgree.PeriodUnitCount == 0)
                {
                    return null;
                }
                return Product.MaximalPeriodOfAgree.PeriodUnitCount;
            }
            set
            {
                if (!value.HasValue)
                {
                    Product.MaximalPeriodOfAgree.PeriodUnitCount = 0;
                }
                else if (value > 0 && value is decimal)
                {
                    Product.MaximalPeriodOfAgree.PeriodUnitCount = value.Value;
                }
                else
                {
                    Product.MaximalPeriodOfAgree.PeriodUnitCount = value.Value;
                }
                RaisePropertyChanged(() => AgreeDurationUnitMax);
            }
        }

        /// <summary>
        /// Min and max share one unit. The setter writes it to both periods, but the getter reads
        /// only the maximal period, so a unit changed directly on MinimalPeriodOfAgree is not shown
        /// here.
        /// </summary>
        public RStandardCollectionItem AgreeDurationUnitType
        {
            get
            {
                return Product.MaximalPeriodOfAgree.PeriodUnitType;
            }
            set
            {
                Product.MaximalPeriodOfAgree.PeriodUnitType = value;
                Product.MinimalPeriodOfAgree.PeriodUnitType = value;
                RaisePropertyChanged(() => AgreeDurationUnitType);
            }
        }

        /// <summary>
        /// Passes the unit type of the change-multiplicity period straight through to the product.
        /// </summary>
        public RStandardCollectionItem AgreeMultiplicityOfChangesPeriodType
        {
            get
            {
                return Product.MultiplicityOfChangesAgreePeriod.PeriodUnitType;
            }
            set
            {
                Product.MultiplicityOfChangesAgreePeriod.PeriodUnitType = value;
                RaisePropertyChanged(() => AgreeMultiplicityOfChangesPeriodType);
            }
        }

        /// <summary>
        /// Uses the same zero/null mapping as the period bounds, but also keeps a validation error.
        /// Null or a positive value clears the error. Zero or a negative value is still stored, and
        /// an error is added saying the value must be greater than 0. Example: -3 is stored, reads
        /// back as -3 and is flagged; 0 is stored, reads back as null and is still flagged.
        /// </summary>
        public decimal? AgreeMultiplicityOfChangesPeriodUnits
        {
            get
            {
                if (Product.MultiplicityOfChangesAgreePeriod.PeriodUnitCount == 0)
                {
                    return null;
                }
                return Product.MultiplicityOfChangesAgreePeriod.PeriodUnitCount;
            }
            set
            {
                if (!value.HasValue)
                {
                    Product.MultiplicityOfChangesAgreePeriod.PeriodUnitCount = 0;
                    RemoveError("AgreeMultiplicityOfChangesPeriodUnits");
                }
                else if (value > 0 && value is decimal)
                {
                    Product.MultiplicityOfChangesAgreePeriod.PeriodUnitCount = value.Value;
                    RemoveError("AgreeMultiplicityOfChangesPeriodUnits");
                }
                else
                {
                    Product.MultiplicityOfChangesAgreePeriod.PeriodUnitCount = value.Value;
                    AddError("AgreeMultiplicityOfChangesPeriodUnits", "Значение должно быть больше 0");
                }
                RaisePropertyChanged(() => AgreeMultiplicityOfChangesPeriodUnits);
            }
        }

        #endregion

        #region SubordinatesProducts

        /// <summary>
        /// Read from the possible values of the product attribute "SubordinatesProductCategories"
        /// and sorted by Name. If the attribute or its possible values are null, null is returned
        /// and nothing is cached, so every get repeats the lookup and callers must handle null.
        /// </summary>
        public List<INamedValue> SubordinatesCategories
        {
            get
            {
                if (objSubordinatesCategories == null)
                {
                    IAttributeValue SubIitem = Product["SubordinatesProductCategories"];
                    if (SubIitem == null)
                    {
                        return objSubordinatesCategories;
                    }
                    var possValues = SubIitem.PossibleValues;
                    if (possValues == null)
                    {
                        return objSubordinatesCategories;
                    }
                    objSubordinatesCategories = possValues.OrderBy(entry => entry.Name).ToList();
                }
                return objSubordinatesCategories;
            }
            private set
            {
                objSubordinatesCategories = value;
                RaisePropertyChanged(() => SubordinatesCategories);
            }
        }

        /// <summary>
        /// When nothing is selected and categories exist, the first category becomes the selection.
        /// Assigning null therefore leads back to the first category on the next read.
        /// </summary>
        public INamedValue SubordinatesCategory
        {
            get
            {
                if (objSubordinatesCategory == null && SubordinatesCategories != null && SubordinatesCategories.Count() > 0)
                {
                    objSubordinatesCategory = SubordinatesCategories[0];
                }

                return objSubordinatesCategory;
            }
            set
            {
                this.objSubordinatesCategory = value;
                this.RaisePropertyChanged(() => SubordinatesCategory);
                // Clearing the product list forces it to be rebuilt and filtered by the newly
                // chosen category.
                this.SubordinatesProductsVMList = null;

            }
        }

        /// <summary>
        /// Each rebuild replaces Product.SubordinatedProductLinks with a new collection built from
        /// AvailableSubordinatesProductList, so reading this property after a category change also
        /// changes the product. Links are kept only when their category ID equals the selected
        /// category's Value. With no selection, nothing matches and the list is empty.
        /// </summary>
        public List<RSubordinatesProductsVM> SubordinatesProductsVMList
        {
            get
            {
                if (objSubordinatesProductsVMList == null)
                {
                    Product.SubordinatedProductLinks =
                      new RProductLinkCollection(
                          AvailableSubordinatesProductList.Select(
                              entry => entry as RProductLink
                          ));
                    objSubordinatesProductsVMList =
                        Product.SubordinatedProductLinks.Where(
                            entry => SubordinatesCategory != null ? entry.SubordinatedProductCategoryID == (decimal?)SubordinatesCategory.Value : false
                        ).Select(
                            entry => new RSubordinatesProductsVM(
                                    entry as RSubordinatesProductProxy,
                                    IsEditOrNewObject
                                )
                        ).OrderBy(
                            entry => entry.ProductLink.SubordinatedProductName
                        ).ToList();

                    // Subscribes each new item so its edits reach
                    // SubordinatesProductsVM_PropertyChanged. The setter removes these
                    // subscriptions when the list is replaced.
                    foreach (var el in objSubordinatesProductsVMList)
                    {
                        el.PropertyChanged += SubordinatesProductsVM_PropertyChanged;
                    }
                }
                return objSubordinatesProductsVMList;
            }
            private set
            {
                // Detaches the discarded items so they no longer call back into this view model.
                if (objSubordinatesProductsVMList != null)
                {
                    foreach (var el in objSubordinatesProductsVMList)
                    {
                        el.PropertyChanged -= SubordinatesProductsVM_PropertyChanged;
                    }
                }
                objSubordinatesProductsVMList = value;
                RaisePropertyChanged(() => SubordinatesProductsVMList);
            }
        }

        #endregion

        /// <summary>
        /// Moves the PropertyChanged subscription from the old report to the new one.
        /// </summary>
        public RProductReportVM ProductReport
        {
            get
            {
                return objProductReport;
            }
            set
            {
                if (objProductReport != null)
                {
                    objProductReport.PropertyChanged -= ProductReportVM_PropertyChanged;
                }
                objProductReport = value;
                if (objProductReport != null)
                {
                    objProductReport.PropertyChanged += ProductReportVM_PropertyChanged;
                }
                // The excluded-report parameter depends on the selected report's printing group,
                // so it is cleared for rebuilding.
                ReportSelectorOperationParameterList = null;
                RaisePropertyChanged(() => ProductReport);
            }
        }

        /// <summary>
        /// Wraps non-deleted product reports, ordered first by printing group ID and then by report
        /// name, so reports of one group sit together.
        /// </summary>
        public List<RProductReportVM> ProductReportVMList
        {
            get
            {
                if (objProductReportVMList == null)
                {
                    objProductReportVMList =
                        Product.ProductReportsCollection
                            .Where(entry => !entry.Deleted)
                                .Select(entry => new RProductReportVM(entry, IsEditOrNewObject, IsLegalPersonBankProduct))
                                    .OrderBy(entry => entry.PrintingGroup.ID)
                                        .ThenBy(entry => entry.ReportName).ToList();
                }
                return objProductReportVMList;
            }
            private set
            {
                objProductReportVMList = value;
                RaisePropertyChanged(() => ProductReportVMList);
            }
        }

        /// <summary>
        /// Plain flag. It is also set from IsShowGroupTypicalCardParams.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return bIsEnabled;
            }
            set
            {
                bIsEnabled = value;
                RaisePropertyChanged(() => IsEnabled);
            }
        }

        /// <summary>
        /// Looked up by a fixed operation ID on every get; the result is not cached.
        /// </summary>
        public ITypicalOperation ReportSelector
        {
            get
            {
                return RTypicalOperation.GetOperation(1152);
            }
        }

        /// <summary>
        /// Builds three parameters in this order: IsShowFilter set to 0, ReportTypes with the list
        /// chosen by person type, and ExceptReports.
        /// </summary>
        public RNamedNullableValueListBase ReportSelectorOperationParameterList
        {
            get
            {
                if (objReportSelectorOperationParameterList == null)
                {
                    objReportSelectorOperationParameterList = new RNamedNullableValueList();
                    var reportParam = new RNamedNullableValue("IsShowFilter", new NumberWrapper(0));
                    objReportSelectorOperationParameterList.Add(reportParam);
                    if (IsLegalPersonBankProduct)
                    {
                        reportParam = new RNamedNullableValue("ReportTypes", new StringWrapper("6,7"));
                        objReportSelectorOperationParameterList.Add(reportParam);
                    }
                    else
                    {
                        reportParam = new RNamedNullableValue("ReportTypes", new StringWrapper("1,3"));
                        objReportSelectorOperationParameterList.Add(reportParam);
                    }

                    // ExceptReports joins, with commas between them, the ShortNames of non-deleted
                    // reports that have a Report and share the selected report's printing group.
                    // Example: selected group 2, with A in group 2, B in group 3 and a deleted C
                    // in group 2, gives "A". With no selected report, the string is empty.
                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < ProductReportVMList.Count(); i++)
                    {
                        if (!ProductReportVMList[i].ProductReport.Deleted
                            && ProductReportVMList[i].ProductReport.Report != null
                                && ProductReport != null
                                   && ProductReport.PrintingGroup.ID == ProductReportVMList[i].PrintingGroup.ID)
                        {
                            if (sb.Length > 0)
                            {
                                sb.Append(",");
                            }
                            sb.Append(ProductReportVMList[i].ProductReport.Report.ShortName);
                        }
                    }
                    reportParam = new RNamedNullableValue("ExceptReports", sb.ToString());
                    objReportSelectorOperationParameterList.Add(reportParam);
                }
                return objReportSelectorOperationParameterList;
            }
            private set
            {
                objReportSelectorOperationParameterList = value;
                RaisePropertyChanged(() => ReportSelectorOperationParameterList);
            }
        }

        public bool IsShowGroupTypicalCardParams
        {
            get
            {
                return bIsShowGroupTypicalCardParams;
            }
            // Keeps IsEnabled as the inverse of this flag at each assignment. IsEnabled can still
            // be set on its own afterwards.
            private set
            {
                bIsShowGroupTypicalCardParams = value;
                if (bIsShowGroupTypicalCardParams)
                {
                    IsEnabled = false;
                }
                else
                {
                    IsEnabled = true;
                }
                RaisePropertyChanged(() => IsShowGroupTypicalCardParams);
            }
        }

        /// <summary>
        /// Runs only when the product has a group link collection; otherwise null is returned and
        /// nothing is cached. Reading this property changes the product, because every card group
        /// from the shared pull that is not already linked, as judged by Exist, is added to it.
        /// </summary>
        public List<RGroupCardParamLink> AvailableToLinkTipicalCardGroups
        {
            get
            {
                if (objAvailableToLinkTipicalCardGroups == null && Product.GroupCardParamLinkCollection != null)
                {
                    objAvailableToLinkTipicalCardGroups = Card.Model.Implementation.RCardGroupCollectionPull.AllCardGroups.Select(
                             entry => new RGroupCardParamLink(true, Product, entry, true)).ToList();
                    foreach (var item in objAvailableToLinkTipicalCardGroups)
                    {
                        if (!Product.GroupCardParamLinkCollection.Exist(item))
                        {
                            Product.GroupCardParamLinkCollection.Add(item);
                        }
                    }
                    // The cache is the product's whole link collection sorted by group name, so it
                    // also holds links that existed before this property was read.
                    objAvailableToLinkTipicalCardGroups =
                        Product.GroupCardParamLinkCollection.OrderBy(entry => entry.GroupTypicalCardParam.Name).ToList();
                }
                return objAvailableToLinkTipicalCardGroups;
            }
            private set
            {
                objAvailableToLinkTipicalCardGroups = value;
                RaisePropertyChanged(() => AvailableToLinkTipicalCardGroups);
            }
        }

        public RProductAccountVM SelectedProductAccount
        {
            get
            {
                // Defaults to the first account. Reading ProductAccountVMList here builds that
                // list if it does not exist yet.
                if (objSelectedProductAccount == null && ProductAccountVMList.Count() > 0)
                {
                    objSelectedProductAccount = ProductAccountVMList[0];
                }
                return objSelectedProductAccount;
            }
            set
            {
                objSelectedProductAccount = value;
                RaisePropertyChanged(() => SelectedProductAccount);
                // Also notifies IsAccountMainTabEnabled, so bindings to it are refreshed whenever
                // the selection changes.
                RaisePropertyChanged(() => IsAccountMainTabEnabled);
            }
        }

        /// <summary>
        /// An observable collection of non-deleted accounts ordered by AccountTypeName. It has no
        /// setter, so it is built once for each view model instance.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<RProductAccountVM> ProductAccountVMList
        {
            get
            {
                if (objProductAccountVMList == null)
                {
                    objProductAccountVMList =
                        new System.Collections.ObjectModel.ObservableCollection<RProductAccountVM>(
                            Product.AccountCollection
                                .Where(entry => !entry.Deleted).Select(
                                    entry => new RProductAccountVM(entry, Product, IsEditOrNewObject, IsLegalPersonBankProduct))
                                .OrderBy(entry => entry.AccountTypeName).ToList()
                        );
                }
                return objProductAccountVMList;
            }
        }

        #region Account Main Tab

        public List<RAccountingPlanAccount> AccountIICollection
        {
            get
            {
                // Chooses the shared legal-person or natural-person account collection once, by
                // person type.
                if (objAccountIICollection == null)
                {
                    if (IsLegalPersonBankProduct)
                    {
                        objAccountIICollection = RBankProductCollectionPull.LegalAccountIICollection;
                    }
                    else
                    {
                        objAccountIICollection = RBankProductCollectionPull.NaturalAccountIICollection;
                    }
                }
                return objAccountIICollection;
            }
        }

        public bool IsAccountMainTabEnabled
        {
            get
            {
                // Always true. It is raised from the SelectedProductAccount setter.
                return true;
            }
        }

        public List<IStandardCollectionItem> AccountCBClassifierList
        {
            get
            {
                // Taken from the standard CB classifier collection and ordered by ShortName.
                if (objAccountCBClassifierList == null)
                {
                    objAccountCBClassifierList = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.CBClassifiers)
                                                    .OrderBy(entry => entry.ShortName).ToList();
                }
                return objAccountCBClassifierList;
            }
        }

        #endregion

        /// <summary>
        /// Evaluated on every get. The result is true only when the attribute's value is a decimal
        /// greater than zero. A missing attribute, a null value, a value boxed as another type such
        /// as int, or a value of zero or less gives false.
        /// </summary>
        public bool IsSubordinateProductCategory
        {
            get
            {
                object subCatObj = this.Product["IsSubordinateProductCategory"] != null ? this.Product["IsSubordinateProductCategory"].Value : null;
                decimal? subCatInt = subCatObj as decimal?;
                if (subCatInt != null && subCatInt > 0)
                {
                    return true;
                }
                return false;
            }

        }

        public RCreditProductPart CreditProductPart
        {
            get
            {
                // Cached only once the product returns a non-null credit part, so the handler is
                // attached a single time. While the credit part is null, every get repeats the
                // lookup.
                if (objCreditProductPart == null)
                {
                    objCreditProductPart = Product.CreditProductPart;
                    if (objCreditProductPart != null)
                    {
                        objCreditProductPart.PropertyChanged += CreditProduct_PropertyChanged;
                    }
                }
                return objCreditProductPart;
            }
        }

        public IDictionary<RMethodOfCreditTypes, string> PosibleCreditMethods
        {
            get
            {
                // Stays null while there is no credit part; otherwise every method except None is
                // offered.
                if (objPosibleCreditMethods == null && CreditProductPart != null)
                {
                    objPosibleCreditMethods = EnumUtility.GetDictionary<RMethodOfCreditTypes>();
                    objPosibleCreditMethods.Remove(RMethodOfCreditTypes.None);
                }
                return objPosibleCreditMethods;
            }

        }

        public IDictionary<RCreditRestrictionsTypes, string> PosibleCreditSumRestrictions
        {
            get
            {
                // Keeps every restriction value, None included.
                if (objPosibleCreditSumRestrictions == null)
                {
                    objPosibleCreditSumRestrictions = EnumUtility.GetDictionary<RCreditRestrictionsTypes>();
                }
                return objPosibleCreditSumRestrictions;
            }

        }
    }
}
