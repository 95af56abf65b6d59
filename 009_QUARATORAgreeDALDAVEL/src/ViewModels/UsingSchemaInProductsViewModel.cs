/*
 * Drives a data grid in which each row links a schema to a product, account group name and
 * currency, with flag columns compared against their "_0" counterparts to detect edits. Row
 * wrappers are subscribed to as they enter the collection, so a change to BINBG can adjust OK or
 * be undone after a Yes/No prompt. On OK, SaveItems walks every row inside one save-provider
 * transaction and runs an adapter only for rows whose flags differ from their "_0" values. The
 * base OK handling runs only when saving succeeds or there is nothing to save.
 */
using System;
using QUARATOR.Activity.Core;
using System.Collections.Specialized;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.ReportGeneration;
using System.Windows;
using System.ComponentModel;
using QUARATOR.Common;
using QUARATOR.Collection;

namespace QUARATOR.Agree.DALDAVEL.ViewModels
{
    internal class UsingSchemaInProductsViewModel : QUARATOR.CoreActivities.DataGrid.DataGridViewModel
    {
        /// <summary>
        /// Adds no state of its own and passes everything to the base grid view model.
        /// </summary>
        public UsingSchemaInProductsViewModel(IVisualActivity activity, CYDALIXCollection sqlCollection, CydaLixReport report)
            : base(activity, sqlCollection, report) { }

        /// <summary>
        /// Pass-through override that keeps the base fill-start behaviour unchanged.
        /// </summary>
        protected override void sqlCollection_CollectionFillStarted(object sender, System.EventArgs e)
        {
            base.sqlCollection_CollectionFillStarted(sender, e);
        }

        /// <summary>
        /// Pass-through override that keeps the base fill-complete behaviour unchanged.
        /// </summary>
        protected override void sqlCollection_CollectionFilled(object sender, System.EventArgs e)
        {
            base.sqlCollection_CollectionFilled(sender, e);
        }

        /// <summary>
        /// Keeps the row-level handler attached to exactly the wrappers currently in the
        /// collection, so edits to any row reach sqlCollection_RowDataChanged.
        /// </summary>
        protected override void sqlCollection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.sqlCollection_CollectionChanged(sender, e);

            // Removed rows are unsubscribed first, so a wrapper that is removed and added back
            // does not end up with two handlers firing for one edit.
            if (e.OldItems != null)
            {
                foreach (CYDALIXDataRowWrapper wr in e.OldItems)
                {
                    wr.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(sqlCollection_RowDataChanged);
                }
            }

            if (e.NewItems != null)
            {
                foreach (CYDALIXDataRowWrapper wr in e.NewItems)
                {
                    wr.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(sqlCollection_RowDataChanged);
                }
            }
        }
        /// <summary>
        /// Reacts only to BINBG changes and leaves every other property alone.
        /// </summary>
        protected void sqlCollection_RowDataChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "BINBG":
                    CYDALIXDataRowWrapper wr = (CYDALIXDataRowWrapper)sender;
                    // Ordinals are taken from the first row's table, so this assumes the
                    // collection is not empty and that all rows share that table.
                    int okIndex = SqlCollection[0].Row.Table.Columns["OK"].Ordinal;
                    int bingbIndex = SqlCollection[0].Row.Table.Columns["BINBG"].Ordinal;
                    // Values are read through their string form, so a cell that does not parse as
                    // a number throws here and the exception is not caught in this handler.
                    decimal ischecked = decimal.Parse(wr.Row.ItemArray[okIndex].ToString());
                    decimal isBINBG = decimal.Parse(wr.Row.ItemArray[bingbIndex].ToString());

