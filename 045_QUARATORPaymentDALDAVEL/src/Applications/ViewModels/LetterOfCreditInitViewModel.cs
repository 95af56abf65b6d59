/*
 * Lets the user choose the emit bank and the exec bank when starting a letter of credit. Each side
 * is either the environment's settlement bank ("self") or a bank picked by BIK or through the bank
 * selector. The constructor pre-fills both sides from the numeric IDs held by
 * LetterOfCreditInitActivity. OnOkCommand writes the chosen IDs back to that activity, and
 * OnCloseCommand overwrites them with fixed values. The self and edit flags are linked: an emit
 * bank other than self forces the exec side to self and locks it, and OK stays disabled until
 * every non-self side has a bank.
 */
using System;
using QUARATOR.Activity.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Client;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.TypeManager;
using QUARATOR.Payment.LetterOfCredit;
using QUARATOR.Payment.DALDAVEL.Applications.Activities;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    public class LetterOfCreditInitViewModel : RBaseEditablePhaseViewModel
    {
        #region Field's
        private IBank _emitBank;
        private IBank _execBank;
        /// <summary>
        /// Both sides start as self and editable until the constructor's IDs say otherwise.
        /// </summary>
        private Boolean _isEmitBankSelf = true;
        private Boolean _isExecBankSelf = true;
        private String _emitBankBIK = String.Empty;
        private String _execBankBIK = String.Empty;
        private Boolean _isEditEmitBank = true;
        private Boolean _isEditExecBank = true;
        private ITypicalOperation _bankSelector;


        #endregion

        #region Ctor
        /// <summary>
        /// Emit is applied before exec because IsEmitBankSelf's setter rewrites IsExecBankSelf and
        /// IsEditExecBank, and handling the exec ID second lets it override those side effects. An
        /// ID that is missing or not a number leaves that side at its defaults, or as the emit side
        /// left it.
        /// </summary>
        public LetterOfCreditInitViewModel(QUARATOR.Activity.Core.IActivity activity)
            : base(activity)
        {
            LetterOfCreditInitActivity _initActivity = activity as LetterOfCreditInitActivity;
            if (_initActivity != null)
            {
                if (_initActivity.EmitBankID != null
                    && _initActivity.EmitBankID.IsNumber)
                {
                    _setEmitBankFromBNCD(_initActivity.EmitBankID.Value);

                }
                if (_initActivity.ExecBankID != null
                    && _initActivity.ExecBankID.IsNumber)
                {
                    _setExecBankFromBNCD(_initActivity.ExecBankID.Value);
                }
            }
        }
        #endregion

        #region Properties
        public Boolean IsEmitBankSelf
        {
            get
            {
                return _isEmitBankSelf;
            }
            // Turning emit self on only unlocks the exec side and keeps its self flag. Turning it
            // off forces exec to self and locks it, so false gives IsExecBankSelf true and
            // IsEditExecBank false.
            set
            {
                _isEmitBankSelf = value;
                if (_isEmitBankSelf)
                {
                    IsEditExecBank = true;
                }
                else
                {
                    IsExecBankSelf = true;
                    IsEditExecBank = false;
                }

                NotifyPropertyChanged(() => IsEmitBankSelf);
            }
        }

        public Boolean IsExecBankSelf
        {
            get
            {
                return _isExecBankSelf;
            }
            set
            {
                _isExecBankSelf = value;

                NotifyPropertyChanged(() => IsExecBankSelf);
            }
        }

        /// <summary>
        /// Read from the environment on each access. Its ID is what OK stores for self sides, and
        /// what the ID helpers treat as self.
        /// </summary>
        public IBank BankSelf
        {
            get
            {
                return REnvironment.Current.SettlementBank;
            }
        }

        public String EmitBankBIK
        {
            get
            {
                return _emitBankBIK;
            }
            // A bank is looked up only once the text has at least 9 characters. Eight characters
            // clear any bank found earlier, while 9 or more replace it with the lookup result or
            // null. The backing field is written instead of EmitBank, so the typed text is not
            // replaced with the bank's BIK.
            set
            {
                _emitBankBIK = value;
                if (!String.IsNullOrEmpty(_emitBankBIK) && _emitBankBIK.Length >= 9)
                {
                    IBank _bank = RBank.GetBankByBIK(_emitBankBIK);
                    if (_bank != null)
                    {
                        _emitBank = _bank;
                        NotifyPropertyChanged(() => EmitBank);
                    }
                    else
                    {
                        _emitBank = null;
                        NotifyPropertyChanged(() => EmitBank);
                    }
                }
                else
                {
                    if (_emitBank != null)
                    {
                        _emitBank = null;
                        NotifyPropertyChanged(() => EmitBank);
                    }
                }
                NotifyPropertyChanged(() => EmitBankBIK);
            }
        }

        public String ExecBankBIK
        {
            get
            {
                return _execBankBIK;
            }
            // Unlike EmitBankBIK, the exec text is only stored, and no bank lookup follows.
            set
            {
                _execBankBIK = value;
                NotifyPropertyChanged(() => ExecBankBIK);
            }
        }

        public IBank EmitBank
        {
            get
            {
                return _emitBank;
            }
            // Keeps the BIK text in step with the chosen bank. It also asks the OK command to
            // re-query OnCanOkCommand, whose result depends on this bank.
            set
            {
                _emitBank = value;
                if (_emitBank != null)
                {
                    _emitBankBIK = _emitBank.BIK;
                }
                else
                {
                    _emitBankBIK = String.Empty;
                }
                NotifyPropertyChanged(() => EmitBank);
                NotifyPropertyChanged(() => EmitBankBIK);
                RDelegateCommand _cmd = OkCommand as RDelegateCommand;
                if (_cmd != null)
                {
                    _cmd.RaiseCanExecuteChanged();
                }
            }
        }

        public IBank ExecBank
        {
            get
            {
                return _execBank;
            }
            // Follows the same pattern as EmitBank for the exec side.
            set
            {
                _execBank = value;
                if (_execBank != null)
                {
                    _execBankBIK = _execBank.BIK;
                }
                else
                {
                    _execBankBIK = String.Empty;
                }
                NotifyPropertyChanged(() => ExecBank);
                NotifyPropertyChanged(() => ExecBankBIK);
                RDelegateCommand _cmd = OkCommand as RDelegateCommand;
                if (_cmd != null)
                {
                    _cmd.RaiseCanExecuteChanged();
                }
            }
        }

        public Boolean IsEditEmitBank
        {
            get
            {
                return _isEditEmitBank;
            }
            set
            {
                _isEditEmitBank = value;
                NotifyPropertyChanged(() => IsEditEmitBank);
            }
        }

        public Boolean IsEditExecBank
        {
            get
            {
                return _isEditExecBank;
            }
            set
            {
                _isEditExecBank = value;
                NotifyPropertyChanged(() => IsEditExecBank);
            }
        }

        /// <summary>
        /// Fetched once by its system name and cached.
        /// </summary>
        public ITypicalOperation BankSelector
        {
            get
            {
                return _bankSelector
                        ?? (_bankSelector = GetTypicalOperationByTypicalOperationSystemName(TypicalOperationSystemName.AOT926801));
            }
        }

        /// <summary>
        /// Builds a new one-entry parameter list on every read.
        /// </summary>
        public INamedNullableValueList BankSelectorParam
        {
            get
            {
                RNamedNullableValueListBase _result
                    = new RNamedNullableValueList();
                RNamedNullableValue _param = new RNamedNullableValue("T70SCDA", new StringWrapper("1"));
                _result.Add(_param);
                return _result;
            }
        }
        #endregion

        #region Service
        /// <summary>
        /// An ID of 0 or the settlement bank's ID means self and locks the emit side. Any other ID
        /// is loaded through the business object factory, and on success the side becomes a locked
        /// non-self bank. If loading throws or no ID is given, the bank is cleared and editing is
        /// enabled, while IsEmitBankSelf keeps its current value.
        /// </summary>
        private void _setEmitBankFromBNCD(Decimal? bncd)
        {
            if (bncd.HasValue)
            {
                if (bncd.Value == 0 || bncd.Value == BankSelf.ID)
                {
                    IsEmitBankSelf = true;
                    IsEditEmitBank = false;
                }
                else
                {
                    try
                    {
                        EmitBank = RBusinessObjectFactory.Current.CreateObject<IBank>(bncd.Value);
                        IsEmitBankSelf = false;
                        IsEditEmitBank = false;
                    }
                    catch (Exception)
                    {
                        EmitBank = null;
                        IsEditEmitBank = true;
                    }
                }
            }
            else
            {
                EmitBank = null;
                IsEditEmitBank = true;
            }
        }

        /// <summary>
        /// Applies the same rules as _setEmitBankFromBNCD to the exec side, using IsExecBankSelf,
        /// ExecBank and IsEditExecBank.
        /// </summary>
        private void _setExecBankFromBNCD(Decimal? bncd)
        {
            if (bncd.HasValue)
            {
                if (bncd.Value == 0 || bncd.Value == BankSelf.ID)
                {
                    IsExecBankSelf = true;
                    IsEditExecBank = false;
                }
                else
                {
                    try
                    {
                        ExecBank = RBusinessObjectFactory.Current.CreateObject<IBank>(bncd.Value);
                        IsExecBankSelf = false;
                        IsEditExecBank = false;
                    }
                    catch (Exception)
                    {
                        ExecBank = null;
                        IsEditExecBank = true;
                    }
                }
            }
            else
            {
                ExecBank = null;
                IsEditExecBank = true;
            }
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Each side passes when it is self or has a bank, and both must pass, checked only after
        /// the base check allows OK. Example: emit not self with EmitBank null disables OK.
        /// </summary>
        protected override Boolean OnCanOkCommand()
        {
            Boolean _result = base.OnCanOkCommand();
            if (_result)
            {
                Boolean _emitIsValid = IsEmitBankSelf
                                        || (!IsEmitBankSelf && EmitBank != null);
                Boolean _execIsValid = IsExecBankSelf
                                        || (!IsExecBankSelf && ExecBank != null);
                _result = _emitIsValid
                            && _execIsValid;
            }
            return _result;
        }

        /// <summary>
        /// Self sides store the settlement bank's ID and other sides the chosen bank's ID, so the
        /// activity receives a concrete ID for each side before the base OK handling runs.
        /// </summary>
        protected override void OnOkCommand()
        {
            LetterOfCreditInitActivity _activity = Activity as LetterOfCreditInitActivity;
            if (IsEmitBankSelf)
            {
                _activity.EmitBankID = new NumberWrapper(this.BankSelf.ID);
            }
            else
            {
                _activity.EmitBankID = new NumberWrapper(this.EmitBank.ID);
            }

            if (IsExecBankSelf)
            {
                _activity.ExecBankID = new NumberWrapper(this.BankSelf.ID);
            }
            else
            {
                _activity.ExecBankID = new NumberWrapper(this.ExecBank.ID);
            }
            base.OnOkCommand();
        }

        /// <summary>
        /// Closing replaces both IDs with the fixed numbers -1 and -2 before the base close
        /// handling, so the values the constructor read are not passed on.
        /// </summary>
        protected override void OnCloseCommand()
        {
            LetterOfCreditInitActivity _activity = Activity as LetterOfCreditInitActivity;
            _activity.EmitBankID = new NumberWrapper(-1);
            _activity.ExecBankID = new NumberWrapper(-2);
            base.OnCloseCommand();
        }
        #endregion
    }
}
