/*
 * Provides a WPF control for editing a collection of legal payment kinds, supplied through the
 * KindOfPaymentTemplates dependency property, and for linking payment templates to those kinds.
 * Setting that property drops the cached filtered view and template list, rebuilds the view,
 * selects its first entry and updates the visibility of the destination-template text block.
 * Commands bound from XAML add kinds or mark them deleted, and edit the destination template
 * through a temporary buffer. Other commands start child activities that show a template, list
 * templates or create a new one. While a child activity runs, IsParentFormDisable stays true; each
 * Terminated handler unsubscribes itself and clears that flag on the UI thread.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Threading;
using QUARATOR.Activity.Core;
using QUARATOR.Activity.OperationEngine;
using QUARATOR.BankOperation.Activity;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Core;
using QUARATOR.Business.PaymentTemplate;
using QUARATOR.Business.TypeManager;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Common.Core;
using QUARATOR.Core;
using QUARATOR.View.Core;
using QUARATOR.XamlControls;
using QUARATOR.DocumentFlow.Business;
using QUARATOR.BusinessFactory;
using QUARATOR.Unity.Core;

namespace QUARATOR.Controls.Xaml
{
    public partial class RLegalPaymentObjectTemplates : RObservableContentControl
    {
        public RLegalPaymentObjectTemplates()
        {
            // InitializeComponent builds the XAML tree and assigns named elements such as
            // tblDestinationTemplate, whose visibility both property-changed callbacks set.
            InitializeComponent();
        }

        #region Свойства для XAML

        /// <summary>
        /// Registered without a change callback; the code-behind never reads this value.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(RLegalPaymentObjectTemplates));

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        // Объект, который содержит платёжные объекты
        public static readonly DependencyProperty KindOfPaymentTemplatesProperty =
            DependencyProperty.Register("KindOfPaymentTemplates", typeof(IKindOfLegalPaymentCollection), typeof(RLegalPaymentObjectTemplates),
                                        new PropertyMetadata(DataUpdated));

        /// <summary>
        /// Assigning a new collection fires DataUpdated, which discards every cache built from the
        /// previous collection.
        /// </summary>
        public IKindOfLegalPaymentCollection KindOfPaymentTemplates
        {
            get { return (IKindOfLegalPaymentCollection)GetValue(KindOfPaymentTemplatesProperty); }
            set { SetValue(KindOfPaymentTemplatesProperty, value); }
        }

        /// <summary>
        /// Works as a busy flag. It is set to true just before a child activity starts and reset by
        /// ChildActivityTerminated, and the show, list and create checks refuse to run while it is
        /// true, so two child activities cannot be opened from this control at once.
        /// </summary>
        public static readonly DependencyProperty IsParentFormDisableProperty =
            DependencyProperty.Register("IsParentFormDisable", typeof(bool),
                                        typeof(RLegalPaymentObjectTemplates));

        public bool IsParentFormDisable
        {
            get { return (bool)GetValue(IsParentFormDisableProperty); }
            set { SetValue(IsParentFormDisableProperty, value); }
        }

        /// <summary>
        /// Its callback applies the same visibility rule that DataUpdated applies, so the text
        /// block is correct whichever of the two properties is set last.
        /// </summary>
        public static readonly DependencyProperty ShowTemplateDestinationProperty =
            DependencyProperty.Register("ShowTemplateDestination", typeof(bool),
                                        typeof(RLegalPaymentObjectTemplates),
                                        new PropertyMetadata(ShowTemplateDestinationUpdated));

        public bool ShowTemplateDestination
        {
            get { return (bool)GetValue(ShowTemplateDestinationProperty); }
            set { SetValue(ShowTemplateDestinationProperty, value); }
        }

        /// <summary>
        /// Static callback shared by all instances; d is the control whose KindOfPaymentTemplates
        /// changed, and any other sender is ignored.
        /// </summary>
        private static void DataUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = d as RLegalPaymentObjectTemplates;
            if (obj == null)
                return;
            // The caches are cleared before the view is read below, so that read rebuilds the view
            // from the new collection instead of returning the old one.
            obj.kindOfPaymentTemplatesToView = null;
            obj.RaisePropertyChanged(() => obj.KindOfPaymentTemplatesToView);

            // Templates depends on the owner of the collection, so it is dropped as well and
            // reloaded on its next read.
            obj.templates = null;
            obj.RaisePropertyChanged(() => obj.Templates);

            // Picks the first entry of the rebuilt, sorted view; an empty or null view leaves the
            // previous selection in place.
            if ((obj.KindOfPaymentTemplatesToView != null) && (obj.KindOfPaymentTemplatesToView.Count > 0))
            {
                obj.SelectedKindOfPaymentTemplate =
                    obj.KindOfPaymentTemplatesToView[0];
            }

            if (!obj.ShowTemplateDestination)
            {
                obj.tblDestinationTemplate.Visibility = Visibility.Collapsed;
            }
            else
            {
                obj.tblDestinationTemplate.Visibility = Visibility.Visible;
            }
        }

        private static void ShowTemplateDestinationUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = d as RLegalPaymentObjectTemplates;
            if (obj == null)
                return;

            if (!obj.ShowTemplateDestination)
            {
                obj.tblDestinationTemplate.Visibility = Visibility.Collapsed;
            }
            else
            {
                obj.tblDestinationTemplate.Visibility = Visibility.Visible;
            }
        }

        #endregion Свойства для XAML

        #region Временные переменные, идут для списка и для визуализации

        private IKindOfLegalPaymentCollection kindOfPaymentTemplatesToView = null;
        /// <summary>
        /// Lazily built view of the source collection. Entries marked Deleted are left out, and the
        /// rest are ordered by New and then by Name. For example, with three entries of which one
        /// is deleted, the view holds two. Add and Delete set the field to null so the next read
        /// rebuilds it.
        /// </summary>
        public IKindOfLegalPaymentCollection KindOfPaymentTemplatesToView
        {
            get
            {
                // Stays null while no source collection is set, and the XAML then has nothing to
                // list.
                if ((kindOfPaymentTemplatesToView == null) && (KindOfPaymentTemplates != null))
                {
                    kindOfPaymentTemplatesToView =
                        KindOfPaymentTemplates.CreateNewCollection(from entry in KindOfPaymentTemplates.Where(p => !p.Deleted) orderby entry.New, entry.Name select entry);
                }
                return kindOfPaymentTemplatesToView;
            }
        }

        private IKindOfLegalPayment selectedKindOfPaymentTemplate;
        public IKindOfLegalPayment SelectedKindOfPaymentTemplate
        {
            get { return selectedKindOfPaymentTemplate; }
            set
            {
                selectedKindOfPaymentTemplate = value;
                RaisePropertyChanged(() => SelectedKindOfPaymentTemplate);
            }
        }


        /// <summary>
        /// Loaded from the payment manager on the first read and kept for the life of the control;
        /// nothing resets it.
        /// </summary>
        private IStandardCollection typicalKindOfPayments;
        public IStandardCollection TypicalKindOfPayments
        {
            get
            {
                if (typicalKindOfPayments == null)
                {
                    typicalKindOfPayments = PM.GetTypicalKindOfPaymentList();
                }
                return typicalKindOfPayments;
            }
        }

        private ITypicalLegalPaymentTemplateCollection templates;
        /// <summary>
        /// Templates available to the owner of the current collection, loaded once per collection;
        /// it is null while no collection is set. createTemplateActivity_Terminated appends newly
        /// created templates to it.
        /// </summary>
        public ITypicalLegalPaymentTemplateCollection Templates
        {
            get
            {
                if ((templates == null) && (KindOfPaymentTemplates != null))
                {
                    templates = PM.GetAvailableTemplatesForOwner(KindOfPaymentTemplates.Owner);
                }
                return templates;
            }
        }

        private IPaymentManager pM = null;
        /// <summary>
        /// Resolved from the current environment on first use and then reused by every
        /// payment-manager call in this control.
        /// </summary>
        private IPaymentManager PM
        {
            get
            {
                if (pM == null)
                {
                    pM = REnvironment.Current.SystemPreferences.PaymentManager;
                }
                return pM;
            }
        }

        private RStandardCollection sortOrders;
        /// <summary>
        /// Items of the PP_PAYMENT_SORTS_SPECIFY_ORDER standard collection, copied once into a new
        /// collection and sorted by ID, which is the source for the sort-order choices.
        /// </summary>
        public RStandardCollection SortOrders
        {
            get
            {
                if (sortOrders == null)
                {
                    sortOrders = new RStandardCollection(RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.PP_PAYMENT_SORTS_SPECIFY_ORDER, true).OrderBy(p => p.ID));
                }
                return sortOrders;
            }
        }

        #endregion

        #region Просмотр и создание шаблонов

        #region Private Members

        /// <summary>
        /// Each child activity is kept in a field so that its Terminated handler can unsubscribe
        /// from the same instance it subscribed to.
        /// </summary>
        private IShowPaymentTemplateActivity objShowTemplateActivity = null;

        private ITypicalOperation objShowTemplateListTypicalOperation = null;
        private IOperationEngineActivity showTemplateListActivity = null;

        private ITypicalOperation objCreateTemplateTypicalOperation = null;
        private IOperationEngineActivity createTemplateActivity = null;



        /// <summary>
        /// Backing state for the destination-template editor: a visibility flag and a buffer
        /// holding the text while it is edited.
        /// </summary>
        private bool objIsDestinationTemplateShow = false;

        private string objTempDestinationTemplate = null;

        #endregion Private Members


        #region Public Properties

        /// <summary>
        /// The Terminated handler is attached only when a new activity is fetched. ShowTemplate
        /// clears the field first, so each start gets a fresh activity with exactly one
        /// subscription.
        /// </summary>
        public IShowPaymentTemplateActivity ShowTemplateActivity
        {
            get
            {
                if (objShowTemplateActivity == null)
                {
                    objShowTemplateActivity = PM.GetShowPaymentTemplateActivity();
                    objShowTemplateActivity.Terminated += objShowTemplateActivity_Terminated;
                }

                return objShowTemplateActivity;
            }
        }

        /// <summary>
        /// Looked up once by its system name and then cached; it is passed to the operation engine
        /// by ShowTemplateList.
        /// </summary>
        public ITypicalOperation ShowTemplateListTypicalOperation
        {
            get
            {
                if (objShowTemplateListTypicalOperation == null)
                {
                    objShowTemplateListTypicalOperation =
                        RTypicalOperation.GetOperation(TypicalOperationSystemName.PAY_TEMPLATE_LIST);
                }

                return objShowTemplateListTypicalOperation;
            }
        }

        public ITypicalOperation CreateTemplateTypicalOperation
        {
            get
            {
                if (objCreateTemplateTypicalOperation == null)
                {
                    objCreateTemplateTypicalOperation =
                        RTypicalOperation.GetOperation(TypicalOperationSystemName.PAY_TEMPLATE_NEW);
                }

                return objCreateTemplateTypicalOperation;
            }
        }



        /// <summary>
        /// Set to true by ShowDestinationTemplate, and set back to false by both
        /// AcceptDestinationTemplate and CloseDestinationTemplate.
        /// </summary>
        public bool IsDestinationTemplateShow
        {
            get
            {
                return objIsDestinationTemplateShow;
            }
            set
            {
                objIsDestinationTemplateShow = value;
                RaisePropertyChanged(() => IsDestinationTemplateShow);
            }
        }

        /// <summary>
        /// A null buffer is replaced with an empty string on read, so bindings never see null, and
        /// accepting an untouched buffer writes an empty string.
        /// </summary>
        public string TempDestinationTemplate
        {
            get
            {
                if (string.IsNullOrEmpty(objTempDestinationTemplate))
                {
                    objTempDestinationTemplate = string.Empty;
                }

                return objTempDestinationTemplate;
            }
            set
            {
                objTempDestinationTemplate = value;
                RaisePropertyChanged(() => TempDestinationTemplate);
            }
        }

        #endregion Public Properties


        #region Private & Public Methods

        /// <summary>
        /// Always true, so adding is never blocked, even in read-only mode.
        /// </summary>
        private bool CanAdd()
        {
            return true;
        }
        private void Add()
        {
            if (CanAdd())
            {
                // The view cache is dropped after the element is created, so the rebuilt view
                // reflects the collection; the new element is then selected.
                IKindOfLegalPayment obj = KindOfPaymentTemplates.CreateNewElement();
                kindOfPaymentTemplatesToView = null;
                RaisePropertyChanged(() => KindOfPaymentTemplatesToView);
                SelectedKindOfPaymentTemplate = obj;
            }
        }

        private void Delete()
        {
            if (CanDelete() &&
                MessageBox.Show("Удалить выбранную запись?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question) ==
                MessageBoxResult.Yes)
            {
                // Only marks the entry as deleted; the rebuilt view filters it out through its
                // Deleted check.
                SelectedKindOfPaymentTemplate.Deleted = true;
                kindOfPaymentTemplatesToView = null;
                RaisePropertyChanged(() => KindOfPaymentTemplatesToView);
                // Selection is cleared because the deleted entry is no longer part of the view.
                SelectedKindOfPaymentTemplate = null;
            }
        }

        private bool CanDelete()
        {
            return SelectedKindOfPaymentTemplate != null;
        }

        private void ShowTemplate()
        {
            if (CanShowTemplate())
            {
                // Clearing the field makes the ShowTemplateActivity getter fetch a new activity
                // and attach its Terminated handler.
                objShowTemplateActivity = null;
                ShowTemplateActivity.Template = SelectedKindOfPaymentTemplate.LastTemplate;

                // The busy flag is set before Start, so it is already true if the activity ends at
                // once.
                IsParentFormDisable = true;
                ShowTemplateActivity.Start();
            }
        }

        private bool CanShowTemplate()
        {
            return SelectedKindOfPaymentTemplate != null && !IsParentFormDisable;
        }

        private void ShowTemplateList()
        {
            if (CanShowTemplateList())
            {
                // The activity receives one named parameter that carries the TemplateID of the
                // selected kind's last template, converted to a string.
                RNamedNullableValueListBase valueList = new RNamedNullableValueList();

                INamedNullableValue value = new RNamedNullableValue("СписокШаблонов",
                    new StringWrapper(SelectedKindOfPaymentTemplate.LastTemplate.TemplateID.ToString()));
                valueList.Add(value);

                // A new engine activity is resolved for every call; its handler unsubscribes
                // itself on termination.
                showTemplateListActivity = ServiceLocator.Instance.Resolve<IOperationEngineActivity>();
                showTemplateListActivity.Terminated += showTemplateListActivity_Terminated;

                IsParentFormDisable = true;
                showTemplateListActivity.Start(ShowTemplateListTypicalOperation, valueList);
            }
        }

        private bool CanShowTemplateList()
        {
            // Unlike CanShowTemplate, this check also requires a last template, since its
            // TemplateID is read when the parameter is built.
            return SelectedKindOfPaymentTemplate != null && SelectedKindOfPaymentTemplate.LastTemplate != null && !IsParentFormDisable;
        }

        private void ShowDestinationTemplate()
        {
            if (CanShowDestinationTemplate())
            {
                // Edits happen in a copy; the selected kind is changed only when the edit is
                // accepted.
                TempDestinationTemplate = SelectedKindOfPaymentTemplate.DestinationTemplate;
                IsDestinationTemplateShow = true;
            }
        }

        private bool CanShowDestinationTemplate()
        {
            return SelectedKindOfPaymentTemplate != null;
        }

        private void AcceptDestinationTemplate()
        {
            if (CanAcceptDestinationTemplate())
            {
                // Copies the buffer back to the selected kind and hides the editor.
                SelectedKindOfPaymentTemplate.DestinationTemplate = TempDestinationTemplate;
                IsDestinationTemplateShow = false;
            }
        }

        private bool CanAcceptDestinationTemplate()
        {
            return SelectedKindOfPaymentTemplate != null;
        }

        /// <summary>
        /// Hides the editor and leaves the selected kind unchanged; the buffer keeps its text until
        /// the next ShowDestinationTemplate replaces it.
        /// </summary>
        private void CloseDestinationTemplate()
        {
            if (CanCloseDestinationTemplate())
            {
                IsDestinationTemplateShow = false;
            }
        }

        private bool CanCloseDestinationTemplate()
        {
            return true;
        }

        private void CreateNewTemplate()
        {
            if (CanCreateNewTemplate())
            {
                // The create operation receives the ID and TypeID of the collection owner as
                // numeric parameters named for the object and its type.
                RNamedNullableValueListBase valueList = new RNamedNullableValueList();

                //Добавляем ИДОбъекта
                INamedNullableValue value = new RNamedNullableValue("ИДОбъекта", new NumberWrapper(KindOfPaymentTemplates.Owner.ID));
                valueList.Add(value);

                //Добавляем ТипОбъекта
                value = new RNamedNullableValue("ТипОбъекта", new NumberWrapper(KindOfPaymentTemplates.Owner.TypeID));
                valueList.Add(value);

                // A fresh engine activity for each call; createTemplateActivity_Terminated reads
                // its result.
                createTemplateActivity = ServiceLocator.Instance.Resolve<IOperationEngineActivity>();
                createTemplateActivity.Terminated += createTemplateActivity_Terminated;

                IsParentFormDisable = true;
                createTemplateActivity.Start(CreateTemplateTypicalOperation, valueList);
            }
        }

        private bool CanCreateNewTemplate()
        {
            // A selection is required because the new template is assigned as its LastTemplate
            // when the activity finishes.
            return SelectedKindOfPaymentTemplate != null && !IsParentFormDisable;
        }

        /// <summary>
        /// Terminated can arrive on another thread, and a dependency property can only be set on
        /// its owner's thread. CheckAccess sets the flag directly on the UI thread; otherwise the
        /// change is sent through the application dispatcher with a blocking Invoke.
        /// </summary>
        private void ChildActivityTerminated()
        {
            if (CheckAccess())
            {
                IsParentFormDisable = false;
            }
            else
            {
                System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                    (Action)(() =>
                    {
                        IsParentFormDisable = false;
                    }));
            }
        }

        #endregion Private & Public Methods


        #region Commands

        /// <summary>
        /// Each read builds a new command. The Can method is its can-execute predicate, and the
        /// action checks it again before running.
        /// </summary>
        public System.Windows.Input.ICommand AddCommand
        {
            get
            {
                return new RDelegateCommand(() => Add(), () => CanAdd());
            }
        }

        public System.Windows.Input.ICommand DeleteCommand
        {
            get
            {
                return new RDelegateCommand(() => Delete(), () => CanDelete());
            }
        }

        public System.Windows.Input.ICommand ShowTemplateCommand
        {
            get
            {
                return new RDelegateCommand(() => ShowTemplate(), () => CanShowTemplate());
            }
        }

        public System.Windows.Input.ICommand ShowTemplateListCommand
        {
            get
            {
                return new RDelegateCommand(() => ShowTemplateList(), () => CanShowTemplateList());
            }
        }

        public System.Windows.Input.ICommand ShowDestinationTemplateCommand
        {
            get
            {
                return new RDelegateCommand(() => ShowDestinationTemplate(), () => CanShowDestinationTemplate());
            }
        }

        public System.Windows.Input.ICommand AcceptDestinationTemplateCommand
        {
            get
            {
                return new RDelegateCommand(() => AcceptDestinationTemplate(), () => CanAcceptDestinationTemplate());
            }
        }

        public System.Windows.Input.ICommand CloseDestinationTemplateCommand
        {
            get
            {
                return new RDelegateCommand(() => CloseDestinationTemplate(), () => CanCloseDestinationTemplate());
            }
        }

        public System.Windows.Input.ICommand CreateNewTemplateCommand
        {
            get
            {
                return new RDelegateCommand(() => CreateNewTemplate(), () => CanCreateNewTemplate());
            }
        }

        #endregion Commands


        /// <summary>
        /// Unsubscribes before the flag is cleared, so this activity instance cannot call the
        /// handler again.
        /// </summary>
        private void showTemplateListActivity_Terminated(IActivity sender)
        {
            showTemplateListActivity.Terminated -= showTemplateListActivity_Terminated;
            ChildActivityTerminated();
        }

        private void objShowTemplateActivity_Terminated(IActivity sender)
        {
            objShowTemplateActivity.Terminated -= objShowTemplateActivity_Terminated;
            ChildActivityTerminated();
        }

        private void createTemplateActivity_Terminated(IActivity sender)
        {
            createTemplateActivity.Terminated -= createTemplateActivity_Terminated;

            // Only a result with Ok status yields a template; any other status just re-enables the
            // form.
            if (sender.Result.Status == ActivityResultStatus.Ok)
            {
                // The result object is cast to a bank operation result whose Value holds the new
                // template ID, which is converted to decimal and loaded through the business
                // object factory.
                decimal newTemplateID = Convert.ToDecimal(((IBankOperationResult)sender.Result.ResultObject).Value);
                ITypicalLegalPaymentTemplate newTemplate = RBusinessObjectFactory.Current.GetObject<ITypicalLegalPaymentTemplate>(newTemplateID);
                // The new template is added to the owner's template list and becomes the selected
                // kind's last template, so ShowTemplate and ShowTemplateList use it next.
                Templates.Add(newTemplate);
                SelectedKindOfPaymentTemplate.LastTemplate = newTemplate;
            }
            ChildActivityTerminated();
        }

        #endregion Просмотр и создание шаблонов
    }
}
