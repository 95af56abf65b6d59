/*
 * Backs a contractor editing panel. The bound Contractor is held in a dependency property, while
 * ContractorType and INNMask are plain properties computed from it on each read. Replacing
 * Contractor, or changing its type through ContractorType, raises change notifications for both,
 * so bindings re-read them. The country list is read once from the environment's address manager
 * and kept for the life of the view. The contractor type list is rebuilt on every read.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Address;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Client;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Legal;
using QUARATOR.Business.Money;
using QUARATOR.Business.Payment;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.View.Core;

namespace QUARATOR.Payment.DALDAVEL.Presentation {
  /// <summary>
  /// Interaction logic for OperPhaseContragentView.xaml
  /// </summary>
  public partial class OperPhaseContragentView : RObservableContentControl {
    /// <summary>
    /// Its change callback keeps the derived ContractorType and INNMask bindings in step whenever a
    /// different contractor is assigned.
    /// </summary>
    public static readonly DependencyProperty ContractorProperty =
      DependencyProperty.Register("Contractor", typeof(RBaseRemittanceContractor), typeof(OperPhaseContragentView),
      new PropertyMetadata(ContractorPropertyUpdated));
    public static readonly DependencyProperty IsReadOnlyProperty =
      DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(OperPhaseContragentView));
    public static readonly DependencyProperty TypeIsReadOnlyProperty =
      DependencyProperty.Register("TypeIsReadOnly", typeof(bool), typeof(OperPhaseContragentView));
    private ICollection<ICountry> countries;
    public OperPhaseContragentView() {
      InitializeComponent();
    }
    public RBaseRemittanceContractor Contractor {
      get { return (RBaseRemittanceContractor)GetValue(ContractorProperty); }
      set { SetValue(ContractorProperty, value); }
    }
    /// <summary>
    /// Only notifications are raised here and the contractor object is not touched, so a null
    /// contractor simply makes the derived properties fall back to their defaults.
    /// </summary>
    private static void ContractorPropertyUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      OperPhaseContragentView v = d as OperPhaseContragentView;
      if (v != null) {
        v.RaisePropertyChanged("INNMask");
        v.RaisePropertyChanged("ContractorType");
      }
    }
    public bool IsReadOnly {
      get { return (bool)GetValue(IsReadOnlyProperty); }
      set { SetValue(IsReadOnlyProperty, value); }
    }
    public bool TypeIsReadOnly {
      get { return (bool)GetValue(TypeIsReadOnlyProperty); }
      set { SetValue(TypeIsReadOnlyProperty, value); }
    }

    /// <summary>
    /// Loaded on first read and never refreshed, so later changes to the environment's country
    /// collection are not picked up by this view.
    /// </summary>
    public ICollection<ICountry> Countries {
      get {
        if (countries == null) {
          countries = REnvironment.Current.SystemPreferences.AddressManager.CountryCollection;
        }
        return countries;
      }
    }

    public IDictionary<RemittanceRecipientType, string> ContractorTypes {
      get {
        return EnumUtility.GetDictionary<RemittanceRecipientType>(false);
      }
    }
    /// <summary>
    /// With no contractor the getter reports NaturalPerson and the setter does nothing, so a type
    /// chosen before Contractor is bound is dropped without notice.
    /// </summary>
    public RemittanceRecipientType ContractorType {
      get { return Contractor != null ? Contractor.Type : RemittanceRecipientType.NaturalPerson; }
      set {
        if (Contractor != null) {
          Contractor.Type = value;
          RaisePropertyChanged("ContractorType");
          RaisePropertyChanged("INNMask");
        }
      }
    }
    /// <summary>
    /// Uses the legal-entity INN mask for LegalPerson and LegalIndividual and the client mask for
    /// any other type or when no contractor is set. For example, switching Type from NaturalPerson
    /// to LegalPerson changes the mask, which the ContractorType setter announces.
    /// </summary>
    public string INNMask {
      get {
        string result = RBaseClient.MaskForEnterINN;
        if (Contractor != null) {
          if (Contractor.Type == RemittanceRecipientType.LegalPerson
            || Contractor.Type == RemittanceRecipientType.LegalIndividual) {
            result = RBaseLegal.MaskForEnterINN;
          }
        }
        return result;
      }
    }
  }
}
