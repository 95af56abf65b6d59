/*
 * Deletes a product options set by ID inside one save-provider transaction. Any problem is
 * reported as an ERROR_PARAM error on the script state instead of being thrown.
 */
using System;
using QUARATOR.Activity.Core;
using QUARATOR.BankProduct.ProductOptions;
using QUARATOR.Common;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.BankProduct.DALDAVEL.ProductOptions
{
    public class DeleteOptionSetModel: RBaseViewModel
    {

        private Nullable<decimal> _id;

        private IScriptState _scriptState;

        public DeleteOptionSetModel(RBasePhaseActivity act, Nullable<decimal> id)
            : base(act)
        {

            _id = id;
            _scriptState = act.ScriptState;

        }

        internal void init()
        {
            // Without an ID nothing is built and no transaction is opened; only the error is
            // recorded.
            if (!_id.HasValue)
            {
                _scriptState.AddError("ERROR_PARAM", "Не передан идентификатор набора");
                return;
            }

            IRSaveProvider saveProvider = null;
            // True only between BeginTransaction and a completed Commit, so Rollback runs only
            // when a transaction is open, including when Commit itself throws. Failures while
            // building the set or getting the provider skip the rollback.
            bool inTransaction = false;
            try
            {
                RProductOptionsSet tmpOptions = new RProductOptionsSet(_id);
                saveProvider = REnvironment.Current.SaveProviderPool.GetProvider();
                saveProvider.BeginTransaction(_scriptState);
                inTransaction = true;
                tmpOptions.Deleted = true;
                tmpOptions.Delete(saveProvider);
                saveProvider.Commit();
                inTransaction = false;
            }
            catch (Exception ex)
            {
                if (inTransaction)
                {
                    saveProvider.Rollback();
                }
                _scriptState.AddError("ERROR_PARAM", ex.Message);
            }

        }

    }



}
