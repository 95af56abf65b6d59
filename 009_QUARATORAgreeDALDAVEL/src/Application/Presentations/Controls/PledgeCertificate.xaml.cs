/*
 * Shows and creates the pledge certificate held by a provision agreement. When Agree is set, the
 * callback moves event subscriptions from the old agreement and its object links to the new one.
 * Later changes to the agreement's PledgeCertificate, to its link collection, or to a link's
 * Member then raise notifications for Certificate, IsNotCertificate and IsAccessAutoMode.
 * IsAccessAutoMode is recomputed on every read. The new-certificate command is enabled only when
 * editing is allowed, an agreement is bound and it has no certificate yet.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Document;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core;

using QUARATOR.Business.Core;

namespace QUARATOR.Agree.DALDAVEL.Application.Presentations.Controls
{
    using global::QUARATOR.View.Core;

    /// <summary>
    /// Логика взаимодействия для PledgeCertificate.xaml
    /// </summary>
    public partial class PledgeCertificate : RObservableContentControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Filled on the first read of GetNotaryTypicalOperation and reused afterwards; nothing
        /// resets it.
        /// </summary>
        private ITypicalOperation _getNotaryTypicalOperation;
        private RNamedNullableValueListBase _getNotaryTypicalOperationParameters;

        #region DependencyProperties

        /// <summary> Соглашение </summary>
        public static readonly DependencyProperty AgreeProperty = DependencyProperty.Register(
            nameof(Agree),
            typeof(RProvisionAgree),
            typeof(PledgeCertificate),
            new PropertyMetadata(null, AgreePropertyChangedCallback));

        /// <summary>
        /// WPF calls this on each change of Agree, passing both values so subscriptions can be
        /// moved from the old agreement to the new one.
        /// </summary>
        private static void AgreePropertyChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            if (obj is PledgeCertificate)
            {
                var parent = obj as PledgeCertificate;
                // The as casts give null when a side is unset, and _changeAgree skips a null side.
                parent._changeAgree(args.NewValue as RProvisionAgree, args.OldValue as RProvisionAgree);
            }
        }

        /// <summary> Если флаг установлен, то режим просмотра </summary>
        public static readonly DependencyProperty IsReadOnlyModeProperty = DependencyProperty.Register(
            nameof(IsReadOnlyMode),
            typeof(bool),
            typeof(PledgeCertificate),
            new PropertyMetadata(true));

        #endregion


        #region Properties

        /// <summary> Соглашение </summary>
        public RProvisionAgree Agree
        {
            get => (RProvisionAgree)GetValue(AgreeProperty);
            set => SetValue(AgreeProperty, value);
        }

        /// <summary> Если флаг установлен, то режим просмотра </summary>
        public bool IsReadOnlyMode
        {
            get => (bool)GetValue(IsReadOnlyModeProperty);
            set => SetValue(IsReadOnlyModeProperty, value);
        }


        /// <summary> Закладная </summary>
        public RPledgeCertificate Certificate
        {
            get => Agree?.PledgeCertificate;
            // Writes straight onto the bound agreement; the new-certificate command only enables
            // itself while Agree is not null.
            set => Agree.PledgeCertificate = value;
        }

        /// <summary>
        /// Has no notification of its own; it is raised together with Certificate.
        /// </summary>
        public bool IsNotCertificate => Certificate == null;

        /// <summary> Типовая операция </summary>
        public ITypicalOperation GetNotaryTypicalOperation
        {
            get
            {
                return _getNotaryTypicalOperation ??
                       (_getNotaryTypicalOperation =
                        RTypicalOperation.GetOperation(TypicalOperationSystemName.NotaryOperation));
            }
        }

        /// <summary> Параметры типовой операции </summary>
        public RNamedNullableValueListBase GetNotaryTypicalOperationParameters
        {
            get
            {
                // Builds a fresh list with the same two parameters on every read, so the field
                // only keeps the list from the latest read.
                _getNotaryTypicalOperationParameters = new RNamedNullableValueList();

                var parameter = new RNamedNullableValue("ВыбиратьОбъект", new NumberWrapper(1));
                _getNotaryTypicalOperationParameters.Add(parameter);
                parameter = new RNamedNullableValue("ВидДеятельности", new StringWrapper("12"));
                _getNotaryTypicalOperationParameters.Add(parameter);

                return _getNotaryTypicalOperationParameters;
            }
        }

        #endregion


        public PledgeCertificate()
        {
            InitializeComponent();
        }



        /// <summary>
        /// The old agreement is detached before the new one is attached, so a control never listens
        /// to two agreements. Notifications are raised only when a new agreement is bound.
        /// </summary>
        private void _changeAgree(RProvisionAgree newAgree, RProvisionAgree oldAgree)
        {
            if (oldAgree != null)
            {
                oldAgree.PropertyChanged -= _Agree_PropertyChanged;
                if (oldAgree.ObjectLinkCollection != null)
                {
                    // Links already in the collection are subscribed one by one, because
                    // collection events report only later additions and removals.
                    foreach (IObjectLink link in oldAgree.ObjectLinkCollection)
                        ((INotifyPropertyChanged)link).PropertyChanged -= link_PropertyChanged;
                    ((INotifyCollectionChanged)oldAgree.ObjectLinkCollection).CollectionChanged -=
                        _Agree_ObjectLinkCollectionOnCollectionChanged;
                }
            }

            if (newAgree != null)
            {
                newAgree.PropertyChanged += _Agree_PropertyChanged;
                if (newAgree.ObjectLinkCollection != null)
                {
                    foreach (IObjectLink link in newAgree.ObjectLinkCollection)
                        ((INotifyPropertyChanged)link).PropertyChanged += link_PropertyChanged;
                    ((INotifyCollectionChanged)newAgree.ObjectLinkCollection).CollectionChanged +=
                        _Agree_ObjectLinkCollectionOnCollectionChanged;
                }

                OnPropertyChanged(nameof(IsAccessAutoMode));
                OnPropertyChanged(nameof(Certificate));
                OnPropertyChanged(nameof(IsNotCertificate));
            }

        }


        private void _Agree_ObjectLinkCollectionOnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
        {
            // Only Add, Remove and Reset change link subscriptions; any other action just
            // refreshes IsAccessAutoMode below.
            switch (args.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    foreach (IObjectLink newItem in args.NewItems)
                    {
                        ((INotifyPropertyChanged)newItem).PropertyChanged += link_PropertyChanged;
                    }
                    break;

                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    foreach (IObjectLink oldItem in args.OldItems)
                    {
                        ((INotifyPropertyChanged)oldItem).PropertyChanged -= link_PropertyChanged;
                    }
                    break;


                // A Reset may carry no item lists, so both are null-checked before use.
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    if (args.OldItems != null)
                    {
                        foreach (IObjectLink oldItem in args.OldItems)
                        {
                            ((INotifyPropertyChanged)oldItem).PropertyChanged -= link_PropertyChanged;
                        }
                    }
                    if (args.NewItems != null)
                    {
                        foreach (IObjectLink newItem in args.NewItems)
                        {
                            ((INotifyPropertyChanged)newItem).PropertyChanged += link_PropertyChanged;
                        }
                    }
                    break;
            }
            // Raised for every action, since adding or removing a link can change which live link
            // is found first.
            OnPropertyChanged(nameof(IsAccessAutoMode));
        }

        private void link_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(IObjectLink.Member):
                {
                    var link = sender as IObjectLink;
                    if (link != null)
                    {
                        // Only a Member that is now RHavings raises the refresh.
                        if (link.Member is RHavings)
                            OnPropertyChanged(nameof(IsAccessAutoMode));
                    }
                }
                break;
            }
        }


        public bool IsAccessAutoMode
        {
            get
            {
                // Example: links [deleted RHavings with StringID "M", live link to another type,
                // live RHavings with StringID "K"] skip the deleted one, pick the third, and give
                // false.
                var res = false;
                if (Agree?.ObjectLinkCollection != null)
                {
                    if (Agree.ObjectLinkCollection.Count(itm => itm.Deleted == false) > 0)
                    {
                        // Deleted links are ignored, and only the first live RHavings link decides
                        // the result.
                        var link = Agree.ObjectLinkCollection.FirstOrDefault(itm => itm.Deleted == false && itm.Member is RHavings);
                        if (link != null)
                        {
                            res = ((RHavings)link.Member).CategoryItem.StringID == "M";
                        }
                    }
                }

                return res;
            }
        }

        private void _Agree_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(RProvisionAgree.PledgeCertificate):
                {
                    OnPropertyChanged(nameof(Certificate));
                    OnPropertyChanged(nameof(IsNotCertificate));
                }
                break;
            }
        }

        #region Commands

        /// <summary>
        /// A new command object is created on every read of this property.
        /// </summary>
        public ICommand NewCertificateCommand => new RDelegateCommand(
            param => { NewCertificateExecute(param); },
            param => { return NewCertificateCanExecute(param); });

        private bool NewCertificateCanExecute(object param)
        {
            return !IsReadOnlyMode && Agree != null && Certificate == null;
        }

        private void NewCertificateExecute(object param)
        {
            // Создание нового объекта для хранения сертификата
            var certificate = new RPledgeCertificate();
            // The certificate is linked back to the agreement before it is stored. The refresh of
            // Certificate and IsNotCertificate comes from the agreement's PledgeCertificate
            // change, handled in _Agree_PropertyChanged.
            certificate.Agree = Agree;
            Certificate = certificate;
        }

        #endregion


        #region INotifyPropertyChanged

        /// <summary>
        /// The class lists INotifyPropertyChanged itself, so this event, which hides the base one,
        /// is the one that interface subscribers such as bindings attach to.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }

        #endregion
    }
}
