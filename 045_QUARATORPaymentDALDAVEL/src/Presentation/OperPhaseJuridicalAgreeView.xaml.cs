/*
 * Exposes read-only views of a legal agreement for display. The entity, currency, main account,
 * department and formatted address are all derived from the Agree dependency property on each
 * read. Nothing is cached, so when Agree changes the callback raises notifications for every
 * derived property and bindings fetch fresh values. With no agreement each derived value is null,
 * and the address is an empty string.
 */
using System.Linq;
using System.Windows;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Agree.LegalAgree;
using QUARATOR.Business.Address;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Legal;
using QUARATOR.Business.Money;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.View.Core;

namespace QUARATOR.Payment.DALDAVEL.Presentation {
  /// <summary>
  /// Interaction logic for OperPhaseJuridicalAgreeView.xaml
  /// </summary>
  public partial class OperPhaseJuridicalAgreeView : RObservableContentControl {
    /// <summary>
    ///  Свойство для хранения договора
    /// </summary>
    public static readonly DependencyProperty AgreeProperty =
      DependencyProperty.Register("Agree", typeof(RLegalAgree), typeof(OperPhaseJuridicalAgreeView), new PropertyMetadata(ViewPropertyUpdated));

    public OperPhaseJuridicalAgreeView() {
      InitializeComponent();
    }

    /// <summary>
    /// Договор
    /// </summary>
    public RLegalAgree Agree {
      get { return (RLegalAgree)GetValue(AgreeProperty); }
      set { SetValue(AgreeProperty, value); }
    }

    /// <summary>
    /// Юр лицо
    /// </summary>
    public ILegal Juridical {
      get { return (Agree != null) ? Agree.Owner : null; }
    }

    /// <summary>
    /// Валюта договора
    /// </summary>
    public ICurrency AgreeCurrency {
      get { return (Agree != null) ? Agree.AgreeCurrency : null; }
    }

    /// <summary>
    /// счет договора в валюте договора
    /// </summary>
    public IAccount MainAgreeAccount {
      get {
        IAccount result = null;
        if (Agree != null) {
          IAccountCollection accounts = Agree.Accounts;
          if (accounts.Count() > 0) {
            // Takes the first account in the agreement's own currency whose account type ID, or
            // parent type ID, is 21 and whose application state ID is 1. If no account matches,
            // the result stays null.
            result = accounts.Where(o => o.Currency == AgreeCurrency
              && (o.AccountType.ID == 21m
              || o.AccountType.ParentAccountType.ID == 21m)
              && o.State.ApplicationStateID == 1).FirstOrDefault();
          }
        }
        return result;
      }
    }

    /// <summary>
    /// подразделение оформления договора
    /// </summary>
    public IDepartment AgreeDepartment {
      get { return (Agree != null) ? Agree.CreateDepartment : null; }
    }
    /// <summary>
    /// адрес юрлица
    /// </summary>
    public string Address {
      get {
        string result = string.Empty;
        if (Agree != null) {
          // The address is built by the shared address helper with template 6 for the agreement
          // owner, which is cast to RLegal.
          result = RAddress.GetObjectFullAddressByTemplate(6m, (RLegal)Juridical);
        }
        return result;
      }
    }
    /// <summary>
    /// Juridical, AgreeCurrency and the other derived properties have no storage of their own, so
    /// this list must name each of them. A new derived property left out here would show stale data
    /// after Agree changes.
    /// </summary>
    private static void ViewPropertyUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      OperPhaseJuridicalAgreeView v = d as OperPhaseJuridicalAgreeView;
      if (v != null) {
        v.RaisePropertyChanged(() => v.Juridical);
        v.RaisePropertyChanged(() => v.MainAgreeAccount);
        v.RaisePropertyChanged(() => v.AgreeCurrency);
        v.RaisePropertyChanged(() => v.AgreeDepartment);
        v.RaisePropertyChanged(() => v.Address);
      }
    }
  }
}
