/*
 * Edits the options attached to one bank product. The options set is built on first use from the
 * product id passed to the constructor. Its used options are shown through a sorted, filtered view
 * that hides options marked deleted. Commands let the user pick the product through a report, add
 * options through a child activity, mark selected options deleted, import rate corrections per
 * term from an Excel sheet and export the options to Excel. Child activities report back through
 * OnChildModalActivityTerminate, and OK saves the set in one save-provider transaction.
 */
using QUARATOR.Core;
using QUARATOR.Activity.Core;
using QUARATOR.Collection;
using System.ComponentModel;
using QUARATOR.Core.Parameters;
using System;
using System.Collections.Generic;
using QUARATOR.Common;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.ViewModel.Core;
using QUARATOR.Core.TypeManager;
using QUARATOR.BankProduct.ProductOptions;
using QUARATOR.CoreActivities.TurnOver;
using QUARATOR.Financial.TurnOver;
using QUARATOR.Money;
using QUARATOR.Core.StringFilter;
using QUARATOR.Financial;
using QUARATOR.Core.RAttributes;
using QUARATOR.Core.RAttributes.RAttributeProviders;

namespace QUARATOR.BankProduct.DALDAVEL.ProductOptions
{
    /// <summary>
    /// Keeps no option data of its own apart from the product id. Every command, the view and the
    /// save step read and change the one shared OptionsSet.
    /// </summary>
    public class RProductOptionsModel : QUARATOR.ViewModel.Core.RBaseEditablePhaseViewModel
    {
        #region Свойства
        #region States
        /// <summary>
        /// Filled on the first read of States from the type manager and cached, so later reads
        /// return the same collection.
        /// </summary>
        private QUARATOR.Business.TypeManager.IStateCollection _statesCollection;
        /// <summary>
        /// Assigned from outside. The delete command is enabled only while this list has entries,
        /// and Delete casts each element to RProductOption.
        /// </summary>
        public System.Collections.IList SelectedOptions { set; get; }

        public QUARATOR.Business.TypeManager.IStateCollection States
        {
            get
            {
                if (_statesCollection == null)
                {
                    QUARATOR.Business.TypeManager.IType type = QUARATOR.TypeManager.RType.GetType(231m);
                    _statesCollection = type.ApplicationStates;
                }
                return _statesCollection;
            }
        }
        #endregion States
        #region _idProd
        /// <summary>
        /// Only assigned in the constructor and may be null. It is read only when OptionsSet is
        /// first built.
        /// </summary>
        private decimal? _idProd;
        #endregion _idProd
        #region _optionsSet
        private QUARATOR.BankProduct.ProductOptions.RProductOptionsSet _optionsSet;

        /// <summary>
        /// Built on first access and then kept, so the view, the commands, the child activities and
        /// OnOkCommand all share this instance.
        /// </summary>
        public QUARATOR.BankProduct.ProductOptions.RProductOptionsSet OptionsSet
        {
            get
            {
                if (_optionsSet == null)
                {
                    _optionsSet = new RProductOptionsSet(this._idProd);
                }
                return _optionsSet;
            }
        }
        #endregion  _optionsSet
        #region UsedOptions
        private QUARATOR.Collection.RListCollectionView _usedOptions;
        public QUARATOR.Collection.RListCollectionView UsedOptions
        {
            get
            {
                // The view is created once, and only after OptionsSet.UsedOptions exists. Until
                // then this returns null, and later reads return the same view object.
                if (OptionsSet != null && OptionsSet.UsedOptions != null && _usedOptions == null)
                {
                    _usedOptions = new RListCollectionView(OptionsSet.UsedOptions);
                    // Sorted by name, then currency id, then option value, so options with the
                    // same name are grouped by currency.
                    _usedOptions.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                    _usedOptions.SortDescriptions.Add(new SortDescription("Currency.ID", ListSortDirection.Ascending));
                    _usedOptions.SortDescriptions.Add(new SortDescription("OptionValue", ListSortDirection.Ascending));
                    _usedOptions.Filter = FilterShowNotDeleted;
                }
                return _usedOptions;
            }
        }
        /// <summary>
        /// Returns false only for an RProductOption whose Deleted flag is set. Any other object,
        /// including null, passes. A deleted option is therefore hidden from the grid but stays in
        /// the set.
        /// </summary>
        public bool FilterShowNotDeleted(object obj)
        {
            var option = obj as RProductOption;
            if (option != null && option.Deleted)
            {
                return false;
            }
            return true;
        }
        #endregion UsedOptions
        #endregion Свойства
        #region Конструкторы
        /// <summary>
        /// Stores the product id only. The options set is not loaded until OptionsSet is first
        /// read.
        /// </summary>
        public RProductOptionsModel(IActivity act, decimal? idProd)
         : base(act)
        {
            this._idProd = idProd;
        }
        #endregion Конструкторы

