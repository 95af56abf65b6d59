/*
 * A WPF content control that edits the pledges attached to an agreement. Setting the Agree
 * dependency property rebuilds the pledge collection from the agreement's object links that belong
 * to the standard pledge typical link, and subscribes to each pledge's change events. Pledge
 * changes flow back into the agreement: a changed sum or a deletion recomputes the agreement sum
 * from all non-deleted pledges, and a changed property object clears the provision category. The
 * create and delete commands add or remove pledges backed by links. The parameters for the
 * property lookup are rebuilt from the agreement and the current pledges on every read, and this
 * control's own PropertyChanged event keeps the bindings in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Media.Animation;


namespace QUARATOR.Agree.DALDAVEL.Application.Presentations.Controls
{
    using QUARATOR.Collection;
    using QUARATOR.Agree;
    using QUARATOR.Business.Agree;
    using QUARATOR.Business.TypeManager;
    using QUARATOR.Business.Core;
    using QUARATOR.Core;
    using QUARATOR.Common;
    using QUARATOR.Interfaces;
    using QUARATOR.BusinessFactory;
    using QUARATOR.Money;

    /// <summary>
    /// Interaction logic for Pledge.xaml
    /// </summary>
    public partial class Pledge : QUARATOR.View.Core.RObservableContentControl, INotifyPropertyChanged
    {
        #region Пользовательские переменные RAgreeInformation

        /// <summary>
        /// Defaults to null. Every change runs the static callback, which rebuilds the pledge list
        /// through _changeAgree.
        /// </summary>
        public static readonly DependencyProperty AgreeProperty = DependencyProperty.Register("Agree", typeof(RBaseAgree), typeof(Pledge),
                                   new PropertyMetadata(null, new PropertyChangedCallback(AgreePropertyChangedCallback)));
        /// <summary>
        /// Defaults to true, so creating pledges stays disabled until the host sets it to false;
        /// CreatePledgeCanExecute reads it.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyModeProperty = DependencyProperty.Register("IsReadOnlyMode", typeof(bool), typeof(Pledge), new PropertyMetadata(true));

        /// <summary>
        /// Member type IDs that CreatePledgeExecute matches against the typical link members, in
        /// either primary or secondary order, to find the agreement/property pair.
        /// </summary>
        private const long AgreeMemberTypeID = 101;
        private const long ClientHavingsMemberTypeID = 1128;

        /// <summary>
        /// Null here means the SelectedPledge getter will fall back to the first pledge in the
        /// collection.
        /// </summary>
        private RPledge _selectedPledge = null;
        private ObservableCollectionAdv<RPledge> _pledgesCollection = new ObservableCollectionAdv<RPledge>();

        /// <summary>
        /// Resolved on first read of GetHavingsTypicalOperation and then reused.
        /// </summary>
        private ITypicalOperation _getHavingsTypicalOperation;
        /// <summary>
        /// Overwritten with a fresh list on every read of GetHavingsTypicalOperationParameters.
        /// </summary>
        private RNamedNullableValueListBase _getHavingsTypicalOperationParameters;

        #endregion 

        #region Инициализация

        public Pledge()
        {
            InitializeComponent();
        }

        #endregion
        
        #region Свойства

        public RBaseAgree Agree
        {
            get { return (RBaseAgree)GetValue(AgreeProperty); }
            set { SetValue(AgreeProperty, value); }
        }

        /// <summary>
        /// Dependency property callbacks are static, so this routes the new value to the Pledge
        /// instance whose property changed; any other object type is ignored.
        /// </summary>
        private static void AgreePropertyChangedCallback(DependencyObject obj,
                                                      DependencyPropertyChangedEventArgs args)
        {
            if (obj is Pledge)
            {
                Pledge pledge = obj as Pledge;
                pledge._changeAgree(args.NewValue as RBaseAgree);
            }
        }

        public bool IsReadOnlyMode
        {
            get { return (bool)GetValue(IsReadOnlyModeProperty); }
            set { SetValue(IsReadOnlyModeProperty, value); }
        }

        #endregion

        #region Свойства для текстовых лимитов

        public string SumLimits
        {
            get
            {
                // Returns an empty string when there is no agreement or the product's minimum
                // ensuring amount is zero or less; for a minimum of 5000 it returns "не менее
                // 5000".
                string ret = "";
                if ((Agree != null)
                    && (Agree.BankProduct.EnsuringProductPart.MinEnsuringAmount > 0))
                {
                    ret += "не менее  " + Agree.BankProduct.EnsuringProductPart.MinEnsuringAmount;

                }

                return ret;
            } 
        }

        #endregion

        // кредитный договор - ЮЛ
        public bool IsLegalAgree
        {
            get
            {
                // Compares the product owner type ID with the literal 109; false whenever no
                // agreement is set.
                return ((Agree != null) && (Agree.BankProduct.OwnerTypeID == 109));
            }
        }

        #region Работа с залогами

        public ObservableCollectionAdv<RPledge> PledgesCollection 
        { 
            get
            {
                return _pledgesCollection;
            }
            set
            {
                // Reference comparison. Replacing the collection drops the selection, so the
                // getter then picks the first pledge of the new collection, and the bindings that
                // depend on it are notified.
                if (_pledgesCollection != value)
                {
                    _pledgesCollection = value;  
                    _selectedPledge = null;
                    OnPropertyChanged("PledgesCollection");
                    OnPropertyChanged("SelectedPledge");
                    OnPropertyChanged("IsEnabledHavingsTab");
                }
            }
        }

        public RPledge SelectedPledge 
        { 
            get
            {
                // Lazy default selection: the first pledge in the collection, deleted or not.
                // AllEnable is raised here so enablement bindings re-read once the default has
                // been picked.
                if (_selectedPledge == null && PledgesCollection != null && PledgesCollection.Count > 0)
                {
                    _selectedPledge = PledgesCollection[0];
                    OnPropertyChanged("AllEnable");
                }
                return _selectedPledge;
            }
            set
            {
                // The parameter list is also announced so the property lookup rebuilds its filter
                // for the new selection.
                if (_selectedPledge != value)
                {
                    _selectedPledge =  value;
                    OnPropertyChanged("SelectedPledge");
                    OnPropertyChanged("AllEnable");
                    OnPropertyChanged("IsEnabledHavingsTab");
                    OnPropertyChanged("GetHavingsTypicalOperationParameters");
                }
            }
        }

        /// <summary>
        /// Список свойств имущества
        /// </summary>
        public IUserCollection CollateralQualityList
        {            
            get
            {
                // Fetched from the shared collection pull on each read, passing false.
                return RUserCollectionPull.GetUserCollection(RUserCollectionTypes.CollateralQuality, false);                
            }
        }

        public ITypicalOperation GetHavingsTypicalOperation
        {
            get
            {
                if (_getHavingsTypicalOperation == null)
                {
                    _getHavingsTypicalOperation = RTypicalOperation.GetOperation(TypicalOperationSystemName.PledgeObject);
                }
                return _getHavingsTypicalOperation;
            }
        }

        public RNamedNullableValueListBase GetHavingsTypicalOperationParameters
        {
            get
            {
                // A new list is built on every read, so it always reflects the current agreement
                // and pledges. With no agreement the list is returned empty.
                _getHavingsTypicalOperationParameters = new RNamedNullableValueList();

                if (Agree != null)
                {
                    RNamedNullableValue value;

                    // Currency code, agreement owner ID and a fixed IDsost of 1 are always sent
                    // when an agreement is set.
                    value = new RNamedNullableValue("CURR", new NumberWrapper(Agree.CURC));
                    _getHavingsTypicalOperationParameters.Add(value);

                    value = new RNamedNullableValue("IDclient", new NumberWrapper(Agree.OwnerID));
                    _getHavingsTypicalOperationParameters.Add(value);

                    value = new RNamedNullableValue("IDsost", 
                             new NumberWrapper(1m));
                    _getHavingsTypicalOperationParameters.Add(value);
                    // Только "ликвидное" имущество
                    var firstPledge = PledgesCollection.FirstOrDefault(i => !i.IsDeleted && i.Havings != null);
                    if (firstPledge != null)
                    {
                        value = new RNamedNullableValue("CatStrID", new StringWrapper(firstPledge.Havings.CategoryKey));
                        _getHavingsTypicalOperationParameters.Add(value);
                    }
                    else
                    {
                        // With no such pledge, a product collateral type ID of "2" restricts the
                        // category to "P". Otherwise every standard inventory collateral type
                        // except "P" is joined with commas; types A, P and B give "A,B".
                        if(Agree.BankProduct.TypesOfCollateral.StringID == "2")
                        {
                            value = new RNamedNullableValue("CatStrID", new StringWrapper("P"));
                            _getHavingsTypicalOperationParameters.Add(value);
                        }
                        else
                        {
                            var ss = string.Join(",", RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.TypesOfCollateralNDInventory).Where(
                                i => i.StringID != "P").Select(s => s.StringID));
                            value = new RNamedNullableValue("CatStrID", new StringWrapper(ss));
                            _getHavingsTypicalOperationParameters.Add(value);
                        }

                    }

                    // Comma-separated IDs of the property already linked by non-deleted pledges,
                    // for example "12,40". The value is an empty string when none is linked.
                    value = new RNamedNullableValue("ExistID",
                                                    new StringWrapper("" +
                                                                      String.Join(",",
                                                                                  PledgesCollection.Where(
                                                                                      pl => !pl.IsDeleted && pl.Havings != null)
                                                                                      .Select(s => s.Havings.ID))));
                    _getHavingsTypicalOperationParameters.Add(value);
                }

                return _getHavingsTypicalOperationParameters;
            }
        }

        public decimal? PledgeSum
        {
            get
            {
                // Reads the agreement's sum amount, and is null when no agreement is set.
                if (Agree != null)
                {
                    return Agree.Summ.Amount;
                }
                return null;
            }
            set 
            { 
                // The setter requires an agreement. It writes the amount and mirrors the
                // minimal-unit amount into CreditLineSum, using 0 when that amount is null.
                Agree.Summ.Amount = value; 
                Agree.CreditLineSum = Agree.Summ.AmountInMinimalUnit ?? 0;
                OnPropertyChanged("PledgeSum");
            }
        }

        /// <summary>
        /// Доступность таба обеспечения
        /// </summary>
        public bool IsAvailablePledge
        {
            get
            {
                // Reading SelectedPledge may itself pick the first pledge, so any non-empty
                // collection yields true.
                return SelectedPledge != null && PledgesCollection.Count() != 0;
            }
        }


        /// <summary>
        /// Категория обеспеченности
        /// </summary>
        public int? ProvisionCategory
        {
            get
            {
                if (Agree != null)
                {
                    decimal? value = Agree.ProvisionCategory;
                    if (!value.HasValue)
                        return null;

                    // The agreement stores the category as a decimal. The int cast truncates
                    // toward zero, so 2.7 reads as 2.
                    return (int)value.GetValueOrDefault();
                }
                return null;                
            }
            set
            {
                // The setter needs an agreement. It widens the value back to decimal, and null
                // clears the category.
                Agree.ProvisionCategory = value.HasValue ? (decimal?)value.GetValueOrDefault() : null;
                OnPropertyChanged("ProvisionCategory");
            }
        }

        public bool AllEnable
        {
            get
            {
                return SelectedPledge != null;
            }
        }
        #endregion

        /// <summary>
        /// The collection is cleared in place rather than replaced, so bindings keep the same
        /// instance, and the selection is reset. The list stays empty when the agreement or its
        /// link collection is null, or when the pledge typical link is not found.
        /// </summary>
        private void _changeAgree(RBaseAgree newAgree)
        {
            if (_pledgesCollection == null)
                _pledgesCollection = new ObservableCollectionAdv<RPledge>();

            _pledgesCollection.Clear();
            _selectedPledge = null;
            if (newAgree != null && newAgree.ObjectLinkCollection != null)
            {
                var typLink = RTypicalLinkCollectionPull.TypicalLinkCollection.FindByID(StandardTypicalLink.PLEDGE);
                if (typLink != null)
                {
                    var tlID = ((IBDObjectReference) typLink).ID;
                    // Only links whose typical link ID equals the standard pledge link ID become
                    // pledges. Each one is wrapped in an RPledge and subscribed so its changes
                    // reach PledgeOnPropertyChanged.
                    IEnumerable<IObjectLink> fitem = newAgree.ObjectLinkCollection.Where(itm => ((IBDObjectReference) itm.TypicalLink).ID == tlID);
                    foreach (IObjectLink item in fitem)
                    {
                        
                        RPledge pl = new RPledge(item);
                        pl.PropertyChanged += PledgeOnPropertyChanged;
                        _pledgesCollection.Add(pl);
                    }

                    // Every derived property depends on the agreement or the pledge list, so all
                    // of them are re-announced after a rebuild.
                    OnPropertyChanged("PledgesCollection");
                    OnPropertyChanged("SelectedPledge");
                    OnPropertyChanged("IsAvailablePledge");
                    OnPropertyChanged("GetHavingsTypicalOperationParameters");
                    OnPropertyChanged("PledgeSum");
                    OnPropertyChanged("ProvisionCategory");
                    OnPropertyChanged("IsLegalAgree");
                    OnPropertyChanged("SumLimits");
                    
                }
            }
        }

        private void PledgeOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case "Havings":
                    OnPropertyChanged("IsAvailablePledge");
                    // Assigning through the property clears the agreement's category and raises
                    // the notification.
                    ProvisionCategory = null;
                    break;
                case "PledgeSum":
                case "IsDeleted":
                    // Recomputes the total from non-deleted pledges. Pledges of 100 and 250 plus a
                    // deleted 50 give 350. The total goes through the PledgeSum setter, so the
                    // agreement sum and CreditLineSum follow.
                    PledgeSum = _pledgesCollection.Where(w => !w.IsDeleted).Sum(i => i.PledgeSum.Amount);
                    break;
            }
        }
        
        #region Команды

        public ICommand DeletePledgeRow
        {
            get
            {
                // A new command object is built on each read. Whether it can run depends on the
                // row passed as its parameter.
                return new RDelegateCommand(param => DeletePledgeExecute(param),
                                            param => DeletePledgeCanExecute(param));
            }
        }

        private bool DeletePledgeCanExecute(object param)
        {
            bool result = false;
            // Only a non-deleted RPledge can be deleted. Null or any other type disables the
            // command.
            if ((param != null) && (param is RPledge))
            {                
                RPledge pledge = param as RPledge;
                result = !pledge.IsDeleted;
            }
            return result;
        }

        private object DeletePledgeExecute(object param)
        {
            RPledge pledge = param as RPledge;

            if (pledge != null)
            {
                // The pledge is flagged before it is unsubscribed, so an "IsDeleted" notification
                // from the pledge still reaches the handler and recomputes the sum without it.
                pledge.IsDeleted = true;
                pledge.PropertyChanged -= PledgeOnPropertyChanged;
                PledgesCollection.Remove(pledge);
                // When the last pledge is removed, the agreement's pledge certificate is marked
                // deleted. This step expects the agreement to be an RProvisionAgree, because the
                // cast throws otherwise.
                if (PledgesCollection.Count() == 0 && ((RProvisionAgree)Agree).PledgeCertificate != null)
                    ((RProvisionAgree)Agree).PledgeCertificate.Deleted = true;
                OnPropertyChanged("IsAvailablePledge");
            }
            // Returns the removed pledge, or null when the parameter was not an RPledge.
            return pledge;
        }

        public ICommand CreatePledgeRow
        {
            get
            {
                return new RDelegateCommand(param => CreatePledgeExecute(param),
                                            param => CreatePledgeCanExecute(param));
            }
        }

        private bool CreatePledgeCanExecute(object param)
        {
            // Creation depends only on the read-only flag, never on the parameter.
            return !IsReadOnlyMode;
        }

        private object CreatePledgeExecute(object param)
        {
            // Loads the pledge typical link by its standard ID and throws a general exception when
            // it is missing.
            RTypicalLink tLink = RBusinessObjectFactory.Current.GetObject<RTypicalLink>((int)StandardTypicalLink.PLEDGE);
            if (tLink == null)
            {
                throw new RGeneralException(string.Format("Не найдена типовая связь (ИД={0})", (int)StandardTypicalLink.PLEDGE));
            }
            // Ищем пару участников
            RTypicalLinkMember tLinkMember = null;
            // The first member that pairs the agreement type with the property type, in either
            // direction, wins. If none matches, an exception follows.
            foreach (RTypicalLinkMember member in tLink.MemberCollection)
            {
                // Договор - Имущество  ПРЯМАЯ
                if ((member.PrimaryMemberTypeID == AgreeMemberTypeID
                    && member.SecondaryMemberTypeID == ClientHavingsMemberTypeID))
                {
                    tLinkMember = member;
                    break;
                }
                if (
                    // Имущество-Договор Обратная ссылка
                    (member.PrimaryMemberTypeID == ClientHavingsMemberTypeID && member.SecondaryMemberTypeID == AgreeMemberTypeID))
                {
                    tLinkMember = member;
                    break;

                }
            }
            if (tLinkMember == null)
            {
                throw new RGeneralException(
                    string.Format("Для типовой связи (ИД={0}), не найдена подходящая пара участников (ИД типа={1}, ИД типа={2})",
                                  tLink.ID,
                                  AgreeMemberTypeID,
                                  ClientHavingsMemberTypeID));
            }

            // The new link is flagged New and created from the found member with the agreement,
            // both member roles, the current operational date and user, and the active state.
            RObjectLink link = new RObjectLink();
            link.New = true;

            link.Create(tLinkMember, Agree, tLinkMember.PrimaryMemberRole, null, 
                                          tLinkMember.SecondaryMemberRole,
                                          REnvironment.Current.OperDate, null, REnvironment.Current.User, "",
                                          RTypicalLinkMemberState.Active);
            
            // Adding the link to the agreement's collection makes it part of the agreement. The
            // RPledge below only wraps it.
            Agree.ObjectLinkCollection.Add(link);

            RPledge pledge = new RPledge(link);
            pledge.PropertyChanged += PledgeOnPropertyChanged;
            // New pledges take the agreement's currency.
            pledge.Currency = Agree.AgreeCurrency;            
                
            PledgesCollection.Add(pledge);
            // Selecting through the property raises the selection and enablement notifications for
            // the new row.
            SelectedPledge = pledge;
            return pledge;
        }
        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // The handler is copied to a local before the null check, so an unsubscribe between
            // the check and the call cannot invoke null.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion
    }
}
