/*
 * Wraps one account so a plan can be picked from it. The constructor reads Tarifs, which builds
 * the list of plan wrappers on first use, and then selects the first entry. The list starts with
 * plan 1, then plan -1, each taken from the account's own plans when present or created new. Plans
 * linked from the product account follow, found or created in the same way. Every wrapper gets a
 * flag that is true when the plan came from the account, plus the operation id from the script
 * state. Changing the selection raises change notices for both SelectedTarif and IsCustomTarif.
 */
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.Agree;
using System.Linq;
using QUARATOR.Core.ADONETProvider.Oracle;
using QUARATOR.BankProduct.Product;

namespace QUARATOR.Agree.DALDAVEL
{
    public class _RAgreeAccountWrapper : RBaseObject
    {
        private IScriptState scriptState;

        public _RAgreeAccountWrapper(RAgreeAccount agreeAcount, IScriptState ScriptState)
        {
            AgreeAcount = agreeAcount;
            // Must be set before Tarifs is read on the next line, since building the list passes
            // scriptState.OPID to every wrapper.
            scriptState = ScriptState;
            // The built list always holds plan 1 and plan -1 at least, so First() picks plan 1 and
            // cannot fail. A null account throws while the list is built instead.
            SelectedTarif = Tarifs.First();
        }

        public RAgreeAccount AgreeAcount { get; private set; }
        private _RAgreeAccountTarifWrapperCollection col_tarifs;
        public _RAgreeAccountTarifWrapperCollection Tarifs
        {
            get
            {
                // Built on first read only; the cached list is not rebuilt if the account's plans
                // change later.
                if (col_tarifs == null)
                    pr_getAvailableTarifs();

                return col_tarifs;
            }
        }

        private _RAgreeAccountTarifWrapper u_selectedTarif;
        public _RAgreeAccountTarifWrapper SelectedTarif
        {
            get
            {
                return u_selectedTarif;
            }
            set
            {
                u_selectedTarif = value;
                RaisePropertyChanged(() => SelectedTarif);
                // IsCustomTarif is computed from the selection, so it is announced together with
                // it.
                RaisePropertyChanged(() => IsCustomTarif);
            }
        }

        public bool IsCustomTarif
        {
            get
            {
                // Only plan IDs above 1 count as custom: plans 1 and -1 give false, and plan 5
                // gives true. SelectedTarif must not be null here.
                if (SelectedTarif.Tarif.ID > 1)
                    return true;

                return false;
            }
        }

        private void pr_getAvailableTarifs()
        {
            // With no account there is nothing to build from, so this stops with an
            // RGeneralException.
            if (AgreeAcount == null)
                throw new RGeneralException("TEXT","Не выбран счет или счет не создан");

            AgreeAcount.SetVirtualTables();

            col_tarifs = new _RAgreeAccountTarifWrapperCollection();
            // One flag serves all three searches below; it is reset between them.
            bool isID1Found = false;

                // Only the first existing plan with ID 1 is wrapped; the break stops at that
                // match.
                foreach (QUARATOR.Business.Agree.RTarif t in AgreeAcount.Tariffs)
                {
                    if (t.ID == 1)
                    {
                        isID1Found = true;
                        _RAgreeAccountTarifWrapper w_id1 = new _RAgreeAccountTarifWrapper(t, true, scriptState.OPID);
                        col_tarifs.Add(w_id1);
                        break;
                    }
                }

                // If the account has no plan 1, a new one is created for the account and wrapped
                // with false, so plan 1 is always first in the list.
                if (!isID1Found)
                {
                    QUARATOR.Business.Agree.RTarif newTarif_id1 = new QUARATOR.Business.Agree.RTarif(1, AgreeAcount);
                    _RAgreeAccountTarifWrapper wrapper_id1 = new _RAgreeAccountTarifWrapper(newTarif_id1, false, scriptState.OPID);
                    col_tarifs.Add(wrapper_id1);
                }

                // Cleared so that the plan -1 search starts fresh.
                isID1Found = false;

                foreach (QUARATOR.Business.Agree.RTarif t in AgreeAcount.Tariffs)
                {
                    if (t.ID == -1)
                    {
                        isID1Found = true;
                        _RAgreeAccountTarifWrapper w_id1 = new _RAgreeAccountTarifWrapper(t, true, scriptState.OPID);
                        col_tarifs.Add(w_id1);
                        break;
                    }
                }

                if (!isID1Found)
                {
                    QUARATOR.Business.Agree.RTarif newTarif_id1 = new QUARATOR.Business.Agree.RTarif(-1, AgreeAcount);
                    _RAgreeAccountTarifWrapper wrapper_id1 = new _RAgreeAccountTarifWrapper(newTarif_id1, false, scriptState.OPID);
                    col_tarifs.Add(wrapper_id1);
                }

                // Plans the product marks as not bound to the account are skipped. A link of type
                // 1 or -1 is skipped too, as those plans are already in the list, and duplicate
                // links add duplicate wrappers.
                foreach (RProductAccountTariffLink l in AgreeAcount.ProductAccount.TariffCollection)
                {
                    if (!l.IsNotUsedBindingToAccount)
                    {
                        // Preset for each link: true for type 1 or -1, so that neither the search
                        // nor the creation below runs; false otherwise, so a result left from the
                        // previous link cannot block creation.
                        isID1Found = l.TariffType.ID == 1 || l.TariffType.ID == -1;

                        if (l.TariffType.ID != 1 && l.TariffType.ID != -1)
                        {
                            foreach (QUARATOR.Business.Agree.RTarif t in AgreeAcount.Tariffs)
                            {
                                // RTarif.ID is compared as decimal, so link type 7 matches an
                                // account plan with ID 7.
                                if (t.ID == (decimal)l.TariffType.ID)
                                {
                                    isID1Found = true;
                                    _RAgreeAccountTarifWrapper w_id1 = new _RAgreeAccountTarifWrapper(t, true, scriptState.OPID);
                                    col_tarifs.Add(w_id1);
                                    break;
                                }
                            }
                        }
                        if (!isID1Found)
                        {
                            // No account plan has this type's ID, so a new plan with that ID is
                            // created and wrapped with false.
                            QUARATOR.Business.Agree.RTarif newTarif_id1 = new QUARATOR.Business.Agree.RTarif((decimal)l.TariffType.ID, AgreeAcount);
                            _RAgreeAccountTarifWrapper wrapper_id1 = new _RAgreeAccountTarifWrapper(newTarif_id1, false, scriptState.OPID);
                            col_tarifs.Add(wrapper_id1);
                        }
                    }
                }
        }

    }
}
