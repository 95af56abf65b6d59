/*
 * Builds and keeps up to date the list of legal-payment parameters that a WPF control shows for
 * one provider payment. Changes to Parameters, KindOfLegalPaymentList, RecipientPointOfService,
 * CreationDate or TemplateParameters reach static callbacks. These callbacks either rebuild the
 * list through CreateParameters or only detach the value-change handlers. A rebuild picks a
 * template, adds any parameters that are missing, subscribes to their changes, applies hidden
 * state and refreshes dependent accepted-value lists. Later value changes repeat the hidden and
 * dependency steps. A command runs parse commands keyed by parameter code, and two converters look
 * up a parameter's template entry by code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Payment;
using QUARATOR.Core;
using QUARATOR.View.Core;
using System.Windows.Data;
using System.Diagnostics.CodeAnalysis;
using QUARATOR.Common;
using System.ComponentModel;
using QUARATOR.Collection;
namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    public partial class LegalPaymentParametersView : RObservableContentControl
    {
        /// <summary>
        /// A change here rebuilds the list only when Parameters is non-null and either
        /// KindOfLegalPaymentList or TemplateParameters is set; otherwise handlers are only
        /// detached.
        /// </summary>
        public static readonly DependencyProperty ParametersProperty = DependencyProperty.Register("Parameters",
            typeof(RProviderLegalPaymentParameterCollection), typeof(LegalPaymentParametersView), new PropertyMetadata(new PropertyChangedCallback(ParametersPropertyUpdated)));

        public static readonly DependencyProperty KindOfLegalPaymentListProperty = DependencyProperty.Register("KindOfLegalPaymentList",
            typeof(RKindOfLegalPaymentCollection), typeof(LegalPaymentParametersView), new PropertyMetadata(new PropertyChangedCallback(KindOfLegalPaymentListUpdated)));

        public static readonly DependencyProperty RecipientPointOfServiceProperty = DependencyProperty.Register("RecipientPointOfService",
            typeof(RPointOfService), typeof(LegalPaymentParametersView), new PropertyMetadata(new PropertyChangedCallback(RecipientPointOfServiceUpdated)));

        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly",
            typeof(Boolean), typeof(LegalPaymentParametersView));

        /// <summary>
        /// Shares the KindOfLegalPaymentList callback, so a date change rebuilds only when
        /// KindOfLegalPaymentList and Parameters are both set. The date then selects which of the
        /// kind's templates applies.
        /// </summary>
        public static readonly DependencyProperty CreationDateProperty = DependencyProperty.Register("CreationDate",
            typeof(DateTime?), typeof(LegalPaymentParametersView), new PropertyMetadata(new PropertyChangedCallback(KindOfLegalPaymentListUpdated)));

        public static readonly DependencyProperty TemplateParametersProperty = DependencyProperty.Register("TemplateParameters",
            typeof(RTypicalLegalPaymentTemplate), typeof(LegalPaymentParametersView), new PropertyMetadata(new PropertyChangedCallback(TemplateParametersUpdated)));

        /// <summary>
        /// Maps a parameter code to the command that parses that parameter's value; ParseParameter
        /// and CanParseParameter read it, and it may be null.
        /// </summary>
        public static readonly DependencyProperty ParseParameterValueCommandsProperty = DependencyProperty.Register("ParseParameterValueCommands",
            typeof(Dictionary<string, IParseLegalPaymentParameterCommand>), typeof(LegalPaymentParametersView));

        public LegalPaymentParametersView()
        {
            InitializeComponent();
            // Starts empty so FindInHiddenParameters can iterate before the first rebuild has
            // computed the hidden set.
            this.hiddenParameters = new List<RProviderLegalPaymentParameter>();
        }

        private RKindOfLegalPayment kindOfLegalPayment;
        public RKindOfLegalPayment KindOfLegalPayment
        {
            get { return this.kindOfLegalPayment; }
            set { this.kindOfLegalPayment = value; this.RaisePropertyChanged("KindOfLegalPayment"); }
        }

        private RProviderLegalPaymentParameterCollection parametersToView;
        public RProviderLegalPaymentParameterCollection ParametersToView
        {
            // Created lazily from Parameters.ProviderLegalPayment and returns null while
            // Parameters is null. Once created it is kept, and each rebuild clears and refills
            // this same instance.
            get
            {
                if (this.parametersToView == null && this.Parameters != null)
                {
                    this.parametersToView = new RProviderLegalPaymentParameterCollection(this.Parameters.ProviderLegalPayment);
                }
                return this.parametersToView;
            }
            set { this.parametersToView = value; this.RaisePropertyChanged("ParametersToView"); }
        }

        public RProviderLegalPaymentParameterCollection Parameters
        {
            get { return (RProviderLegalPaymentParameterCollection)this.GetValue(LegalPaymentParametersView.ParametersProperty); }
            set { this.SetValue(LegalPaymentParametersView.ParametersProperty, value); }
        }

        public RPointOfService RecipientPointOfService
        {
            get { return (RPointOfService)this.GetValue(LegalPaymentParametersView.RecipientPointOfServiceProperty); }
            set { this.SetValue(LegalPaymentParametersView.RecipientPointOfServiceProperty, value); }
        }

        public RKindOfLegalPaymentCollection KindOfLegalPaymentList
        {
            get { return (RKindOfLegalPaymentCollection)this.GetValue(LegalPaymentParametersView.KindOfLegalPaymentListProperty); }
            set { this.SetValue(LegalPaymentParametersView.KindOfLegalPaymentListProperty, value); }
        }

        public Boolean IsReadOnly
        {
            get { return (Boolean)this.GetValue(LegalPaymentParametersView.IsReadOnlyProperty); }
            set { this.SetValue(LegalPaymentParametersView.IsReadOnlyProperty, value); }
        }

        public DateTime? CreationDate
        {
            get { return (DateTime?)this.GetValue(LegalPaymentParametersView.CreationDateProperty); }
            set { this.SetValue(LegalPaymentParametersView.CreationDateProperty, value); }
        }

        public RTypicalLegalPaymentTemplate TemplateParameters
        {
            get { return (RTypicalLegalPaymentTemplate)this.GetValue(LegalPaymentParametersView.TemplateParametersProperty); }
            set { this.SetValue(LegalPaymentParametersView.TemplateParametersProperty, value); }
        }

        public Dictionary<string, IParseLegalPaymentParameterCommand> ParseParameterValueCommands
        {
            get { return (Dictionary<string, IParseLegalPaymentParameterCommand>)this.GetValue(ParseParameterValueCommandsProperty); }
            set { this.SetValue(ParseParameterValueCommandsProperty, value); }
        }

        /// <summary>
        /// Callers reach this only with Parameters non-null. Detaching first stops items from an
        /// earlier build from still calling ParameterValue_PropertyChanged after they leave the
        /// list.
        /// </summary>
        private void CreateParameters()
        {
            this.Unsigned_ParameterValue_PropertyChanged();
            this.ParametersToView.Clear();
            RTypicalLegalPaymentTemplateParameterCollection parametersTemplate = null;
            // KindOfLegalPaymentList takes priority over TemplateParameters. If the list is set
            // but has no kind matching the payment's KindOfPayment, no template is found and the
            // view stays empty.
            if (this.KindOfLegalPaymentList != null)
            {
                this.KindOfLegalPayment = this.KindOfLegalPaymentList.FindByTypicalKindOfPaymentID(this.Parameters.ProviderLegalPayment.KindOfPayment);
                if (this.KindOfLegalPayment != null)
                {
                    parametersTemplate = this.KindOfLegalPayment.Templates.GetTemplateForDate(this.CreationDate).Parameters;
                }
            }
            else if (this.TemplateParameters != null)
            {
                this.KindOfLegalPayment = null;
                parametersTemplate = this.TemplateParameters.Parameters;
            }

            if (parametersTemplate != null)
            {
                // Walks the template in SequenceNumber order, so display order follows the
                // template rather than Parameters. A parameter is reused when Parameters already
                // holds one with that code. Otherwise one with an empty value is created and added
                // to Parameters too, leaving Parameters with an entry for every template
                // parameter.
                foreach (RTypicalLegalPaymentTemplateParameter item in parametersTemplate.OrderBy(item => item.SequenceNumber))
                {
                    RProviderLegalPaymentParameter parameter = this.Parameters.FindByCode(item.TypicalLegalPaymentParameter.Code);
                    if (parameter == null)
                    {
                        parameter = new RProviderLegalPaymentParameter(true) {
                            LegalPayment = this.Parameters.ProviderLegalPayment,
                            Value = String.Empty,
                            Name = item.TypicalLegalPaymentParameter.Code
                        };
                        this.Parameters.Add(parameter);
                    }
                    this.ParametersToView.Add(parameter);
                    // Paired with the removal in Unsigned_ParameterValue_PropertyChanged, which
                    // runs at the start of each rebuild.
                    parameter.PropertyChanged += new PropertyChangedEventHandler(this.ParameterValue_PropertyChanged);
                }
                this.RaisePropertyChanged("ParametersToView");
            }
            // Hidden state is computed from the whole visible collection after it is filled, and
            // then applied to every item.
            this.hiddenParameters = this.ParametersToView.GetHiddenParameters();
            this.SetHiddenParameters();
            // The list is non-null only for the rest of this method. While it is set,
            // ReloadDependenceAcceptedValues records the code of every parameter named as a
            // dependent of another. Setting it back to null stops later value-change calls from
            // recording codes.
            this.dependencyParameterList = new List<String>();
            foreach (RProviderLegalPaymentParameter item in this.ParametersToView)
            {
                this.ReloadDependenceAcceptedValues(item);
            }
            // Covers parameters marked IsDependOnOwner that no other parameter lists as a
            // dependent. For example, if A lists B, B already received a context from
            // ReloadDependenceAcceptedValues and is skipped here. The filter needs
            // KindOfLegalPayment, so nothing is selected when the template came from
            // TemplateParameters.
            foreach (RProviderLegalPaymentParameter item in this.ParametersToView.Where(p => p != null && this.KindOfLegalPayment != null && p.TypicalLegalPaymentTemplateParameter != null && !this.dependencyParameterList.Contains(p.TypicalLegalPaymentTemplateParameter.TypicalLegalPaymentParameter.Code) && p.TypicalLegalPaymentTemplateParameter.IsDependOnOwner))
            {
                // This context carries the owner ID with an empty string, unlike dependents, which
                // get the string from Parameters.GetString().
                item.TypicalLegalPaymentParameter.ListParameterContext = new RListValueParameterContext(this.KindOfLegalPayment.Owner.ID, String.Empty);
                RProviderLegalPaymentParameter pp = this.Parameters.FindByCode(item.TypicalLegalPaymentParameter.Code);
                if (pp != null)
                {
                    // Raising the notification makes bindings re-read the selected accepted value
                    // under the new list context.
                    pp.RaisePropertyChanged<IStandardCollectionItem>(() => pp.SelectedValueInAcceptedValues);
                }
            }
            this.dependencyParameterList = null;
        }

        /// <summary>
        /// Reacts only to "Value"; changes to other properties are ignored.
        /// </summary>
        private void ParameterValue_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Value")
            {
                Boolean calcHidens = true;
                RProviderLegalPaymentParameter parameter = sender as RProviderLegalPaymentParameter;
                // When the changed item is itself hidden (matched by name), the hidden set is not
                // recomputed. A change on a hidden item, such as the clearing done by
                // SetHiddenParameters, therefore starts no further recomputation. A sender of
                // another type also skips it, and ReloadDependenceAcceptedValues then does nothing
                // for null.
                if (parameter != null && this.FindInHiddenParameters(parameter) == null)
                {
                    this.hiddenParameters = this.ParametersToView.GetHiddenParameters();
                }
                else
                {
                    calcHidens = false;
                }
                if (calcHidens)
                {
                    this.SetHiddenParameters();
                }
                this.ReloadDependenceAcceptedValues(parameter);
            }
        }

        /// <summary>
        /// Removing a delegate made from the same method and target detaches the earlier
        /// subscription; removing one that was never attached has no effect. Does nothing while
        /// ParametersToView is null.
        /// </summary>
        private void Unsigned_ParameterValue_PropertyChanged()
        {
            if (this.ParametersToView != null)
            {
                foreach (RProviderLegalPaymentParameter item in this.ParametersToView)
                {
                    item.PropertyChanged -= new PropertyChangedEventHandler(this.ParameterValue_PropertyChanged);
                }
            }
        }

        /// <summary>
        /// Matches by Name, not by reference, and returns the first match or null.
        /// </summary>
        private RProviderLegalPaymentParameter FindInHiddenParameters(RProviderLegalPaymentParameter parameter)
        {
            RProviderLegalPaymentParameter inHiden = null;
            foreach (RProviderLegalPaymentParameter item in this.hiddenParameters)
            {
                if (item.Name == parameter.Name)
                {
                    inHiden = item;
                    break;
                }
            }
            return inHiden;
        }

        /// <summary>
        /// Hidden items get their Value cleared as well as IsHidden set. An item that becomes
        /// visible again keeps that cleared value.
        /// </summary>
        private void SetHiddenParameters()
        {
            foreach (RProviderLegalPaymentParameter item in this.ParametersToView)
            {
                if (this.FindInHiddenParameters(item) != null)
                {
                    item.Value = String.Empty;
                    item.IsHidden = true;
                }
                else
                {
                    item.IsHidden = false;
                }
            }
        }

        /// <summary>
        /// For each parameter code in the template parameter's DependencyListValueParameters, the
        /// matching entry in Parameters gets a new list context. That context holds the owner ID
        /// and the string from Parameters.GetString(), and bindings are then notified.
        /// </summary>
        private void ReloadDependenceAcceptedValues(RProviderLegalPaymentParameter parameter)
        {
            if (parameter != null && parameter.TypicalLegalPaymentTemplateParameter != null && parameter.TypicalLegalPaymentTemplateParameter.DependencyListValueParameters.Count > 0)
            {
                foreach (RTypicalLegalPaymentParameter item in parameter.TypicalLegalPaymentTemplateParameter.DependencyListValueParameters)
                {
                    RProviderLegalPaymentParameter pp = this.Parameters.FindByCode(item.Code);
                    // A dependent is refreshed only when it exists in Parameters and a kind is
                    // known. Its code is still recorded for CreateParameters even when it is
                    // skipped here.
                    if (pp != null && this.KindOfLegalPayment != null)
                    {
                        pp.TypicalLegalPaymentTemplateParameter.TypicalLegalPaymentParameter.ListParameterContext = new RListValueParameterContext(this.KindOfLegalPayment.Owner.ID, this.Parameters.GetString());
                        pp.RaisePropertyChanged<IStandardCollectionItem>(() => pp.SelectedValueInAcceptedValues);
                    }
                    if (this.dependencyParameterList != null && !this.dependencyParameterList.Contains(item.Code))
                    {
                        this.dependencyParameterList.Add(item.Code);
                    }
                }
            }
        }

        private List<String> dependencyParameterList;

        /// <summary>
        /// Handlers are detached from the items still in ParametersToView, which hold the previous
        /// build, when the new state cannot be rebuilt.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "e")]
        private static void ParametersPropertyUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegalPaymentParametersView view = d as LegalPaymentParametersView;
            if (view != null)
            {
                if ((view.KindOfLegalPaymentList != null || view.TemplateParameters != null) && view.Parameters != null)
                {
                    view.CreateParameters();
                }
                else
                {
                    view.Unsigned_ParameterValue_PropertyChanged();
                }
            }
        }

        /// <summary>
        /// A null point of service clears KindOfLegalPaymentList. TemplateParameters is not
        /// considered here, so with only a template set this callback never rebuilds.
        /// </summary>
        private static void RecipientPointOfServiceUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegalPaymentParametersView view = d as LegalPaymentParametersView;
            if (view != null)
            {
                if (view.RecipientPointOfService != null)
                {
                    // When the value differs, assigning the list fires
                    // KindOfLegalPaymentListUpdated, which may rebuild; the check below can then
                    // run CreateParameters a second time for the same change.
                    view.KindOfLegalPaymentList = view.RecipientPointOfService.KindOfPaymentList;
                }
                else
                {
                    view.KindOfLegalPaymentList = null;
                }
                if (view.KindOfLegalPaymentList != null && view.Parameters != null)
                {
                    view.CreateParameters();
                }
                else
                {
                    view.Unsigned_ParameterValue_PropertyChanged();
                }
            }
        }

        /// <summary>
        /// Also registered for CreationDate, so both properties trigger this check.
        /// </summary>
        private static void KindOfLegalPaymentListUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegalPaymentParametersView view = d as LegalPaymentParametersView;
            if (view != null)
            {
                if (view.KindOfLegalPaymentList != null && view.Parameters != null)
                {
                    view.CreateParameters();
                }
                else
                {
                    view.Unsigned_ParameterValue_PropertyChanged();
                }
            }
        }

        /// <summary>
        /// Rebuilds whenever a template and Parameters are both present. CreateParameters still
        /// prefers KindOfLegalPaymentList if it is set.
        /// </summary>
        private static void TemplateParametersUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegalPaymentParametersView view = d as LegalPaymentParametersView;
            if (view != null)
            {
                if (view.TemplateParameters != null && view.Parameters != null)
                {
                    view.CreateParameters();
                }
                else
                {
                    view.Unsigned_ParameterValue_PropertyChanged();
                }
            }
        }

        private List<RProviderLegalPaymentParameter> hiddenParameters;

        /// <summary>
        /// The check is repeated because this method also calls itself for dependents. It runs the
        /// command for the parameter's code on the visible collection. It then parses each
        /// dependent code that has its own registered command and exists in Parameters. Recursion
        /// stops at any dependent whose command's CanExecute returns false for its current value.
        /// </summary>
        private void ParseParameter(object param)
        {
            if (this.CanParseParameter(param))
            {
                RProviderLegalPaymentParameter parameter = param as RProviderLegalPaymentParameter;
                IParseLegalPaymentParameterCommand command = null;
                if (this.ParseParameterValueCommands != null && parameter != null && this.ParseParameterValueCommands.TryGetValue(parameter.TypicalLegalPaymentParameter.Code, out command))
                {
                    command.Execute(this.ParametersToView);
                    foreach (String item in command.DependentParameters)
                    {
                        if (this.ParseParameterValueCommands.ContainsKey(item))
                        {
                            RProviderLegalPaymentParameter depParameter = this.Parameters.FindByCode(item);
                            if (depParameter != null)
                            {
                                this.ParseParameter(depParameter);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns false when there is no command map, when the argument is not a parameter, or
        /// when no command is registered for its code. Otherwise the command decides from the
        /// parameter's current Value.
        /// </summary>
        private Boolean CanParseParameter(object param)
        {
            Boolean canParse = false;
            RProviderLegalPaymentParameter parameter = param as RProviderLegalPaymentParameter;
            IParseLegalPaymentParameterCommand command = null;
            if (this.ParseParameterValueCommands != null && parameter != null && this.ParseParameterValueCommands.TryGetValue(parameter.TypicalLegalPaymentParameter.Code, out command))
            {
                canParse = command.CanExecute(parameter.Value);
            }
            return canParse;
        }

        private ICommand parseParameterCommand;

        /// <summary>
        /// Created once on first access and bound to ParseParameter and CanParseParameter, so the
        /// command's enabled state follows CanParseParameter.
        /// </summary>
        public ICommand ParseParameterCommand
        {
            get
            {
                if (this.parseParameterCommand == null)
                {
                    this.parseParameterCommand = new RDelegateCommand(ParseParameter, CanParseParameter);
                }
                return this.parseParameterCommand;
            }
        }
    }

    /// <summary>
    /// Returns the entry in the payment's template whose parameter code equals this parameter's
    /// code. It returns null for null input or when no entry matches, and the first match wins.
    /// </summary>
    [ValueConversion(typeof(RProviderLegalPaymentParameter), typeof(RTypicalLegalPaymentTemplateParameter))]
    public class LegalPaymentParameterToTemplateParameterConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            RProviderLegalPaymentParameter lpParameter = value as RProviderLegalPaymentParameter;
            RTypicalLegalPaymentTemplateParameter tlppTemplate = null;
            if (value != null)
            {
                // Reads LegalPayment.Template.Parameters, so the parameter must have a payment
                // with a template.
                foreach (RTypicalLegalPaymentTemplateParameter item in lpParameter.LegalPayment.Template.Parameters)
                {
                    if (item.TypicalLegalPaymentParameter.Code == lpParameter.TypicalLegalPaymentParameter.Code)
                    {
                        tlppTemplate = item;
                        break;
                    }
                }
            }
            return tlppTemplate;
        }

        /// <summary>
        /// One-way only: any attempt to convert back throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new Exception("Cant convert back");
        }

        #endregion
    }

    /// <summary>
    /// Reports the template entry's IsNotRequired for the parameter's code.
    /// </summary>
    [ValueConversion(typeof(RProviderLegalPaymentParameter), typeof(Boolean))]
    public class LegalPaymentParameterToIsNotRequired : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            RProviderLegalPaymentParameter lpParameter = value as RProviderLegalPaymentParameter;
            // Defaults to true, meaning not required, for null input or when no template entry has
            // the same code.
            Boolean isNotRequired = true;
            if (value != null)
            {
                foreach (RTypicalLegalPaymentTemplateParameter item in lpParameter.LegalPayment.Template.Parameters)
                {
                    if (item.TypicalLegalPaymentParameter.Code == lpParameter.TypicalLegalPaymentParameter.Code)
                    {
                        isNotRequired = item.IsNotRequired;
                        break;
                    }
                }
            }
            return isNotRequired;
        }

        /// <summary>
        /// One-way only, like the template-parameter converter above.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new Exception("Cant convert back");
        }

        #endregion
    }

}
