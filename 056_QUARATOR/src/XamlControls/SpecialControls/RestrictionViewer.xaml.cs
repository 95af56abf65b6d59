/*
 * Shows and edits one bound restriction. The selectable restriction kinds come from the move
 * value, the states from the restriction's metadata, and the currencies from system preferences;
 * flags derived from these enable the counter fields. Derived properties are computed on each
 * read, so the change callbacks for Restriction and RestrictionUsedFor raise their notifications
 * by name. A reset panel works in steps: begin opens it with the current activation date, reset
 * applies the new date and zeroes the temporary counters, and cancel closes it with no change.
 */
using System;
using System.Windows;
using System.Windows.Input;
using QUARATOR.Business.Core;
using QUARATOR.Business.Money;
using QUARATOR.Business.TypeManager;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.View.Core;

namespace QUARATOR.XamlControls.SpecialControls
{
    /// <summary>
    /// Форма просмотра и редактирования ограничения
    /// </summary>
    public partial class RestrictionViewer : RObservableContentControl
    {
        #region Dependency properties

        /// <summary>
        /// The callback refreshes every property derived from the restriction. The read-only flag
        /// has no callback and is just bound as is.
        /// </summary>
        public static readonly DependencyProperty RestrictionProperty = DependencyProperty.Register("Restriction", typeof(RObjectRestriction), typeof(RestrictionViewer), new PropertyMetadata(new PropertyChangedCallback(RestrictionUpdated)));

        /// <summary>
        /// Признак только для чтения.
        /// </summary>
        public static readonly DependencyProperty RestrictionIsReadOnlyProperty = DependencyProperty.Register("RestrictionIsReadOnly", typeof(bool), typeof(RestrictionViewer));

        /// <summary>
        /// Ход для которого действует ограничение
        /// </summary>
        public static readonly DependencyProperty RestrictionUsedForProperty = DependencyProperty.Register("RestrictionUsedFor", typeof(RRestrictUsedFor), typeof(RestrictionViewer), new PropertyMetadata(new PropertyChangedCallback(RestrictionUsedForUpdated)));
        #endregion
        #region Синхронизация реализаций интерфейсов

        /// <summary>
        /// Редактируемое ограничение.
        /// </summary>
        public RObjectRestriction Restriction
        {
            get { return (RObjectRestriction)GetValue(RestrictionProperty); }
            set { SetValue(RestrictionProperty, value); }
        }

        /// <summary>
        /// Контролирует доступность данных для редактирования.
        /// </summary>
        public bool RestrictionIsReadOnly
        {
            get { return (bool)GetValue(RestrictionIsReadOnlyProperty); }
            set { SetValue(RestrictionIsReadOnlyProperty, value); }
        }

        /// <summary>
        /// Ход для которого действует ограничение
        /// </summary>
        public RRestrictUsedFor RestrictionUsedFor
        {
            get { return (RRestrictUsedFor)GetValue(RestrictionUsedForProperty); }
            set { SetValue(RestrictionUsedForProperty, value); }
        }

        /// <summary>
        /// Типизированные варианты ограничений.
        /// </summary>
        public ITypicalRestrictionCollection TypicalRestrictions
        {
            get
            {
                // A new collection is built on each read from the typical restrictions matching
                // the current move value.
                return new RTypicalRestrictCollection(RTypicalRestrictCollection.GetTypicalRestrictForUsedFor(this.RestrictionUsedFor));
            }
        }

        /// <summary>
        /// Тип ограничения.
        /// </summary>
        public ITypicalRestriction RestrictionType
        {
            get
            {
                if (Restriction == null)
                    return null;
                return Restriction.RestrictionType;
            }
            set
            {
                // Without a bound restriction the chosen kind is dropped, but the notifications
                // are still raised.
                if ((Restriction != null) &&
                    (TypicalRestrictions != null))
                {
                    Restriction.RestrictionType = value;
                }
                RaisePropertyChanged("RestrictionType");
                // Both enable flags can depend on the kind, so they are refreshed together with
                // it.
                RaisePropertyChanged("OperationCountersEnabled");
                RaisePropertyChanged("SummaCountersEnabled");
            }
        }

        /// <summary>
        /// Набор состояний.
        /// </summary>
        public IStateCollection States
        {
            get
            {
                if (Restriction == null)
                    return null;
                // A bound restriction is expected to have a MetadataObject; its application states
                // are offered as choices.
                return Restriction.MetadataObject.ApplicationStates;
            }
        }

        /// <summary>
        /// Коллекция валют для выбора.
        /// </summary>
        public ICurrencyCollection Currencies
        {
            get { return REnvironment.Current.SystemPreferences.CurrencyServicingCollection; }
        }

        private ICurrency emptyCurrency;

        private ICurrency EmptyCurrency
        {
            get
            {
                // The currency manager is created through the business object factory only once.
                // Its Empty currency is cached for every later read.
                if (emptyCurrency == null)
                {
                    ICurrencyManager manager = RBusinessObjectFactory.Current.CreateObject(typeof(ICurrencyManager)) as ICurrencyManager;
                    emptyCurrency = manager.Empty;
                }
                return emptyCurrency;
            }
        }

