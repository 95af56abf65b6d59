/*
 * Keeps lazily built lists of bank product reference data in static fields: duration unit types,
 * period start methods, second-order accounts split by their IsJuridical and IsPhisical flags,
 * schemas and product groups. Each property builds its list on the first read and then returns
 * that same instance. Every caller therefore shares the list, and a change made through one
 * reference is seen by all. The two account properties also insert one group header row per
 * analytic group. RProductGroupCollection loads groups through its read-collection attribute and
 * adds a lookup by ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using QUARATOR.Facilities;
using QUARATOR.Core.Logging;
using QUARATOR.Core.RPC;
using QUARATOR.Common.Services;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.RPC.Server;
using QUARATOR.Facilities.Security.AccessManagement.Services;
using QUARATOR.AccountPlan.Models;
using System.Transactions;
using QUARATOR.Collection;
using QUARATOR.Query;
using QUARATOR.Money;
using QUARATOR.AccountPlan;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Facilities.Documents;
using QUARATOR.CommonDictionaries;
using QUARATOR.BankProduct.Product.Services;
using QUARATOR.Business.Core;
using QUARATOR.TypeManager;
using QUARATOR.Common.ViewFactoryFilters;

namespace QUARATOR.BankProduct.Product
{
	public static class RBankProductCollectionPull
    {
        #region Поля класса

        /// <summary>
        /// Each backing cache stays null until its property is first read, and nothing here resets
        /// it.
        /// </summary>
        private static RStandardCollection objAvailableDurationUnitTypeList;
        private static List<IStandardCollectionItem> objStartPeriodMethodList;
        private static List<RAccountingPlanAccount> objNaturalAccountIICollection;
        private static List<RAccountingPlanAccount> objLegalAccountIICollection;
        private static RSchemaCollection objSchemas;
        private static RProductGroupCollection objBankProductGroupList;

        #endregion

        #region Свойства

        /// <summary>
        /// Filled from RPeriodType_GetAvailListService on the first access only.
        /// </summary>
        public static RStandardCollection AvailableDurationUnitTypeList
        {
            get
            {
                if (objAvailableDurationUnitTypeList == null)
                {
                    objAvailableDurationUnitTypeList = new RStandardCollection();
                    RPeriodType_GetAvailListService Service = new RPeriodType_GetAvailListService();
                    objAvailableDurationUnitTypeList.Load(Service);
                }

                return objAvailableDurationUnitTypeList;
            }
        }

        public static List<IStandardCollectionItem> StartPeriodMethodList
        {
            get
            {
                if (objStartPeriodMethodList == null)
                {
                    // Standard start methods come first and the repeated-period methods from the
                    // user collection follow, each in the order its source returns them.
                    objStartPeriodMethodList = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.PERIOD_START_METHOD).ToList();
                    objStartPeriodMethodList.AddRange(RUserCollectionPull.GetUserCollection(RUserCollectionTypes.REPEATED_PERIOD_START_METHODS));
                }

                return objStartPeriodMethodList;
            }
        }

        public static List<RAccountingPlanAccount> LegalAccountIICollection
        {
            get
            {
                if (objLegalAccountIICollection == null)
                {
                    // Keeps only accounts flagged IsJuridical and sorts them by
                    // AccountNumberAndName, so each group header lands before the first account of
                    // its group in that order.
                    objLegalAccountIICollection = RAccountingPlanAccount.AccountIICollection
                        .Where(entry => entry.IsJuridical).ToList();

                    objLegalAccountIICollection = objLegalAccountIICollection
                        .OrderBy(entry => entry.AccountNumberAndName).ToList();

                List<IStandardCollectionItem> TmpCollection = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.R_ACC_ANALYTIC_GROUP).ToList();

                // For every analytic group, a header pseudo-account goes just before the first
                // account whose TermsGroup equals that group; the break allows one header per
                // group, and groups with no account get none. Example: groups 7 and 3 over sorted
                // [A(7), B(7), C(3)] give [H-7, A, B, H-3, C] whichever group is handled first.
                foreach (IStandardCollectionItem TmpGroup in TmpCollection)
                    {
                        for (int i = 0; i < objLegalAccountIICollection.Count(); i++)
                        {
                            if (objLegalAccountIICollection[i].TermsGroup == TmpGroup)
                            {
                                // The header is marked New and Deleted and takes the negated group
                                // ID, which keeps it apart from positive account IDs; Name takes
                                // the group's StringID and FullName takes its Name.
                                RAccountingPlanAccount LocalAccount = new RAccountingPlanAccount();
                                LocalAccount.New = true;
                                LocalAccount.Deleted = true;
                                LocalAccount.ID = - TmpGroup.ID;
                                LocalAccount.TermsGroup = TmpGroup as RStandardCollectionItem;
                                LocalAccount.Name = TmpGroup.StringID;
                                LocalAccount.FullName = TmpGroup.Name;
                                objLegalAccountIICollection.Insert(i, LocalAccount);
                                break;
                            }
                        }
                    }
                }

                return objLegalAccountIICollection;
            }
        }

        public static List<RAccountingPlanAccount> NaturalAccountIICollection
        {
            get
            {
                if (objNaturalAccountIICollection == null)
                {
                    // Built the same way as LegalAccountIICollection, but over accounts flagged
                    // IsPhisical.
                    objNaturalAccountIICollection = RAccountingPlanAccount.AccountIICollection
                        .Where(entry => entry.IsPhisical).ToList();

                    objNaturalAccountIICollection = objNaturalAccountIICollection
                        .OrderBy(entry => entry.AccountNumberAndName).ToList();

                List<IStandardCollectionItem> TmpCollection = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.R_ACC_ANALYTIC_GROUP).ToList();

                foreach (IStandardCollectionItem TmpGroup in TmpCollection)
                    {
                        for (int i = 0; i < objNaturalAccountIICollection.Count(); i++)
                        {
                            if (objNaturalAccountIICollection[i].TermsGroup == TmpGroup)
                            {
                                RAccountingPlanAccount LocalAccount = new RAccountingPlanAccount();
                                LocalAccount.New = true;
                                LocalAccount.Deleted = true;
                                LocalAccount.ID = -TmpGroup.ID;
                                LocalAccount.TermsGroup = TmpGroup as RStandardCollectionItem;
                                LocalAccount.Name = TmpGroup.StringID;
                                LocalAccount.FullName = TmpGroup.Name;

                                objNaturalAccountIICollection.Insert(i, LocalAccount);
                                break;
                            }
                        }
                    }

                   
                }

                return objNaturalAccountIICollection;
            }
        }
        
        /// <summary>
        /// Created empty on first access; nothing here loads it.
        /// </summary>
        public static RSchemaCollection Schemas
        {
            get
            {
                if (objSchemas == null)
                {
                    objSchemas = new RSchemaCollection();
                }

                return objSchemas;
            }
        }

        public static RProductGroupCollection BankProductGroupList
        {
            get
            {
                if (objBankProductGroupList == null)
                {
                    // Loaded once; the two filtered lists below are derived from this cached
                    // collection.
                    objBankProductGroupList = new RProductGroupCollection();
                    objBankProductGroupList.Load();
                }

                return objBankProductGroupList;
            }
        }

        public static List<RProductGroup> NaturalPersonBankProductGroupList
        {
            get
            {
                // Rebuilt on every read, so each call returns a new list of the cached groups
                // whose OwnerTypeID is 101.
                return BankProductGroupList.Where(entry => entry.OwnerTypeID == 101).ToList();
            }
        }

        public static List<RProductGroup> LegalPersonBankProductGroupList
        {
            get
            {
                // Rebuilt on every read, so each call returns a new list of the cached groups
                // whose OwnerTypeID is 109.
                return BankProductGroupList.Where(entry => entry.OwnerTypeID == 109).ToList();
            }
        }
        #endregion
	}

	/// <summary>Коллекция "Группы типового договора"</summary>
	[RReadCollection("PRODUCT.GroupList_GetCRS", AutoAddErrorParam = false, ColID = "t30bpgi")]
    public class RProductGroupCollection : RObjectCollection<RProductGroup>
	{
        /// <summary>
        /// По-умолчанию
        /// </summary>
        public RProductGroupCollection()
            : base()
        {
        }

        /// <summary>
        /// Returns the first group whose ID equals p_nID, or null when none matches, including on
        /// an empty collection.
        /// </summary>
        public RProductGroup FindByID(decimal p_nID)
        {
            List<RProductGroup> Entries = this.Where(entry => entry.ID == p_nID).ToList();
            if (Entries.Count() > 0)
            {
                return Entries[0];
            }
            else
                return null;
        }
    }
}