        #region Команды
        #region AddCommand
        private System.Windows.Input.ICommand _addCommand;

        public System.Windows.Input.ICommand AddCommand
        {
            get
            {
                if (_addCommand == null)
                {
                    // canAdd always returns true, so adding is always enabled.
                    _addCommand = new QUARATOR.Core.RDelegateCommand(x => add(x), x => canAdd(x));
                }
                return _addCommand;
            }
        }
        private bool canAdd(object o)
        {
            return true;
        }

        /// <summary>
        /// Opens the option picker with this model passed in. The options picked there are added to
        /// the set in OnChildModalActivityTerminate.
        /// </summary>
        private void add(object o)
        {
            AddNewOptionsActivity activity = new AddNewOptionsActivity(this.ScriptState, this);

            StartChildActivityWithWait(activity, "Выбор опций для добавления", new ActivityParameters());
        }

        #endregion AddCommand

        #region DeleteCommand
        private System.Windows.Input.ICommand _deleteCommand;

        public System.Windows.Input.ICommand DeleteCommand
        {
            get
            {
                if (_deleteCommand == null)
                {
                    _deleteCommand = new QUARATOR.Core.RDelegateCommand(x => Delete(x), x => _canDelete(x));
                }
                return _deleteCommand;
            }
        }
        /// <summary>
        /// Disabled when the selection is null or empty.
        /// </summary>
        private bool _canDelete(object o) { return this.SelectedOptions != null && this.SelectedOptions.Count > 0; }

        /// <summary>
        /// Marks each selected option deleted instead of removing it, then refreshes the view so
        /// the filter runs again and the marked rows drop out of the grid.
        /// </summary>
        private void Delete(object o)
        {
            foreach (RProductOption option in this.SelectedOptions)
            {
                option.Deleted = true;
            }
            this.UsedOptions.Refresh();
        }


        #endregion DeleteCommand

        /// <summary>
        /// «Отмена» ends the step without saving the options, as closing it does.
        /// </summary>
        public System.Windows.Input.ICommand CancelCommand
        {
            get { return CloseCommand; }
        }

        #region SetProductCommand
        private System.Windows.Input.ICommand _SetProductCommand;

        public System.Windows.Input.ICommand SetProductCommand
        {
            get
            {
                if (_SetProductCommand == null)
                {
                    _SetProductCommand = new QUARATOR.Core.RDelegateCommand(x => SetProduct(x), x => canSetProduct(x));
                }
                return _SetProductCommand;
            }
        }
        /// <summary>
        /// Enabled only while no product is set.
        /// </summary>
        private bool canSetProduct(object o) { return OptionsSet.Product == null; }

        /// <summary>
        /// Opens the report named SelectAgreeType for picking. OnChildModalActivityTerminate
        /// recognises the result by this same name and reads the selected id from it.
        /// </summary>
        private void SetProduct(object o)
        {
            var activity = new QUARATOR.CoreActivities.DataGrid.SelectObjectOnReportActivity(this.ScriptState);
            activity.ReportName = new StringWrapper("SelectAgreeType");


            IActivityParameters parameters = new QUARATOR.Activity.Core.ActivityParameters();


            this.StartChildActivityWithWait(activity, "Выбор продукта", parameters);


        }



        #endregion SetProductCommand
        #region LoadCommand
        private System.Windows.Input.ICommand _LoadCommand;

        public System.Windows.Input.ICommand LoadCommand
        {
            get
            {
                if (_LoadCommand == null)
                {
                    _LoadCommand = new QUARATOR.Core.RDelegateCommand(x => Load(x), x => canLoad(x));
                }
                return _LoadCommand;
            }
        }
        /// <summary>
        /// Import needs a product, since the rows are matched against the set's options and term
        /// attribute.
        /// </summary>
        private bool canLoad(object o) { return this.OptionsSet.Product != null; }

        private void Load(object o)
        {
            // Only files matching the .xls* pattern are offered. Cancelling the dialog leaves the
            // set unchanged.
            var dlg = new System.Windows.Forms.OpenFileDialog();
            dlg.Filter = "Excel| *.xls*";
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                LoadFromExcel(this.OptionsSet, dlg.FileName);
            }

        }

