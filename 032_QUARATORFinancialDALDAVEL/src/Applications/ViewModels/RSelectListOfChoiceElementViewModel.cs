/*
 * Lets the user pick one or more values from a named list of choice and returns their codes to
 * RSelectListOfChoiceElementActivity. OnInitialize loads the list by the activity's ID,
 * pre-selects a default found through ObjectID, and may lock that choice. AvailableValues is built
 * lazily on first read from one of three sources and sorted by Name. OK is enabled only when
 * something is selected, and OnOkCommand writes the chosen codes to OutResult as a comma-separated
 * string.
 */
namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using QUARATOR.Activity.Core;
    using QUARATOR.Core;
    using QUARATOR.ViewModel.Core;
    using QUARATOR.BusinessFactory;
    using QUARATOR.Collection;
    using QUARATOR.Common;
    using QUARATOR.Financial.DALDAVEL.Applications.Activities;
    using QUARATOR.TypeManager.Common;
    using System.Data;
    using QUARATOR.XamlControls.ViewModel;


    /// <summary>
    /// Модель представления - Выбор элемента именованного списка.
    /// </summary>
    public class RSelectListOfChoiceElementViewModel : RBaseEditablePhaseViewModel
    {
        #region поля

        private RSelectListOfChoiceElementActivity activity;
        private RNamedListOfChoice listOfChoice;
        private RNamedListOfChoiceResultAvailableValuesCollection availableValues;
        private RNamedListOfChoiceResultAvailableValuesCollection selectedValues;

        /// <summary>
        /// запрет на изменение автоматически выбранного значения
        /// </summary>
        private bool forbidToChangeAutoSelected;

        /// <summary>
        /// признак возможного выбора нескольких значений
        /// </summary>
        private bool multiSelectionMode;
        #endregion

        //Инициализация модели представления 
        public RSelectListOfChoiceElementViewModel(IActivity activity)
            : base(activity)
        {
            // Held as the concrete activity type, whose parameters drive loading, the default
            // choice and the result.
            this.activity = activity as RSelectListOfChoiceElementActivity;
        }

        #region свойства
        
        /// <summary>
        /// Именованный список
        /// </summary>
        private RNamedListOfChoice ListOfChoice
        {
            get
            {
                return this.listOfChoice;
            }
            set
            {
                this.listOfChoice = value;
                this.RaisePropertyChanged(() => this.ListOfChoice);
                this.RaisePropertyChanged(() => this.AvailableValues);
            }
        }

        /// <summary>
        /// Выбираемые значения
        /// </summary>
        public RNamedListOfChoiceResultAvailableValuesCollection AvailableValues
        {
            get
            {
                // Requires ListOfChoice, which OnInitialize loads. The list is filled once and
                // kept, so later changes to ListOfChoice do not rebuild it.
                if (this.availableValues == null)
                {
                    this.availableValues = new RNamedListOfChoiceResultAvailableValuesCollection();

                    RNamedListOfChoiceResultAvailableValuesCollection availableValuesFromBO = null;
                    // A list without several values per branch takes its values from its checked
                    // results or, when a report short name is set, from that report.
                    if (this.ListOfChoice.TypicalNamedListOfChoice.IsMoreThenOneValueOnBranchTree == false)
                    {
                        if (String.IsNullOrEmpty(this.ListOfChoice.ShortNameOfReportWithResultsSet))
                        {
                            availableValuesFromBO = this.ListOfChoice.SetOfCheckedResultsCollection;
                        }
                        else
                        {
                            // Null and empty extra parameters are both passed on as an empty
                            // string.
                            string reportParameters = 
                                !String.IsNullOrEmpty(this.activity.ReportToGetValuesAdditionParameters.Value)
                                ? this.activity.ReportToGetValuesAdditionParameters.Value
                                : String.Empty;
                            RResultsCollectionFromChangedResultsReport adapter = new RResultsCollectionFromChangedResultsReport(
                                this.ListOfChoice.ShortNameOfReportWithResultsSet, reportParameters);

                            availableValuesFromBO = new RNamedListOfChoiceResultAvailableValuesCollection();
                            availableValuesFromBO.Adapter = adapter;
                            availableValuesFromBO.Load();
                        }
                    }
                    else
                    {
                        string reportParameters =
                            !String.IsNullOrEmpty(this.activity.ReportToGetValuesAdditionParameters.Value)
                            ? this.activity.ReportToGetValuesAdditionParameters.Value
                            : String.Empty;
                        // A list with several values per branch gets the values found in the tree
                        // for the activity's ObjectID.
                        availableValuesFromBO = this.ListOfChoice.GetResultsCollectionByTree(this.activity.ObjectID.Value, reportParameters);
                    }

                    // The values are copied, sorted by Name, into the cached collection; the
                    // source collection keeps its own order.
                    var availableValuesSorted = availableValuesFromBO.OrderBy(p => p.Name);
                    foreach (RNamedListOfChoiceResultAvailableValue value in availableValuesSorted) 
                    { 
                        this.availableValues.Add(value); 
                    }

                }
                return this.availableValues;
            }
        }

        public RNamedListOfChoiceResultAvailableValuesCollection SelectedValues
        {
            get
            {
                // Created empty on first read so callers can add to it without a null check.
                if (this.selectedValues == null)
                {
                    this.selectedValues = new RNamedListOfChoiceResultAvailableValuesCollection();
                }
                return this.selectedValues;
            }
            set
            {
                this.selectedValues = value;
                this.RaisePropertyChanged(() => this.SelectedValues);
            }
        }

        /// <summary>
        /// признак возможного выбрать несколько значений
        /// </summary>
        public bool MultiSelectionMode
        {
            get
            {
                return this.multiSelectionMode;
            }
            set
            {
                this.multiSelectionMode = value;
                this.RaisePropertyChanged(() => this.MultiSelectionMode);
            }
        }


        /// <summary>
        /// запрет на изменение автоматически выбранного значения
        /// </summary>
        public bool ForbidToChangeAutoSelected
        {
            get
            {
                return this.forbidToChangeAutoSelected;
            }
            set
            {
                this.forbidToChangeAutoSelected = value;
                this.RaisePropertyChanged(() => this.ForbidToChangeAutoSelected);
            }
        }
        #endregion
        protected override bool OnCanOkCommand()
        {
            // Beyond the base conditions, OK stays disabled until at least one value is selected.
            return base.OnCanOkCommand() && this.SelectedValues.Count > 0;
        }

        protected override void OnInitialize()
        {
            try
            {
                decimal? listOfChoiceID = this.activity.ListOfChoiceID.Value;

                // Without an ID nothing can be loaded, so the error is raised before any list is
                // created.
                if (!listOfChoiceID.HasValue)
                {
                    throw new RGeneralException("Не задан идентификатор именованного списка");
                }
                
                this.ListOfChoice = new QUARATOR.TypeManager.Common.RNamedListOfChoice(listOfChoiceID.Value);

                try
                {
                    this.ListOfChoice.Load();
                }
                catch (RDBNotFoundException)
                {
                    throw new RGeneralException("Именованный список с ИД=" + ((int)listOfChoiceID.Value).ToString() + " не найден");
                }

                // An unset MultiSelectionMode parameter means single selection.
                this.MultiSelectionMode = this.activity.MultiSelectionMode.Value.HasValue ? this.activity.MultiSelectionMode.Value.Value : false;


                //определить значение по умолчанию
                if (this.ListOfChoice.TypicalNamedListOfChoice.IsMoreThenOneValueOnBranchTree == false)
                {
                    // The default is looked up with ReportToFindInTreeAdditionParameters, which is
                    // a different parameter from the one used to fill AvailableValues.
                    string reportParameters =
                        !String.IsNullOrEmpty(this.activity.ReportToFindInTreeAdditionParameters.Value)
                        ? this.activity.ReportToFindInTreeAdditionParameters.Value
                        : String.Empty;
                    // A default is searched for only when there is an ObjectID or some parameters
                    // to search by.
                    if (this.activity.ObjectID.Value.HasValue || !String.IsNullOrEmpty(reportParameters))
                    {
                        RNamedListOfChoiceResultAvailableValue defaultValue = this.ListOfChoice.GetResultByTree(this.activity.ObjectID.Value, reportParameters);
                        if (defaultValue != null)
                        {
                            // The default is matched by Code against AvailableValues, so it is
                            // selected only when that code is in the list. Reading AvailableValues
                            // here is what builds it.
                            var forSelect = this.AvailableValues.Where(v => 
                                v.Code == defaultValue.Code).FirstOrDefault();

                            if (forSelect != null)
                            {
                                this.SelectedValues.Add(forSelect);
                            }
                        }
                    }
                }



                // Locking the choice needs both the activity flag and an automatic pick. For plain
                // lists, that pick is the default found above. For branch-tree lists, it is a
                // single available value, which is selected if nothing was; for example, one
                // available value with code 7 becomes the locked selection.
                bool forbidChange = this.activity.ForbidToChangeAutoSelected.Value.HasValue ? this.activity.ForbidToChangeAutoSelected.Value.Value : false;
                if (forbidChange)
                {
                    if (this.ListOfChoice.TypicalNamedListOfChoice.IsMoreThenOneValueOnBranchTree == false)
                    {
                        if (this.SelectedValues.Count > 0)
                        {
                            this.ForbidToChangeAutoSelected = true;
                        }
                    }
                    else 
                    {
                        if (this.AvailableValues.Count == 1)
                        {
                            this.ForbidToChangeAutoSelected = true;

                            if (this.SelectedValues.Count == 0)
                            {
                                this.SelectedValues.Add(this.AvailableValues[0]);
                            }
                        }
                    }
                }
            }
            catch (RGeneralException ex)
            {
                // Errors are shown, recorded in the script state, and end the activity, yet
                // base.OnInitialize below still runs.
                this.ShowErrors(ex.ErrorCollection);
                this.ScriptState.ErrorCollection.AddRange(ex.ErrorCollection);
                this.Activity.Terminate();
            }

            base.OnInitialize();
        }

        protected override void OnOkCommand()
        {
            // OutResult is cleared first, then each code is appended with a comma before every one
            // except the first; for example, codes A and B give A,B.
            this.activity.OutResult.Value = String.Empty;
            foreach (RNamedListOfChoiceResultAvailableValue item in this.SelectedValues)
            {
                this.activity.OutResult.Value = this.activity.OutResult.Value + (String.IsNullOrEmpty(this.activity.OutResult.Value) ? item.Code : "," + item.Code);
            }
 
            base.OnOkCommand();
        }

    }
}
