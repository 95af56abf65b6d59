/*
 * A WPF content control shows the attributes of a credit agreement and lets the user work on its
 * liabilities, its provision sub-agreements and its related bank operations. Setting the Agree
 * dependency property builds an _KDAgreeWrapper through a coerce callback. Setting ParentActivity
 * builds the _serviceViewModel that starts bank operations. Commands read these two properties
 * together with ModeOfWork to decide whether they may run, so both should be assigned before the
 * user acts. Liabilities are kept in a lazily built wrapper collection: rows added in the UI are
 * removed outright, stored rows are only flagged and hidden, and ValidateLiabilities checks the
 * surviving rows before a save.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Collections.ObjectModel;

using QUARATOR.Core;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Common;
using QUARATOR.Business.Agree;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Payment;
using QUARATOR.Business.Payment.Implementation;
using QUARATOR.Business.Payment.Implementation.Structures;
using QUARATOR.Business.Payment.Implementation.PaymentParticipants;
using QUARATOR.Business.Payment.Implementation.Accounts;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypicalReason;
using QUARATOR.Business.Client;
using QUARATOR.Business.Money;
using QUARATOR.DesingTimeData;
using QUARATOR.Business.Client.Person;
using QUARATOR.Business.Agree.LegalAgree;
using QUARATOR.Business.BankOperations;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Bookkeeping.OperationFormation;
using QUARATOR.Business.Communications;
using QUARATOR.Business.Communications.Email;
using QUARATOR.Common.Persistence.Blob;
using QUARATOR.Business.Communications.SMS;
using QUARATOR.Business.Conditions;
using QUARATOR.Business.Controls;
using QUARATOR.Business.Directum;
using QUARATOR.Business.Organization;
using QUARATOR.Business.Organization.DataType;
using QUARATOR.Common.Query.Projection;
using QUARATOR.Business.Bookkeeping.ChartOfAccount;
using QUARATOR.Business.Bookkeeping.Operation;
using QUARATOR.Business.Bookkeeping.OperationFormation.Structures;
using QUARATOR.Business.Collateral;
using QUARATOR.Business.Collateral.Arrests;
using QUARATOR.Business.Collateral.Charge;
using QUARATOR.Business.Collateral.DataTypes;
using QUARATOR.Business.Collateral.Deals;
using QUARATOR.Business.Collateral.Deals.Matrix;
using QUARATOR.Business.Payment.Implementation.StatusMachine;
using QUARATOR.Common.Reporting;
using QUARATOR.Common.ShortView;
using QUARATOR.XamlControls.DataActions;
using QUARATOR.XamlControls.DataActions.BlobTypes;
using QUARATOR.XamlControls.DataActions.Communications.Email;
using QUARATOR.XamlControls.DataActions.Communications.SMS;
using QUARATOR.XamlControls.DataActions.Enums;


namespace QUARATOR.Agree.DALDAVEL.Application.Presentations.Controls
{
	/// <summary>
	/// Логика взаимодействия для _KDattributes.xaml
	/// </summary>
	public partial class _KDattributes : RObservableContentControl
	{
		#region constructors

		public _KDattributes()
		{
			// The XAML must be loaded first, because InnerGrid exists only after
			// InitializeComponent.
			this.InitializeComponent();
			// Only the inner grid binds to the control itself, so bindings inside it reach
			// AgreeWrapper, Liabilities and the commands. The control keeps its inherited
			// DataContext, so outer bindings that feed Agree and ParentActivity still resolve
			// against the host's data.
			this.InnerGrid.DataContext = this;
		}

		#endregion

		#region dependency properties
		#region Agree

		// Using a DependencyProperty as the backing store for Agree.  This enables animation, styling, binding, etc...
		public static readonly DependencyProperty AgreeProperty =
			DependencyProperty.Register("Agree", typeof(RCreditAgreeBase), typeof(_KDattributes),
			new FrameworkPropertyMetadata(null, new CoerceValueCallback(pr_AgreeSet)));

		public RCreditAgreeBase Agree
		{
			get { return (RCreditAgreeBase)GetValue(AgreeProperty); }
			set { SetValue(AgreeProperty, value); }
		}

		/// <summary>
		/// The coerce callback is used as a change hook: it builds a new wrapper each time a
		/// RCreditAgreeBase is coerced and returns the value unchanged. A null value, or one of
		/// another type, leaves the previous AgreeWrapper in place.
		/// </summary>
		private static object pr_AgreeSet(DependencyObject d, object value)
		{
			if (value is RCreditAgreeBase)
			{
				RCreditAgreeBase _agree = value as RCreditAgreeBase;
				_KDattributes _this = d as _KDattributes;
				if (_this != null)
				{
					// The AgreeWrapper setter raises PropertyChanged, so anything bound to the
					// wrapper refreshes as soon as a new agreement arrives.
					_this.AgreeWrapper = new _KDAgreeWrapper(_agree, _this);
				}
			}

			return value;
		}

		#endregion

		#region ParentActivity

		// Using a DependencyProperty as the backing store for ParentActivity.  This enables animation, styling, binding, etc...
		public static readonly DependencyProperty ParentActivityProperty =
			DependencyProperty.Register("ParentActivity", typeof(IActivity), typeof(_KDattributes),
			new FrameworkPropertyMetadata(null, new CoerceValueCallback(pr_ParentActivitySet)));

		public IActivity ParentActivity
		{
			get { return (IActivity)GetValue(ParentActivityProperty); }
			set { SetValue(ParentActivityProperty, value); }
		}

		/// <summary>
		/// Works the same way as pr_AgreeSet. Each IActivity value gets a fresh _serviceViewModel,
		/// and null keeps the old one. DecreaseGraphCommand and CalcThreadsPCKCommand call through
		/// _ServiceViewModel, so they need this to have run first.
		/// </summary>
		private static object pr_ParentActivitySet(DependencyObject d, object value)
		{
			if (value is IActivity)
			{
				IActivity _activity = value as IActivity;
				_KDattributes _this = d as _KDattributes;
				if (_this != null)
				{
					_this._ServiceViewModel = new _serviceViewModel(_activity);
				}
			}

			return value;
		}

		#endregion

		#region ErrorsExist

		// Using a DependencyProperty as the backing store for ErrorsExist.  This enables animation, styling, binding, etc...
		public static readonly DependencyProperty ErrorsExistProperty =
			DependencyProperty.Register("ErrorsExist", typeof(bool), typeof(_KDattributes),
			new FrameworkPropertyMetadata(false));

		public bool ErrorsExist
		{
			get { return (bool)GetValue(ErrorsExistProperty); }
			set { SetValue(ErrorsExistProperty, value); }
		}

		#endregion

		#region ModeOfWork

		// Using a DependencyProperty as the backing store for ModeOfWork.  This enables animation, styling, binding, etc...
		public static readonly DependencyProperty ModeOfWorkProperty =
			DependencyProperty.Register("ModeOfWork", typeof(int), typeof(_KDattributes),
			new FrameworkPropertyMetadata((int)1));

		/// <summary>
		/// Defaults to 1. The graph-decrease and PCK commands stay disabled while the value is 0 or
		/// negative. The value is also passed unchanged to the tranche graph activity.
		/// </summary>
		public int ModeOfWork
		{
			get { return (int)GetValue(ModeOfWorkProperty); }
			set { SetValue(ModeOfWorkProperty, value); }
		}

		#endregion
		#endregion

		#region properties
		private _serviceViewModel _ServiceViewModel
		{ get; set; }
		#region wrappers

		private _KDAgreeWrapper _agreeWrapper = null;
		public _KDAgreeWrapper AgreeWrapper
		{
			get { return this._agreeWrapper; }
			set
			{
				this._agreeWrapper = value;
				this.RaisePropertyChanged(() => this.AgreeWrapper);
			}
		}

		#endregion
        /// <summary>
        /// Товарищ обрабатывает кредитную линию ?
        /// </summary>
        private bool _isCreditLineAgree
        {
            // True only for the two credit-line agreement types, RCreditLineAgree and
            // RLegalCreditLineAgree. It is false while no wrapper exists. This is the sole
            // condition for TranshGraphCommand.
            get
            {
                if (AgreeWrapper == null)
                    return false;
                return (AgreeWrapper.Agree is RCreditLineAgree) || (AgreeWrapper.Agree is RLegalCreditLineAgree);
            }
        }
		#region Agree

        private bool b_ShowLiabilitiesGraph;
        public bool ShowLiabilitiesGraph
        {
            get { return b_ShowLiabilitiesGraph; }
            set
            {
                b_ShowLiabilitiesGraph = value;
                RaisePropertyChanged(() => ShowLiabilitiesGraph);
            }
        }
        public bool AgreeLiablilitiesUnic
        {
            get { return b_agreeLiabilitiesUnic; }
            set
            {
                b_agreeLiabilitiesUnic = value;
                RaisePropertyChanged(() => AgreeLiablilitiesUnic);
            }
        }

        public _rAgreeLiablilituWrapperCollection Liabilities
        {
            // The collection is built on the first read that finds Agree set, and later reads
            // return that same instance. While Agree is null the getter returns null and tries
            // again on the next read.
            get
            {
                if (col_liabilities == null)
                {
                    RCreditAgreeBase _agree = this.Agree;
                    if (_agree != null)
                    {
                        col_liabilities = new _rAgreeLiablilituWrapperCollection(_agree);
                    }
                }

                return col_liabilities;
            }
        }

        private _rAgreeLiablilituWrapperCollection col_liabilities = null;

        public _rAgreeLiablilituWrapper SelectedLiability
        {
            get { return u_selectedLiability; }
            set
            {
                u_selectedLiability = value;
                this.RaisePropertyChanged(() => this.SelectedLiability);
            }
        }
        private _rAgreeLiablilituWrapper u_selectedLiability = null;

        private ObservableCollection<object> col_externalObjects = null;
        public ObservableCollection<object> ExtLiabilityObjects
        {
            // Holds two toolbar items bound to the add and delete liability commands, with F8 and
            // F9 gestures. The list is created once, and each item takes the command instance
            // current at that moment.
            get
            {
                if (col_externalObjects == null)
                {
                    col_externalObjects = new ObservableCollection<object>();
                    col_externalObjects.Add(new RViewModelMenuItem()
                    {
                        Icon = QUARATOR.Controls.Images.Plus32X32BitmapImage,
                        ToolTip = "Добавить",
                        ItemCommand = this.AddAgreeLiability,
                        HotKeyText = "F8",
                        Gesture = new KeyGesture(Key.F8)
                    });
                    col_externalObjects.Add(new RViewModelMenuItem()
                    {
                        Icon = QUARATOR.Controls.Images.Delete32X32BitmapImage,
                        ToolTip = "Удалить",
                        ItemCommand = this.DeleteAgreeLiability,
                        HotKeyText = "F9",
                        Gesture = new KeyGesture(Key.F9)
                    });
                }

                return col_externalObjects;
            }
        }

        private bool b_showProvisionAgree;
        public bool ShowProvisionAgree
        {
            get { return b_showProvisionAgree; }
            set
            {
                b_showProvisionAgree = value;
                RaisePropertyChanged(() => ShowProvisionAgree);
            }
        }

        private ObservableCollection<RBaseAgree> _provisionAgreeCollection;
        public ObservableCollection<RBaseAgree> ProvisionAgreeCollection
        {
            get
            {
                // The collection is built once, on the first read after AgreeWrapper exists. It
                // keeps only the sub-agreements whose bank product category ID is 14; others are
                // skipped. The getter assumes the wrapped agreement is an RBaseAgree and that
                // every sub-agreement has a BankProduct with a category value.
                if (_provisionAgreeCollection == null && AgreeWrapper != null)
                {
                    _provisionAgreeCollection = new ObservableCollection<RBaseAgree>();
                    RSubAgreeCollection temp = (AgreeWrapper.Agree as RBaseAgree).SubAgreeCollection;
                    foreach (RBaseAgree _agreeLine in temp)
                    {
                        if (_agreeLine.BankProduct.TypicalAgreeCategoryID.Value == 14)
                        {
                            _provisionAgreeCollection.Add(_agreeLine);
                        }
                    }
                    // The total depends on this collection, but the total is not a stored field,
                    // so its binding is told to re-read it here once the filtered list exists.
                    RaisePropertyChanged(() => ProvisionAgreeTotalSum);
                }

                return _provisionAgreeCollection;
            }
        }

        public ISum ProvisionAgreeTotalSum
        {
            get
            {
                // Adds the amounts in minimal currency units and labels the result with the main
                // agreement's currency. For example, provision sub-agreements of 150000 and 50000
                // units give RSum(AgreeCurrency, 200000). The result is null when the collection
                // cannot be built yet, and zero when the collection is empty.
                if (ProvisionAgreeCollection != null)
                {
                    decimal _sum = 0;
                    foreach (RBaseAgree _provAgr in ProvisionAgreeCollection)
                    {
                        _sum += _provAgr.Summ.AmountInMinimalUnit.Value;
                    }
                    return new RSum(this.Agree.AgreeCurrency, _sum);
                }

                return null;
            }
        }

        #endregion
        #region Операции по графику выдачи
        protected decimal _graphDecreaseOpid
        {
            get
            {
                // The operation ID comes from the parent activity, and GraphDecreaseOPID wraps a
                // nullable decimal, hence the double Value. The getter returns -1 if the parent is
                // not an RBaseAgreeActivity or no ID is set; the can-execute check treats -1 as
                // disabled.
                RBaseAgreeActivity _activity = ParentActivity as RBaseAgreeActivity;

                if (_activity != null && _activity.GraphDecreaseOPID != null && _activity.GraphDecreaseOPID.Value != null)
                {
                    return _activity.GraphDecreaseOPID.Value.Value;
                }
                return -1;
            }
        }

        protected decimal _PCKOpid
        {
            get
            {
                // Follows the same lookup as _graphDecreaseOpid but reads PCK_OPID, with -1
                // meaning no operation is configured.
                RBaseAgreeActivity _activity = ParentActivity as RBaseAgreeActivity;

                if (_activity != null && _activity.PCK_OPID != null && _activity.PCK_OPID.Value != null)
                {
                    return _activity.PCK_OPID.Value.Value;
                }
                return -1;
            }
        } 

        private ICommand _decreaseGraphCommand = null;
        public ICommand DecreaseGraphCommand
        {
            get
            {
                if (_decreaseGraphCommand == null)
                    _decreaseGraphCommand = new RDelegateCommand(delegate()
                    {
                        pr_decreaseGraphCommand();
                    }, delegate()
                    {
                        return pr_canDecreaseGraphCommand();
                    });

                return _decreaseGraphCommand;
            }
        }

        private bool pr_canDecreaseGraphCommand()
        {
            // Enabled only when an operation ID is configured, the mode is positive, and the
            // agreement has already been saved, meaning it is not New.
            return _graphDecreaseOpid > 0 && ModeOfWork > 0 && this.Agree != null && !this.Agree.New;
        }

        private void pr_decreaseGraphCommand()
        {
            // _ServiceViewModel is created by the ParentActivity coerce callback, so the parent
            // activity must have been assigned before this runs.
            _ServiceViewModel.StartBankOperation(GraphDecreaseOperation, GraphDecreaseOperationParameters);
        }

        private ITypicalOperation u_graphDecreaseOperation = null;
        public ITypicalOperation GraphDecreaseOperation
        {
            get
            {
                if (u_graphDecreaseOperation == null)
                {
                    // The typical operation is looked up once, with the ID current at first read,
                    // and cached afterwards. A later change of parent activity does not update it.
                    u_graphDecreaseOperation =
                        REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation((long)_graphDecreaseOpid);
                }

                return u_graphDecreaseOperation;
            }
        }
        public RNamedNullableValueListBase GraphDecreaseOperationParameters
        {
            get 
            {
                // Returns a new, empty parameter list on every read, so the operation starts with
                // no preset values.
                return new RNamedNullableValueList(); 
            }
        }

        private ICommand _calcThreadsPCKCommand = null;
        public ICommand CalcThreadsPCKCommand
        {
            get
            {
                if (_calcThreadsPCKCommand == null)
                    _calcThreadsPCKCommand = new RDelegateCommand(delegate()
                    {
                        pr_calcThreadsPCKCommand();
                    }, delegate()
                    {
                        return pr_canCalcThreadsPCKCommand();
                    });

                return _calcThreadsPCKCommand;
            }
        }

        private bool pr_canCalcThreadsPCKCommand()
        {
            // Uses the same gating as the graph-decrease command, but keyed on the PCK operation
            // ID.
            return _PCKOpid > 0 && ModeOfWork > 0 && this.Agree != null && !this.Agree.New;
        }

        private void pr_calcThreadsPCKCommand()
        {
            _ServiceViewModel.StartBankOperation(PCKOperation, PCKOperationParameters);
        }

        private ITypicalOperation u_PCKOperation = null;
        public ITypicalOperation PCKOperation
        {
            get
            {
                if (u_PCKOperation == null)
                {
                    // Cached on first read, like GraphDecreaseOperation.
                    u_PCKOperation =
                        REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation((long)_PCKOpid);
                }

                return u_PCKOperation;
            }
        }
        public RNamedNullableValueListBase PCKOperationParameters
        {
            get
            {
                return new RNamedNullableValueList();
            }
        }

        
        private ICommand _provisionAgreeCommand = null;
        public ICommand ProvisionAgreeCommand
        {
            get
            {
                if (_provisionAgreeCommand == null)
                    _provisionAgreeCommand = new RDelegateCommand(delegate()
                    {
                        pr_provisionAgreeCommand();
                    }, delegate()
                    {
                        return pr_canProvisionAgreeCommand();
                    });

                return _provisionAgreeCommand;
            }
        }

        private bool pr_canProvisionAgreeCommand()
        {
            // Reading ProvisionAgreeCollection here may build it on first use. The command is
            // disabled when no provision sub-agreements were found.
            return ProvisionAgreeCollection != null && ProvisionAgreeCollection.Count > 0;
        }

        private void pr_provisionAgreeCommand()
        {
            // Toggles the visibility flag. Both the open and the close commands call this method,
            // so each one flips the panel rather than forcing a fixed state.
            ShowProvisionAgree = !ShowProvisionAgree;
        }

        private ICommand _CloseProvisionAgreeCommand = null;
        public ICommand CloseProvisionAgreeCommand
        {
            get
            {
                if (_CloseProvisionAgreeCommand == null)
                    _CloseProvisionAgreeCommand = new RDelegateCommand( delegate()
                    {
                        pr_provisionAgreeCommand();
                    }, delegate()
                    {
                        return pr_canProvisionAgreeCommand();
                    });

                return _CloseProvisionAgreeCommand;
            }
        }

        #region График выдачи кредитной линии по траншам
        private ICommand _transhGraphCommand = null;
        public ICommand TranshGraphCommand
        {
            get
            {
                if (_transhGraphCommand == null)
                    _transhGraphCommand = new RDelegateCommand(delegate()
                    {
                        pr_transhGraphCommand();
                    }, delegate()
                    {
                        return pr_canTranshGraphCommand();
                    });

                return _transhGraphCommand;
            }
        }

        private bool pr_canTranshGraphCommand()
        {
            return _isCreditLineAgree;
        }

        private void pr_transhGraphCommand()
        {
            // ParentActivity is cast directly to RBasePhaseActivity to get its ScriptState, so
            // this throws if the parent is of another type. The final argument is passed as null.
            RCreditLineTranshGraphicActivity _activity = new RCreditLineTranshGraphicActivity(((RBasePhaseActivity)ParentActivity).ScriptState, this.ModeOfWork, this.Agree, null);
            // The new activity is registered as a child before Start, so it is already attached to
            // the parent when it opens. The parent is also passed as the visual owner, and the
            // string is the window title.
            ParentActivity.AddChildActivity(_activity);
            _activity.Start(new ActivityParameters(), ParentActivity as IVisualActivity, "График выдачи траншей");
        }
        #endregion
        #region Привязка обязательств

        private ICommand _addLiabilityCommand = null;
        /// <summary>
        /// Add AgreeLiability command
        /// </summary>
        public ICommand AddAgreeLiability
        {
            get
            {
                if (_addLiabilityCommand == null)
                    _addLiabilityCommand = new RDelegateCommand(
                                                delegate(object p)
                                                {
                                                    addLiability();
                                                },
                                                delegate(object p)
                                                {
                                                    return canaddLiability();
                                                }
                                            );

                return _addLiabilityCommand;
            }
        }

        private bool canaddLiability()
        {
            // A new liability needs the agreement's ID, so adding is allowed only once the
            // agreement has a positive ID. This also ensures that Agree is set, so Liabilities can
            // be built.
            return this.Agree != null && this.Agree.ID > 0;
        }

        private void addLiability()
        {
            // The liability row is flagged New so that it can be told apart from rows that are
            // already stored.
            var newAgreeLiablility = new RAgreeLiability(this.Agree.ID)
            {
                New = true
            };


            _rAgreeLiablilituWrapper _agreeLiaility = new _rAgreeLiablilituWrapper(newAgreeLiablility, true);

            // Reading Liabilities may build the collection at this point; the new row is then
            // appended to the end of it.
            this.Liabilities.Add(_agreeLiaility);
        }

        private ICommand _deleteLiabilityCommand = null;
        /// <summary>
        /// Delete AgreeLiability command
        /// </summary>
        public ICommand DeleteAgreeLiability
        {
            get
            {
                if (_deleteLiabilityCommand == null)
                    _deleteLiabilityCommand = new RDelegateCommand(
                                                delegate(object p)
                                                {
                                                    deleteLiability();
                                                },
                                                delegate(object p)
                                                {
                                                    return pr_canDeleteAgreeLiability();
                                                }
                                            );
                return _deleteLiabilityCommand;
            }
        }

        private void deleteLiability()
        {
            // Rows created in this session are simply dropped from the collection. Stored rows are
            // kept and only flagged, so the deletion is still present in the data.
            if (SelectedLiability.AddedFromInterface)
            {
                this.Liabilities.Remove(SelectedLiability);
            }
            else
            {
                SelectedLiability.IsDelete = true;
                // The default collection view is filtered so that flagged rows disappear from the
                // grid while staying in Liabilities. Assigning Filter again on each delete makes
                // the view re-evaluate every row.
                CollectionViewSource.GetDefaultView(Liabilities).Filter = delegate(object ob)
                {
                    var item = ob as _rAgreeLiablilituWrapper;
                    if (item == null) return false;
                    return !item.IsDelete;
                };
            }
        }

        private bool pr_canDeleteAgreeLiability()
        {
            return SelectedLiability != null;
        }

        protected bool DeleteFileter(object obj)
        {
            // This predicate works on RAgreeLiability objects, not on the wrappers, and hides
            // those marked Deleted. Any other object type is rejected.
            RAgreeLiability _item = obj as RAgreeLiability;
            return _item != null && !_item.Deleted;
        }


        private bool b_agreeLiabilitiesUnic = true;

        public bool ValidateLiabilities()
        {
            // The flag is reset first, so a duplicate found in an earlier call does not stay
            // reported once it is fixed.
            AgreeLiablilitiesUnic = true;

            // Every pair of rows not flagged for deletion is compared with Equals, which costs
            // O(n²). For example, with rows A, B and C where A equals C, the pair i=0, j=2
            // matches, the uniqueness flag turns false and validation stops at once.
            for (int i = 0; i < Liabilities.Count; i++)
            {
                if (!Liabilities[i].IsDelete)
                {
                    for (int j = 0; j < Liabilities.Count; j++)
                    {
                        if (i != j && !Liabilities[j].IsDelete && Liabilities[i].Equals(Liabilities[j]))
                        {
                            AgreeLiablilitiesUnic = false;
                            return false;
                        }
                    }
                }
            }


            // This second pass runs only when no duplicates were found. Each surviving row has its
            // highlight cleared, and the first row with no agreement ID or a zero minimum
            // threshold gets a border of 1 and ends validation. Rows after that first failure keep
            // whatever thickness they had before.
            foreach (var _liabWrapper in Liabilities)
            {
                if (!_liabWrapper.IsDelete)
                {
                    _liabWrapper.MinSumBorderThikness = 0;
                    if (
                            _liabWrapper.AgreeLiability.AgreementID <= 0 ||
                            _liabWrapper.AgreeLiability.ThresholdMinSum == 0
                    )
                    {
                        _liabWrapper.MinSumBorderThikness = 1;
                        return false;
                    }
                }
            }

            // Reached only when all surviving rows are unique and each has an agreement ID and a
            // non-zero minimum threshold. An empty collection also passes.
            return true;
        }

        #endregion

        #endregion
        #endregion
    }

}