        /// <summary>
        /// Reads the sheet into a 2D array, locates the header row, then matches each later row to
        /// options in AllOptions by short name, currency id and option code text. For each possible
        /// term of AgreeTermAttr it reuses or creates an item and sets its rate correction from the
        /// header column equal to that term. Each matched option is rebuilt from these items and
        /// moved from available to used.
        /// </summary>
        private static void LoadFromExcel(RProductOptionsSet optionsSet, string fileName)
        {
            // A column index stays 0 until its header cell is found. headSrokC holds the header
            // row, and 0 means no header has been found yet.
            int headSrokC = 0;
            int currencyC = 0;
            int optionNameC = 0;
            int optionValueC = 0;
            var array = QUARATOR.DataExport.ExcelWorking.GetArray(fileName);
            var row = array.GetUpperBound(0);
            var column = array.GetUpperBound(1);

            // Both loops start at index 1 and run up to the upper bounds read above.
            for (int i = 1; i <= row; i++)
            {
                if (headSrokC == 0)
                {
                    // Scans from column 1 up to, but not including, the last column index. The row
                    // holding «Код» becomes the header row, and «Валюта» and «code» cells found in
                    // the scanned rows give the currency and value columns.
                    for (int j = 1; j < column; j++)
                    {
                        string n = array[i, j] as string;
                        if (n == "Код")
                        {
                            optionNameC = j;
                            headSrokC = i;
                        }
                        if (n == "Валюта")
                        {
                            currencyC = j;
                        }
                        if (n == "code")
                        {
                            optionValueC = j;
                        }
                    }
                }
                // The header row itself is skipped because headSrokC equals i there. Only the rows
                // below it are read as data.
                if (headSrokC < i)
                {
                    string key = array[i, optionNameC] as string;
                    string code = array[i, optionValueC] as string;
                    // A null cell converts to 0. Text that is not a number throws and ends the
                    // import with an exception.
                    decimal currency = Convert.ToDecimal(array[i, currencyC]);
                    foreach (RProductOption opt in optionsSet.AllOptions)
                    {
                        // One row can match several options, and each match is rebuilt on its own.
                        // The option code is compared through ToString with the cell text.
                        if (opt.BaseAttr.ShortName == key && opt.Currency.ID == currency && opt.OptionCode.ToString() == code)
                        {
                            var list = new List<RProductOptionsItem>();
                            // Exactly one item is added per possible term value, in the order of
                            // PossibleValues.
                            foreach (QUARATOR.Core.INamedValue nameValue in ((QUARATOR.Business.TypeManager.IHavePossibleValues)optionsSet.AgreeTermAttr).PossibleValues)
                            {
                                RProductOptionsItem item = null;
                                if (opt.ItemCollection != null)
                                {
                                    foreach (var list_item in opt.ItemCollection)
                                    {
                                        // An existing item is reused only when name, term,
                                        // currency and value all match. Otherwise a new item is
                                        // created with these four fields.
                                        if (list_item.AttrNam == key &&
                                            list_item.AgreementMinDuration == Convert.ToDecimal(nameValue.Value) &&
                                            list_item.AgreeCurrencyCode == currency &&
                                            list_item.AttributeValue == code)
                                        {
                                            item = list_item;
                                            break;
                                        }
                                    }
                                }

                                if (item == null)
                                {
                                    item = new QUARATOR.BankProduct.ProductOptions.RProductOptionsItem(optionsSet);
                                    item.AttrNam = key;

                                    item.AgreementMinDuration = Convert.ToDecimal(nameValue.Value);
                                    item.AgreeCurrencyCode = currency;
                                    item.AttributeValue = code;
                                }

                                // lastC is -1 when no header cell equals the item's term. In that
                                // case the correction is left as it was.
                                int lastC = GetTimeColumn(column, array, headSrokC, item);
                                if (lastC > -1)
                                {
                                    object ii = array[i, lastC];
                                    decimal res;
                                    // Empty or non-numeric cells also leave the correction
                                    // unchanged.
                                    if (ii != null && decimal.TryParse(ii.ToString(), out res))
                                    {
                                        item.InterestRateCorrection = res;
                                    }
                                }
                                list.Add(item);

                            }
                            // InitOption receives the full list for all terms. Property-change
                            // notifications are then raised on DinObject so that the term cells
                            // bound to it re-read their values.
                            opt.InitOption(list);

                            opt.DinObject.RiseAllPropertyChanged();


                            // Moves an option into use the first time it is matched. Loading the
                            // same file again does not add it twice.
                            if (!optionsSet.UsedOptions.Contains(opt))
                            {
                                optionsSet.AvaiableOptions.Remove(opt);
                                optionsSet.UsedOptions.Add(opt);
                            }
                        }
                    }

                }

            }

        }

