/*
 * View model for a treasure register screen. It first finds which holder the session works as: it
 * loads register treasure states for the employee (status 110), or else for the workstation
 * (status 100), and keeps the first non-empty set after the optional TRIDList/TRSTList filters.
 * MemberId and MemberStatusCode then drive lazy loading of the cached register list. That list is
 * joined with the states into per-treasure/state totals. Choosing a total in SelectedInputSaldo
 * narrows the register rows and toggles the detail area. Commands reload the registers while
 * keeping the selected row, or open a balance report for the selected total.
 */
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Activity.Core;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Core;
using QUARATOR.Business.Financial;
using QUARATOR.Business.TypeManager;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Common.Core;
using QUARATOR.Core;
using QUARATOR.Financial.DALDAVEL.ReportFormParameters;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    class RegisterTreasuresViewModel : RBaseEditablePhaseViewModel
    {
        public decimal selectIndexDataGrid;
        /// <summary>
        /// Row index bound to the totals grid, where -1 means no row is selected.
        /// </summary>
        public decimal SelectIndexDataGrid
        {
            get => selectIndexDataGrid;
            set
            {
                selectIndexDataGrid = value;
                RaisePropertyChanged("SelectIndexDataGrid");
            }
        }

        private List<string> objTRIDList = null;
        /// <summary>
        /// String IDs matched against TypicalTreasure.ID.ToString(), with null meaning no treasure
        /// filter. Setting it raises no change and clears no cache, so it only takes effect before
        /// the states are first loaded.
        /// </summary>
        public List<string> TRIDList
        {
            get => objTRIDList;
            set => objTRIDList = value;
        }

        private List<string> objTRSTList = null;
        /// <summary>
        /// Same rule as TRIDList, applied to TypicalState.StateID.
        /// </summary>
        public List<string> TRSTList
        {
            get => objTRSTList;
            set => objTRSTList = value;
        }

        /// <summary>
        /// The register detail area is shown only when the selected total is enumerated by nominal
        /// or by number.
        /// </summary>
        public System.Windows.Visibility IsVisibleTreasure
        {
            get
            {
                if (SelectedInputSaldo == null)
                    return System.Windows.Visibility.Collapsed;

                if (SelectedInputSaldo.IsNominalEnumeration == true ||
                    SelectedInputSaldo.IsNumberedEnumeration == true)
                    return System.Windows.Visibility.Visible;

                return System.Windows.Visibility.Collapsed;
            }
        }

        private decimal pMemberStatusCode;
        /// <summary>
        /// Detection also leaves objRegistersTreasureStates filled as a side effect, so
        /// RegistersTreasureStates reuses this set instead of loading again.
        /// </summary>
        public decimal MemberStatusCode
        {
            get
            {
                if (pMemberStatusCode == 0)
                {
                    RRegistersTreasureState obSessionTreasureStatesStates;
                    IEnumerable<RRegistersTreasureState> obSessionTreasureStatesStatesGrouped;
                    obSessionTreasureStatesStates =
                        new RRegistersTreasureState(ScriptState.EMID, 110);

                    objRegistersTreasureStates = new RRegistersTreasureStates(obSessionTreasureStatesStates);
                    objRegistersTreasureStates.Load();

                    // An item passes only if each non-null list contains its ID, so TRIDList {"5"}
                    // with TRSTList null keeps only states of treasure "5".
                    if (TRIDList != null || TRSTList != null)
                    {
                        obSessionTreasureStatesStatesGrouped = objRegistersTreasureStates.
                            Where(i => (TRIDList != null ? TRIDList.Any(x => i.TypicalTreasure.ID.ToString() == x) : true) &&
                            (TRSTList != null ? TRSTList.Any(x => i.TypicalState.StateID.ToString() == x) : true));

                        objRegistersTreasureStates = new RRegistersTreasureStates(obSessionTreasureStatesStatesGrouped);
                    }

                    // Employee registers take priority, and the workstation is tried only when the
                    // employee set is empty after filtering.
                    if (objRegistersTreasureStates.Count > 0)
                        pMemberStatusCode = 110;
                    else
                    {
                        obSessionTreasureStatesStates =
                            new RRegistersTreasureState(ScriptState.OFID, 100);

                        objRegistersTreasureStates = new RRegistersTreasureStates(obSessionTreasureStatesStates);
                        objRegistersTreasureStates.Load();

                        if (TRIDList != null || TRSTList != null)
                        {
                            obSessionTreasureStatesStatesGrouped = objRegistersTreasureStates.
                            Where(i => (TRIDList != null ? TRIDList.Any(x => i.TypicalTreasure.ID.ToString() == x) : true) &&
                            (TRSTList != null ? TRSTList.Any(x => i.TypicalState.StateID.ToString() == x) : true));

                            objRegistersTreasureStates = new RRegistersTreasureStates(obSessionTreasureStatesStatesGrouped);
                        }

                        if (objRegistersTreasureStates.Count > 0)
                            pMemberStatusCode = 100;
                        else
                        {
                            System.Windows.MessageBox.Show("Не определено средство хранения или нет доступных видов ценностей, с которыми разрешена работа!\n" +
                                            " Возможные причины:\n" +
                                            "- для ценностей, по которым ведутся регистры для данного средства хранения нет зарегистрированных регистров,\n" +
                                            "- для ценностей, по которым регистры не ведутся для данного средства хранения не задано хранилище,\n" +
                                            "- для ценностей, по которым регистры не ведутся для данного средства хранения зарегистрированы регистры.", "Ошибка");
                            // pMemberStatusCode stays 0 here, so every later read repeats both
                            // loads and shows this message again.
                            return 0;
                        }
                    }
                }

                return pMemberStatusCode;
            }
            set => pMemberStatusCode = value;
        }

        private decimal? memberId;
        /// <summary>
        /// An explicitly set value wins, otherwise the ID follows from the detected status, and 0
        /// means no holder was found.
        /// </summary>
        public decimal MemberId
        {
            get
            {
                if (memberId != null)
                    return (decimal)memberId;

                if (MemberStatusCode == 110)
                    return ScriptState.EMID;
                else if (MemberStatusCode == 100)
                    return ScriptState.OFID;
                else
                    return 0;
            }
            set => memberId = value;
        }

        /// <summary>
        /// Builds the header label from a user or workstation object given only the ID, and is null
        /// when no status was detected.
        /// </summary>
        public string MemberName
        {
            get
            {
                if (MemberStatusCode == 110)
                {
                    var obEmployee = new RUser();
                    obEmployee.ID = MemberId;

                    return "Сотрудник: " + obEmployee.StringID + " / " + obEmployee.Name;
                }
                else if (MemberStatusCode == 100)
                {
                    var obOffice = new RWorkstation();
                    obOffice.ID = MemberId;

                    return "Рабочее место: " + obOffice.StringID + " / " + obOffice.WorkPlaceName;
                }
                else
                    return null;
            }
        }

        private RRegistersTreasureStates objRegistersTreasureStates;
        public RRegistersTreasureStates RegistersTreasureStates
        {
            get
            {
                RRegistersTreasureState obSessionTreasureStatesStates;
                IEnumerable<RRegistersTreasureState> obSessionTreasureStatesStatesGrouped;

                // Evaluating MemberId may itself run detection and fill this field, but the set is
                // then loaded again for the detected holder and filtered with the same rule.
                if (objRegistersTreasureStates == null)
                {
                    obSessionTreasureStatesStates =
                        new RRegistersTreasureState(MemberId, MemberStatusCode);

                    objRegistersTreasureStates = new RRegistersTreasureStates(obSessionTreasureStatesStates);
                    objRegistersTreasureStates.Load();

                    if (TRIDList != null || TRSTList != null)
                    {
                        obSessionTreasureStatesStatesGrouped = objRegistersTreasureStates.
                            Where(i => (TRIDList != null ? TRIDList.Any(x => i.TypicalTreasure.ID.ToString() == x) : true) &&
                            (TRSTList != null ? TRSTList.Any(x => i.TypicalState.StateID.ToString() == x) : true));

                        objRegistersTreasureStates = new RRegistersTreasureStates(obSessionTreasureStatesStatesGrouped);
                    }
                }

                return objRegistersTreasureStates;
            }
        }

        private TreasuresStateTotal objSelectedInputSaldo;
        /// <summary>
        /// Changing the selection also refreshes visibility and the register rows, which are both
        /// derived from it.
        /// </summary>
        public TreasuresStateTotal SelectedInputSaldo
        {
            get => objSelectedInputSaldo;
            set
            {
                objSelectedInputSaldo = value;
                RaisePropertyChanged(() => SelectedInputSaldo);
                RaisePropertyChanged(() => IsVisibleTreasure);
                RaisePropertyChanged(() => RegisterTreasureList);
            }
        }

        private RRegisterTreasureList objRegisterTreasureList;
        /// <summary>
        /// Recomputed on each read from the cached list, so it follows the selection without
        /// another load.
        /// </summary>
        public List<RRegisterTreasure> RegisterTreasureList
        {
            get
            {
                List<RRegisterTreasure> obOrded;

                if (objRegisterTreasureList == null)
                {
                    objRegisterTreasureList = new RRegisterTreasureList(MemberId, MemberStatusCode);
                    objRegisterTreasureList.Load();
                }

                // Rows match the selected total by comparing TypicalTreasure and TypicalState with
                // ==, not by ID as the totals query does.
                if (SelectedInputSaldo != null)
                {
                    var rr = objRegisterTreasureList.
                    Where(i => i.TypicalTreasure == SelectedInputSaldo.TypicalTreasure && i.TypicalState == SelectedInputSaldo.TypicalState);

                    // Sorted by nominal from highest to lowest, with TreasureNominalNull comparing
                    // the nominals, which may be null.
                    obOrded = rr.OrderByDescending(i => i.TypicalNominal, new TreasureNominalNull()).ToList();

                    return obOrded;
                }

                return null;
            }
        }

        private RRegisterTreasure objCurrentTreasure;
        public RRegisterTreasure CurrentTreasure
        {
            get => objCurrentTreasure;
            set
            {
                objCurrentTreasure = value;
                RaisePropertyChanged(() => CurrentTreasure);
            }
        }

        public RStandardCollectionItem objCategory = null;
        /// <summary>
        /// The setter refreshes only the totals, which are the one value filtered by category.
        /// </summary>
        public RStandardCollectionItem Category
        {
            get => objCategory;
            set
            {
                objCategory = value;
                RaisePropertyChanged(() => RegisterTreasuresSumByTypicalState);
            }
        }

        /// <summary>
        /// Item ID 0 stands for all categories, matching the constructor's default and the ID 0
        /// check in the totals filter.
        /// </summary>
        public RStandardCollection CategoryCollection
        {
            get => RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.USER_TreasureCategory,
                new RStandardCollectionItem(0, "0", "<Отображать все категории>", "<Отображать все категории>"));
        }

        /// <summary>
        /// Loads the register list on first use like RegisterTreasureList does, so either property
        /// can be read first.
        /// </summary>
        public List<TreasuresStateTotal> RegisterTreasuresSumByTypicalState
        {
            get
            {
                if (objRegisterTreasureList == null)
                {
                    objRegisterTreasureList = new RRegisterTreasureList(MemberId, MemberStatusCode);
                    objRegisterTreasureList.Load();
                }

                // This is a left join: DefaultIfEmpty gives null for a state with no registers, so
                // that state still gets a row, and p?. ?? 0 makes its total 0. Grouping merges
                // rows with the same treasure, state and enumeration flags.
                var obSaldo =
                   from obSessionStatesList in RegistersTreasureStates
                       .Where(zz => Category != null && Category.ID != 0 ? zz.TypicalTreasure.Category.ID == Category.ID : true)
                   from obGroup in objRegisterTreasureList.Where(ii => ii.TypicalTreasure.ID == obSessionStatesList.TypicalTreasure.ID && ii.TypicalState.StateID == obSessionStatesList.TypicalState.StateID).DefaultIfEmpty()
                   select new { obSessionStatesList, obGroup } into i
                   group i.obGroup by new { i.obSessionStatesList.TypicalTreasure, i.obSessionStatesList.TypicalState, i.obSessionStatesList.IsNumberedEnumeration, i.obSessionStatesList.IsNominalEnumeration } into TypicalTreasureGroup
                   select new TreasuresStateTotal
                   {
                       // A row counts as cash when the treasure category ID is 1 and the state ID
                       // is not 4. Cash registers with amounts 100 and 50 total 150 in the
                       // currency short name, while any other registers with counts 3 and 2 total
                       // 5 in the unit name.
                       TypicalTreasure = TypicalTreasureGroup.Key.TypicalTreasure,
                       TypicalState = TypicalTreasureGroup.Key.TypicalState,
                       IsNumberedEnumeration = TypicalTreasureGroup.Key.IsNumberedEnumeration == true ? true : false,
                       IsNominalEnumeration = TypicalTreasureGroup.Key.IsNominalEnumeration == true ? true : false,

                       IsCash = (TypicalTreasureGroup.Key.TypicalTreasure.Category.ID == 1 && TypicalTreasureGroup.Key.TypicalState.StateID != 4) ? true : false,
                       TotalAmount = (TypicalTreasureGroup.Key.TypicalTreasure.Category.ID == 1 && TypicalTreasureGroup.Key.TypicalState.StateID != 4) ? (decimal?)TypicalTreasureGroup.Sum(p => p?.TreasureAmount ?? 0) :
                                                                                                (decimal?)TypicalTreasureGroup.Sum(p => p?.TreasureCount ?? 0),
                       UnitName = (TypicalTreasureGroup.Key.TypicalTreasure.Category.ID == 1 && TypicalTreasureGroup.Key.TypicalState.StateID != 4) ? TypicalTreasureGroup.Key.TypicalTreasure.Currency == null ? string.Empty : TypicalTreasureGroup.Key.TypicalTreasure.Currency.ShortName :
                                                                                                TypicalTreasureGroup.Key.TypicalTreasure.Unit == null ? string.Empty : TypicalTreasureGroup.Key.TypicalTreasure.Unit.Name
                   };

                return obSaldo.ToList();
            }
        }

        /// <summary>
        /// Starts on the all-categories item with no grid row selected.
        /// </summary>
        public RegisterTreasuresViewModel(IActivity activity) : base(activity)
        {
            base.UseStandardUserConfirmFramework = true;
            base.ConfirmQuestionOnOk = false;

            Category = new RStandardCollectionItem(0, "0", "<Отображать все категории>", "<Отображать все категории>");
            SelectIndexDataGrid = -1;
        }

        #region commands

        /// <summary>
        /// Each read builds a new command object around the same action.
        /// </summary>
        public System.Windows.Input.ICommand RefreshBalanceCommand => new RDelegateCommand(() =>
        {
            RefreshBalance();

        });

        public System.Windows.Input.ICommand MenuItemCommand =>
            new RDelegateCommand(() =>
            {
                runReport();
            });

        private void Operation_Terminated(IActivity sender)
        {
        }

        /// <summary>
        /// Does nothing without a selected total. Otherwise it passes holder ID, holder status,
        /// treasure ID and state ID to the current balance report operation as named parameters.
        /// </summary>
        private void runReport()
        {
            if (SelectedInputSaldo == null)
                return;

            RNamedNullableValueListBase pObjNamedNullableValues = new RNamedNullableValueList()
            {
                new RNamedNullableValue("mbid_ID", new NumberWrapper(MemberId)),
                new RNamedNullableValue("mbst_ID", new NumberWrapper(MemberStatusCode)),
                new RNamedNullableValue("trid_ID", new NumberWrapper(SelectedInputSaldo.TypicalTreasure.ID)),
                new RNamedNullableValue("trst_ID", new NumberWrapper(SelectedInputSaldo.TypicalState.StateID))
            };

            // The child operation is started with a termination handler that does nothing.
            StartChildOperation((((IBDObjectReference)RTypicalOperation.GetOperation(TypicalOperationSystemName.RepCasCurrentBalReport)).ID), new TerminateEventHandler(Operation_Terminated), pObjNamedNullableValues);
        }


        /// <summary>
        /// The IDs are captured before reloading, because the totals are rebuilt and the old row
        /// object will not be in the new list.
        /// </summary>
        private void RefreshBalance()
        {
            decimal idTypicalTreasure = 0, idTypicalState = 0;


            if (SelectedInputSaldo != null)
            {
                idTypicalTreasure = SelectedInputSaldo.TypicalTreasure.ID;
                idTypicalState = SelectedInputSaldo.TypicalState.StateID;
            }

            // Only registers are reloaded, while the cached state set and the detected holder are
            // kept.
            objRegisterTreasureList = new RRegisterTreasureList(MemberId, MemberStatusCode);
            objRegisterTreasureList.Load();

            RaisePropertyChanged(() => RegisterTreasureList);
            RaisePropertyChanged(() => RegisterTreasuresSumByTypicalState);

            // FindIndex yields -1 when the pair is gone, which clears the grid selection. With
            // nothing selected before, the index is left as it was.
            if (idTypicalTreasure != 0)
                SelectIndexDataGrid = RegisterTreasuresSumByTypicalState.FindIndex(i => i.TypicalTreasure.ID == idTypicalTreasure && i.TypicalState.StateID == idTypicalState);
        }

        #endregion


    }

    /// <summary>
    /// One totals row per treasure and state pair. TotalAmount holds a money sum when IsCash is
    /// true and an item count otherwise, and UnitName is the matching currency or unit.
    /// </summary>
    class TreasuresStateTotal
    {
        public RTypicalTreasure TypicalTreasure { get; set; }
        public RTreasureCategoryTypicalState TypicalState { get; set; }
        public bool? IsNumberedEnumeration { get; set; }
        public bool? IsNominalEnumeration { get; set; }
        public bool IsCash { get; set; }
        public decimal? TotalAmount { get; set; }
        public string UnitName { get; set; }
    }
}