                    // Turning BINBG on while OK is 0 forces OK to 1. For example, a row with OK 0
                    // that gets BINBG 1 is written back with OK 1.
                    if ((isBINBG == 1) && (ischecked == 0))
                    {
                        // ItemArray returns a fresh array, so the edit below only reaches the row
                        // through UpdateDataRow.
                        object[] oldVals = wr.Row.ItemArray;
                        oldVals[okIndex] = 1d;
                        wr.UpdateDataRow(oldVals);
                    }
                    else if (isBINBG == 0)
                    {
                        int bingb_0Index = SqlCollection[0].Row.Table.Columns["BINBG_0"].Ordinal;
                        decimal isBINBG0 = decimal.Parse(wr.Row.ItemArray[bingb_0Index].ToString());
                        if (isBINBG0 == 1)
                        {
                            // No is the default button, and choosing it writes BINBG back to 1 so
                            // the edit is cancelled.
                            if (MessageBoxResult.No == MessageBox.Show("При отключении схемы, используемой в качестве основной по умолчанию, использование ее в групповых именах счетов будет невозможно. Продолжить?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No))
                            {
                                object[] oldVals = wr.Row.ItemArray;
                                oldVals[bingbIndex] = 1d;
                                wr.UpdateDataRow(oldVals);
                            }
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Closes through the base handler only when nothing needs saving or SaveItems reports
        /// success, so a failed save leaves the dialog open.
        /// </summary>
        protected override void OnOkCommand()
        {
            bool isOk = false;
            if (SqlCollection != null && SqlCollection.Count > 0)
            {
                isOk = SaveItems(SqlCollection);
            }
            else
            {
                isOk = true;
            }
            if (isOk)
            {
                base.OnOkCommand();
            }
        }

        /// <summary>
        /// Returns true only after every row has been processed and the transaction committed. Any
        /// exception rolls back, shows the errors and returns false.
        /// </summary>
        protected bool SaveItems(CYDALIXCollection coll)
        {
            bool result = false;
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                try
                {
                    provider.BeginTransaction(ScriptState);

                    // Column ordinals again come from SqlCollection's first row rather than from
                    // coll, so both must share the same table layout.
                    int okIndex = SqlCollection[0].Row.Table.Columns["OK"].Ordinal;
                    int ok0Index = SqlCollection[0].Row.Table.Columns["OK_0"].Ordinal;
                    int bingbIndex = SqlCollection[0].Row.Table.Columns["BDING"].Ordinal;
                    int bingb0Index = SqlCollection[0].Row.Table.Columns["BDING_0"].Ordinal;
                    int isBINBGIndex = SqlCollection[0].Row.Table.Columns["BINBG"].Ordinal;
                    int isBINBG0Index = SqlCollection[0].Row.Table.Columns["BINBG_0"].Ordinal;
                    int agrcIndex = SqlCollection[0].Row.Table.Columns["AGRC"].Ordinal;
                    int acgnIndex = SqlCollection[0].Row.Table.Columns["ACGN"].Ordinal;
                    int acrcIndex = SqlCollection[0].Row.Table.Columns["ACRC"].Ordinal;
                    int insuncIndex = SqlCollection[0].Row.Table.Columns["INSC"].Ordinal;

                    foreach (var item in coll)
                    {
                        decimal isMainValue = decimal.Parse(item.Row.ItemArray[okIndex].ToString());

                        decimal useAccInGroupValue = decimal.Parse(item.Row.ItemArray[bingbIndex].ToString());

                        decimal useInGroupValue = decimal.Parse(item.Row.ItemArray[isBINBGIndex].ToString());

                        decimal productId = decimal.Parse(item.Row.ItemArray[agrcIndex].ToString());

                        decimal accountGroupName = decimal.Parse(item.Row.ItemArray[acgnIndex].ToString());

                        decimal currencyId = decimal.Parse(item.Row.ItemArray[acrcIndex].ToString());

                        decimal schemaId = decimal.Parse(item.Row.ItemArray[insuncIndex].ToString());

                        // A main-schema change is sent only when OK differs from OK_0. The adapter
                        // receives the new state as a bool, which is true only for 1.
                        if (isMainValue != decimal.Parse(item.Row.ItemArray[ok0Index].ToString()))
                        {
                            bool isMain = isMainValue == 1;
                            ChangeMainSchemaInProductAdapter cimsipa = new ChangeMainSchemaInProductAdapter(productId, accountGroupName, currencyId, schemaId, isMain);

                            cimsipa.Execute();
                        }

                        // One update call covers both group flags. For example, BDING 1 with
                        // BDING_0 0 and BINBG equal to BINBG_0 gives changeAcService true and
                        // changeService false.
                        if ((useAccInGroupValue != decimal.Parse(item.Row.ItemArray[bingb0Index].ToString())) || 
                            (useInGroupValue != decimal.Parse(item.Row.ItemArray[isBINBG0Index].ToString())))
                        {
                            bool changeAcService = useAccInGroupValue != decimal.Parse(item.Row.ItemArray[bingb0Index].ToString());
                            bool changeService = useInGroupValue != decimal.Parse(item.Row.ItemArray[isBINBG0Index].ToString());

                            bool useAccInGroup = useAccInGroupValue == 1;
                            bool useInGroup = useInGroupValue == 1;
                            UpdateSchemaInAccountProductAdapter usiapa = new UpdateSchemaInAccountProductAdapter(productId, accountGroupName, currencyId, schemaId, useAccInGroup, useInGroup, changeAcService, changeService);

                            usiapa.Execute();
                        }
                    }

                    // Commit happens once, after the loop, so the saved changes are applied as one
                    // transaction, all together or none.
                    provider.Commit();
                    result = true;
                }
                catch (QUARATOR.Common.RGeneralException exp)
                {
                    // An RGeneralException keeps its own error collection and is shown under a
                    // save-failure title.
                    provider.Rollback();
                    ShowErrors(exp.ErrorCollection, "Сбой сохранения");
                }

                catch (Exception exp)
                {
                    // Any other exception is wrapped into an RGeneralException from its full text
                    // so it can go through the same ShowErrors path.
                    provider.Rollback();
                    ShowErrors(new RGeneralException(exp.ToString()).ErrorCollection);
                }
            }
            return result;
        }
    }
}
