/*
 * Drives the payment direction panel. The user picks a direction, which narrows the department
 * list, and then finds an agreement by account number. Direction and CreationDepartment share one
 * change callback that drops the cached department list, recomputes it, fills AgreeDepartment for
 * outgoing payments and revalidates. Validation errors are stored under the names
 * SelectedDirection and SelectedAgree, the wrapper properties the view binds to, so CheckProperty
 * must run after either Direction or Agree changes. FindAgree needs AccountNumber and
 * AgreeDepartment to be set first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using QUARATOR.Business.Agree;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Payment;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.View.Core;

namespace QUARATOR.Payment.DALDAVEL.Presentation {
  /// <summary>
  /// Interaction logic for OperPhaseRemittanceDirectionView.xaml
  /// </summary>
  public partial class OperPhaseRemittanceDirectionView : RObservableContentControl {
    public static readonly DependencyProperty DirectionProperty =
      DependencyProperty.Register("Direction", typeof(RemittanceDirection), typeof(OperPhaseRemittanceDirectionView), new PropertyMetadata(DirectionPropertyUpdated));
    /// <summary>
    /// Its callback revalidates, so the missing-agreement error clears as soon as an agreement is
    /// assigned.
    /// </summary>
    public static readonly DependencyProperty AgreeProperty =
      DependencyProperty.Register("Agree", typeof(RBaseAgree), typeof(OperPhaseRemittanceDirectionView), new PropertyMetadata(AgreePropertyUpdated));

    public static readonly DependencyProperty IsReadOnlyProperty =
      DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(OperPhaseRemittanceDirectionView));

    public static readonly DependencyProperty GetAgreeTypicalOperationProperty =
      DependencyProperty.Register("GetAgreeTypicalOperation", typeof(ITypicalOperation), typeof(OperPhaseRemittanceDirectionView));

    public static readonly DependencyProperty GetAgreeTypicalOperationParametersProperty =
      DependencyProperty.Register("GetAgreeTypicalOperationParameters", typeof(RNamedNullableValueListBase), typeof(OperPhaseRemittanceDirectionView));

    public static readonly DependencyProperty IsParentFormEnabledProperty =
     DependencyProperty.Register("IsParentFormEnabled", typeof(bool), typeof(OperPhaseRemittanceDirectionView));

    /// <summary>
    /// Shares DirectionPropertyUpdated with Direction because the department filter depends on both
    /// values.
    /// </summary>
    public static readonly DependencyProperty CreationDepartmentProperty =
      DependencyProperty.Register("CreationDepartment", typeof(RDepartment), typeof(OperPhaseRemittanceDirectionView), new PropertyMetadata(DirectionPropertyUpdated));

    /// <summary>
    /// Has no change callback, so setting it alone rebuilds nothing. FindAgree reads it to check
    /// the account's settlement bank.
    /// </summary>
    public static readonly DependencyProperty AgreeDepartmentProperty =
      DependencyProperty.Register("AgreeDepartment", typeof(RDepartment), typeof(OperPhaseRemittanceDirectionView)); 
    private List<IDepartment> allDepartments;
    /// <summary>
    /// Filtered list derived from AllDepartments. It is set to null whenever Direction or
    /// CreationDepartment changes, so the next read rebuilds it.
    /// </summary>
    private List<IDepartment> departments;
    private string accountNumber;

    public OperPhaseRemittanceDirectionView() {
      InitializeComponent();
    }

    public IDictionary<RemittanceDirection, string> DirectionTypes {
      get {
        return EnumUtility.GetDictionary<RemittanceDirection>(false);
      }
    }

    public RemittanceDirection Direction {
      get { return (RemittanceDirection)GetValue(DirectionProperty); }
      set { SetValue(DirectionProperty, value); }
    }

    /// <summary>
    /// Bindable wrapper over Direction that also announces itself, so errors recorded under its
    /// name reach the bound control.
    /// </summary>
    public RemittanceDirection SelectedDirection {
      get { return Direction; }
      set {
        Direction = value;
        RaisePropertyChanged(() => SelectedDirection);
      }
    }


    public List<IDepartment> AllDepartments {
      get {
        if (allDepartments == null) {
          // Keeps departments whose numeric status is 130 or 131, ordered by name. The list is
          // built on first read and not refreshed afterwards.
          allDepartments = RDepartmentCollection.DepartmentsCollection
                                                .Where(d => ((int)d.Status) == 131 || ((int)d.Status) == 130)
                                                .OrderBy(o => o.Name)
                                                .ToList();
        }
        return allDepartments;
      }
    }

    public List<IDepartment> Departments {
      get {
        // Stays null until CreationDepartment is set, and stays null on every read while the
        // direction is NoDirection. Example: with departments A, B, C and creation department B,
        // Output yields [B] and Input yields [A, C].
        if (departments == null && CreationDepartment != null) {
          if (Direction == RemittanceDirection.Output) {
            departments = AllDepartments.Where(d => d.ID == CreationDepartment.ID).ToList();
          } else if (Direction == RemittanceDirection.Input) {
            departments = AllDepartments.Where(d => d.ID != CreationDepartment.ID).ToList();
          }
        }
        return departments;
      }
    }

    public string AccountNumber {
      get {
        // Null or empty is normalised to an empty string, so FindAgree and its message text never
        // receive null from this getter.
        if (string.IsNullOrEmpty(accountNumber)) {
          accountNumber = string.Empty;
        }
        return accountNumber;
      }
      set {
        accountNumber = value;
        RaisePropertyChanged(() => AccountNumber);
      }
    }

    public RBaseAgree Agree {
      get { return (RBaseAgree)GetValue(AgreeProperty); }
      set { SetValue(AgreeProperty, value); }
    }
    public RBaseAgree SelectedAgree {
      get { return Agree; }
      set {
        Agree = value;
        RaisePropertyChanged(() => SelectedAgree);
      }
    }

    public bool IsReadOnly {
      get { return (bool)GetValue(IsReadOnlyProperty); }
      set { SetValue(IsReadOnlyProperty, value); }
    }
    public ITypicalOperation GetAgreeTypicalOperation {
      get { return (ITypicalOperation)GetValue(GetAgreeTypicalOperationProperty); }
      set { SetValue(GetAgreeTypicalOperationProperty, value); }
    }
    public RNamedNullableValueListBase GetAgreeTypicalOperationParameters {
      get { return (RNamedNullableValueListBase)GetValue(GetAgreeTypicalOperationParametersProperty); }
      set { SetValue(GetAgreeTypicalOperationParametersProperty, value); }
    }

    public bool IsParentFormEnabled {
      get { return (bool)GetValue(IsParentFormEnabledProperty); }
      set { SetValue(IsParentFormEnabledProperty, value); }
    }

    public RDepartment CreationDepartment {
      get { return (RDepartment)GetValue(CreationDepartmentProperty); }
      set { SetValue(CreationDepartmentProperty, value); }
    }

    public RDepartment AgreeDepartment {
      get { return (RDepartment)GetValue(AgreeDepartmentProperty); }
      set { SetValue(AgreeDepartmentProperty, value); }
    }

    private static void DirectionPropertyUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      OperPhaseRemittanceDirectionView v = d as OperPhaseRemittanceDirectionView;
      if (v != null) {
        // The cache must be cleared before the notification, or the bound list would still show
        // the old filter.
        v.departments = null;
        v.RaisePropertyChanged(() => v.Departments);
        // For Output the list holds at most the creation department, so its first entry becomes
        // AgreeDepartment. The as-cast yields null if that entry is not an RDepartment. Input
        // leaves AgreeDepartment unchanged.
        if (v.Direction == RemittanceDirection.Output && v.Departments != null && v.Departments.Count > 0) {
          v.AgreeDepartment = v.Departments[0] as RDepartment;
        }
        v.CheckProperty();
        v.RaisePropertyChanged(() => v.SelectedDirection);
      }
     
    }

    private static void AgreePropertyUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      OperPhaseRemittanceDirectionView v = d as OperPhaseRemittanceDirectionView;
      if (v != null) {
        v.RaisePropertyChanged(() => v.SelectedAgree);
        v.CheckProperty();
      }
    }
    private void CheckProperty() {
      // Both errors are removed first so a fixed problem leaves no stale message. After that, at
      // most one error is added.
      RemoveError("SelectedDirection");
      RemoveError("SelectedAgree");
      // A missing direction is reported first. An agreement is required only once Output or Input
      // is chosen.
      if (Direction == RemittanceDirection.NoDirection) {
        AddError("SelectedDirection", "Не указано направление платежа");
      } else if (Direction == RemittanceDirection.Output
        || Direction == RemittanceDirection.Input) {
        if (Agree == null) {
          AddError("SelectedAgree", "Не выбран договор");
        }
      }
    }
    /// <summary>
    /// AgreeDepartment should be set before the search; while it is unset no agreement is
    /// accepted and the error text shows no department. An agreement is accepted only if it owns
    /// the account, has StateID 1 and is settled in AgreeDepartment's bank. Otherwise Agree keeps
    /// its previous value and an error box is shown.
    /// </summary>
    private void FindAgree() {
      RBaseAgree agree = null;
      RAccount account = RAccount.GetAccount(AccountNumber);
      if (account != null) {
        agree = account.Owner as RBaseAgree;
        if (agree != null
          && agree.StateID == 1
          && AgreeDepartment != null
          && account.SettlementBank.ID == AgreeDepartment.Bank.ID) {
          Agree = agree;
        } else {
          // Clearing the local lets the single check below report both a missing account and a
          // rejected agreement.
          agree = null;
        }
      }
      if (agree == null) {
        StringBuilder msg = new StringBuilder();
        msg.AppendLine("Не найден действующий договор по счету: " + AccountNumber);
        msg.AppendLine("в подразделении: " + (AgreeDepartment != null ? AgreeDepartment.Name : string.Empty));
        MessageBox.Show(msg.ToString(), "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
      }
    }

    public System.Windows.Input.ICommand FindAgreeByAccountNumberCommand {
      get {
        // Each read creates a new command object that runs FindAgree with the current
        // AccountNumber and AgreeDepartment.
        return new RDelegateCommand(() => FindAgree());
      }
    }
  }
}