        /// <summary>
        /// Searches the header row from column 3 through lastColumn inclusive for a cell whose
        /// decimal value equals the item's AgreementMinDuration, and returns -1 if there is none.
        /// For example, if headers "3" and "6" sit in columns 6 and 7, a term of 6 returns 7.
        /// </summary>
        private static int GetTimeColumn(int lastColumn, object[,] array, int row, RProductOptionsItem ite)
        {
            for (int j = 3; j <= lastColumn; j++)
            {
                object value = array[row, j];
                if (value != null)
                {
                    decimal res;
                    decimal.TryParse(array[row, j].ToString(), out res);
                    if (res == ite.AgreementMinDuration)
                    {
                        return j;
                    }
                }
            }
            return -1;
        }

        #endregion LoadCommand
        #region SaveExcelCommand
        private System.Windows.Input.ICommand _SaveExcelCommand;

        public System.Windows.Input.ICommand SaveExcelCommand
        {
            get
            {
                if (_SaveExcelCommand == null)
                {
                    _SaveExcelCommand = new QUARATOR.Core.RDelegateCommand(x => SaveExcel(x), x => canSaveExcel(x));
                }
                return _SaveExcelCommand;
            }
        }
        /// <summary>
        /// Export also needs a product.
        /// </summary>
        private bool canSaveExcel(object o) { return this.OptionsSet.Product != null; }

        private void SaveExcel(object o)
        {
            ShowInExcel(this.OptionsSet);
        }
        /// <summary>
        /// Builds one header row of five fixed text columns followed by one decimal column per
        /// possible term, headed by the term value. The data rows come from GetOptionsData. The
        /// header texts «Валюта», «Код», «code» and the term values are the same strings that
        /// LoadFromExcel and GetTimeColumn search for.
        /// </summary>
        public static void ShowInExcel(RProductOptionsSet optionsSet)
        {
            List<List<QUARATOR.Common.RCellValue>> data = optionsSet.GetOptionsData();
            List<QUARATOR.Common.RCellValue> row = new List<RCellValue>();
            row.Add(new RCellValue("Валюта", "Валюта", 30) { Type = typeof(string) });
            row.Add(new RCellValue("Код", "Код", 0) { Type = typeof(string) });
            row.Add(new RCellValue("Имя", "Имя", 100) { Type = typeof(string) });
            row.Add(new RCellValue("OptionValueName", "Значение", 100) { Type = typeof(string) });
            row.Add(new RCellValue("OptionValue", "code", 0) { Type = typeof(string) });
            foreach (QUARATOR.Core.INamedValue nameValue in ((QUARATOR.Business.TypeManager.IHavePossibleValues)optionsSet.AgreeTermAttr).PossibleValues)
            {
                row.Add(new RCellValue(nameValue.Value.ToString(), nameValue.Value.ToString(), 100) { Type = typeof(decimal) });
            }
            QUARATOR.DataExport.ExcelWorking.Show_Data_In_Excel(data, row, optionsSet.Name);

        }
        #endregion SaveExcelCommand




        /// <summary>
        /// A report activity counts only when it is the SelectAgreeType report and ended OK, in
        /// which case the selected id becomes AgreementCode. Any other activity is checked for
        /// AddNewOptionsActivity, and each option it selected is added to the set.
        /// </summary>
        protected override void OnChildModalActivityTerminate(IActivity activity)
        {
            var reportActivity = activity as QUARATOR.CoreActivities.DataGrid.SelectObjectOnReportActivity;
            if (reportActivity != null && reportActivity.ReportName != null)
            {
                if (reportActivity.ReportName.Value == "SelectAgreeType" && reportActivity.Result.Status == ActivityResultStatus.OK)
                {
                    this.OptionsSet.AgreementCode = Convert.ToDecimal(reportActivity.IdSelectedObject.Value);
                }
            }
            else
            {
                var addActivity = activity as AddNewOptionsActivity;
                if (addActivity != null && addActivity.SelectedOptions != null)
                {
                    foreach (QUARATOR.BankProduct.ProductOptions.RProductOption option in addActivity.SelectedOptions)
                    {
                        OptionsSet.Add(option);
                    }
                }
            }


        }

        /// <summary>
        /// OK is enabled only while the set reports unsaved changes.
        /// </summary>
        protected override bool OnCanOkCommand()
        {
            return this.OptionsSet.NeedToSave;

        }

        /// <summary>
        /// Saves and commits through one pooled provider in a single transaction. Any exception
        /// from Save or Commit rolls the transaction back and is shown to the user instead of being
        /// passed on.
        /// </summary>
        protected override void OnOkCommand()
        {
            QUARATOR.Common.IRSaveProvider provider = QUARATOR.Common.REnvironment.Current.SaveProviderPool.GetProvider();
            provider.BeginTransaction(this.ScriptState);
            try
            {
                this.OptionsSet.Save(provider);
                provider.Commit();
            }
            catch (Exception exp)
            {
                provider.Rollback();
                ShowErrors(exp);
            }

        }
        #endregion Команды

    }
}