        /// <summary>
        /// Используется только для отображения.
        /// </summary>
        public ICurrency Currency
        {
            get
            {
                // Shows the source sum's currency, or the empty currency when there is no
                // restriction or no source sum; the temporary sum's currency is not consulted.
                ICurrency cur = this.EmptyCurrency;
                if ((Restriction != null) &&
                    (Restriction.SourceSum != null))
                    cur = Restriction.SourceSum.Currency;
                return cur;
            }
            set
            {
                // Writes the currency to whichever of the two sums exist, so both share one
                // currency. If neither exists, only the notification is raised.
                if ((Restriction != null) &&
                    (Restriction.SourceSum != null))
                    Restriction.SourceSum.Currency = value;
                if ((Restriction != null) &&
                    (Restriction.TempSum != null))
                    Restriction.TempSum.Currency = value;
                RaisePropertyChanged("Currency");
            }
        }

        /// <summary>
        /// Включить ли редактирование.        
        /// </summary>
        public bool OperationCountersEnabled
        {
            get
            {
                // Follows the selected kind, and is false when no kind is chosen.
                if (RestrictionType == null)
                    return false;
                return RestrictionType.OperationCountersEnabled;
            }
        }

        /// <summary>
        /// Включить ли счетчики сумм редактирование.        
        /// </summary>
        public bool SummaCountersEnabled
        {
            get
            {
                if (Restriction == null)
                    return false;
                // Read from the restriction itself, not from its kind.
                return this.Restriction.NeedRegistrationSummaCountres;
            }
        }

        /// <summary>
        /// Является ли ограничение новым.
        /// </summary>
        public bool IsNewRestriction
        {
            get
            {
                // With no restriction bound, it counts as new.
                if (Restriction == null)
                    return true;
                return Restriction.New;
            }
        }

        /// <summary>
        /// Открыта ли панель изменения.
        /// </summary>
        bool isOpenResetRestriction;
        

        /// <summary>
        /// Открыта ли панель изменения.
        /// </summary>
        public bool IsOpenResetRestriction
        {
            get { return this.isOpenResetRestriction; }
            set { this.isOpenResetRestriction = value; this.RaisePropertyChanged(() => IsOpenResetRestriction); }
        }

        /// <summary>
        /// Новая дата активации.
        /// </summary>
        DateTime? newActivationDate;

        /// <summary>
        /// Новая дата активации.
        /// </summary>
        public DateTime? NewActivationDate
        {
            get { return this.newActivationDate; }
            set { this.newActivationDate = value; this.RaisePropertyChanged(() => NewActivationDate); }
        }
        #endregion

        public RestrictionViewer()
        {
            this.InitializeComponent();
        }

        #region Обработчики изменений дескрипторов.
        private static void ObjectRestrictionsUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RestrictionViewer viewer = d as RestrictionViewer;
            viewer.RaisePropertyChanged("TypicalRestrictions");
        }
        private static void RestrictionUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Refreshes every property that reads Restriction; TypicalRestrictions and Currencies
            // do not read it, so they are left out.
            RestrictionViewer viewer = d as RestrictionViewer;
            viewer.RaisePropertyChanged("RestrictionType");
            viewer.RaisePropertyChanged("States");
            viewer.RaisePropertyChanged("Currency");
            viewer.RaisePropertyChanged("OperationCountersEnabled");
            viewer.RaisePropertyChanged("SummaCountersEnabled");
            viewer.RaisePropertyChanged("IsNewRestriction");
        }
        private static void RestrictionUsedForUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RestrictionViewer viewer = d as RestrictionViewer;
            // Only the kind list depends on the move value.
            viewer.RaisePropertyChanged("TypicalRestrictions");
        }
        #endregion
        #region Реализация действий по сбросу ограничения        

        private void BeginResetRestriction()
        {
            // Seeds the panel with the current activation date, so confirming without a change
            // keeps that date. Needs a bound restriction.
            NewActivationDate = Restriction.ActivateDate;
            IsOpenResetRestriction = true;
        }

        private void ResetRestriction()
        {
            // Applies the chosen date, which may be null, then zeroes the temporary count and the
            // temporary sum amount. Example: TempCount 5 and a TempSum amount of 1200 both become
            // 0, while SourceCount and SourceSum keep their values. TempSum must exist.
            Restriction.ActivateDate = NewActivationDate;
            Restriction.TempCount = 0;
            Restriction.TempSum.Amount = 0;

            IsOpenResetRestriction = false;
        }

        private void CancelResetRestriction()
        {
            // Closes the panel without touching the restriction; NewActivationDate keeps its value
            // until the next begin.
            IsOpenResetRestriction = false;
        }
        #endregion

        #region UI operation commands
        public ICommand BeginResetCommand
        {
            // Each get builds a new command that wraps one of the reset steps.
            get { return new RDelegateCommand(() => BeginResetRestriction()); }
        }
        public ICommand ResetRestrictionCommand
        {
            get { return new RDelegateCommand(() => ResetRestriction()); }
        }

        public ICommand CancelResetRestrictionCommand
        {
            get { return new RDelegateCommand(() => CancelResetRestriction()); }
        }

        #endregion
    }
}
