/*
 * A WPF control that edits a list of card limit activities, one activity at a time. Assigning
 * LimitActivities selects a current activity, and every field property then reads and writes that
 * activity's values. Stored sentinels (-1, or 0 for the period length) are shown as empty fields,
 * and money amounts are scaled through LimitActivityCurrency in both directions. Most setters
 * rerun CheckError, which rebuilds the validation collection from all activities and the per-field
 * errors for the current variant.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using QUARATOR.Business.Card;
using QUARATOR.Business.Money;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.View.Core;

namespace QUARATOR.Card.DALDAVEL.Presentation
{
	public partial class RCardLimitActivityViewControl : RObservableContentControl
	{
		/// <summary>
		/// Backing field shared by every field property; it stays null until a non-empty list is
		/// assigned or a non-null value is set.
		/// </summary>
		ICardLimitActivityBase currentActivity;
		/// <summary>
		/// Cache for Unit, built on its first read.
		/// </summary>
		private IDictionary<LimitTimeUnitType, string> unit;
		/// <summary>
		/// Cache for CardManager, filled from the environment on first use.
		/// </summary>
		private ICardManager cardManager;

		public RCardLimitActivityViewControl()
		{
			this.InitializeComponent();
		}

		#region Properties
		public bool LimitActivityIsReadOnly {
			get { return (bool)GetValue(IsReadOnlyProperty); }
			set { SetValue(IsReadOnlyProperty, value); }
		}

		/// <summary>
		/// Registered without metadata, so it has no change callback and defaults to false.
		/// </summary>
		public static readonly DependencyProperty IsReadOnlyProperty =
			DependencyProperty.Register("LimitActivityIsReadOnly", typeof(bool), typeof(RCardLimitActivityViewControl));

		public IList<ICardLimitActivityBase> LimitActivities {
			get { return (IList<ICardLimitActivityBase>)GetValue(LimitActivitiesProperty); }
			set { SetValue(LimitActivitiesProperty, value); }
		}
		/// <summary>
		/// Builds a new list ordered by ActivityVariant on each read. It is not a dependency
		/// property, so bindings refresh only when LimitActivitiesPropertyUpdated raises its
		/// notification.
		/// </summary>
		public IList<ICardLimitActivityBase> SortedLimitActivities {
			get {
				if(LimitActivities == null)
					return null;
				return LimitActivities.OrderBy(o => o.ActivityVariant).ToList();
			}
		}
		/// <summary>
		/// The callback runs when a different list instance is assigned; adding items to the
		/// current list does not trigger it.
		/// </summary>
		public static readonly DependencyProperty LimitActivitiesProperty =
			DependencyProperty.Register("LimitActivities", typeof(IList<ICardLimitActivityBase>), typeof(RCardLimitActivityViewControl),
			new PropertyMetadata(LimitActivitiesPropertyUpdated));

		public ICurrency LimitActivityCurrency {
			get { return (ICurrency)GetValue(CurrencyProperty); }
			set { SetValue(CurrencyProperty, value); }
		}

		/// <summary>
		/// The amount conversions read CRCF and CRRM from this currency, so it must be set before
		/// amount fields are read or written with values.
		/// </summary>
		public static readonly DependencyProperty CurrencyProperty =
			DependencyProperty.Register("LimitActivityCurrency", typeof(ICurrency), typeof(RCardLimitActivityViewControl));

		public ICardValidationErrorCollection LimitActivitiesValidationErrors {
			get { return (ICardValidationErrorCollection)GetValue(ValidationErrorsProperty); }
			set { SetValue(ValidationErrorsProperty, value); }
		}
		/// <summary>
		/// CheckError replaces this value each time it runs.
		/// </summary>
		public static readonly DependencyProperty ValidationErrorsProperty =
			DependencyProperty.Register("LimitActivitiesValidationErrors", typeof(ICardValidationErrorCollection), typeof(RCardLimitActivityViewControl));


		/// <summary>
		/// A null value (the list's selection cleared) is not stored: the activity whose values are
		/// shown stays current and is announced again. The setters below dereference
		/// currentActivity unchecked and need a current activity.
		/// </summary>
		public ICardLimitActivityBase CurrentActivity {
			get { return currentActivity; }
			set {
				if(value != null) currentActivity = value;
				// Every field property is announced so that all bound fields show the values of
				// the activity now current.
				if(currentActivity != null) {
					RaisePropertyChanged(() => CurrentActivity);
					RaisePropertyChanged(() => SelectedActivityControlWay);
					RaisePropertyChanged(() => SelectedActivisationWay);
					RaisePropertyChanged(() => SelectedUnit);
					RaisePropertyChanged(() => ActivityLengthPeriod);
					RaisePropertyChanged(() => ActivityPeriodPoint);
					RaisePropertyChanged(() => SummCashRestrictions);
					RaisePropertyChanged(() => SumMoneyRestrinctions);
					RaisePropertyChanged(() => SummProductRestrictions);
					RaisePropertyChanged(() => SumAllRestrictions);
					RaisePropertyChanged(() => OpeartionsCashRestrictions);
					RaisePropertyChanged(() => OperationMoneyRestrictions);
					RaisePropertyChanged(() => OperationsProductRestrictions);
					RaisePropertyChanged(() => OperationsAllRestrictions);
					// Runs after the notifications so the per-field errors match the newly current
					// variant.
					CheckError();
				}
			}
		}
		public IDictionary<ActivityLimitValidateType, string> ActivityControlWays {
			get { return EnumUtility.GetDictionary<ActivityLimitValidateType>(false); }
		}
		public ActivityLimitValidateType SelectedActivityControlWay {
			// With no current activity the field shows DoNotValidate; the setter needs a current
			// activity.
			get { return currentActivity == null?ActivityLimitValidateType.DoNotValidate:currentActivity.ActivityLimitValidateType; }
			set {
				currentActivity.ActivityLimitValidateType = value;
				RaisePropertyChanged(() => SelectedActivityControlWay);
				CheckError();
			}
		}
		public IDictionary<LimitActivationMethodType, string> ActivisationWays {
			get { return EnumUtility.GetDictionary<LimitActivationMethodType>(false); }
		}
		public LimitActivationMethodType SelectedActivisationWay {
			get { return currentActivity == null?LimitActivationMethodType.DoNotValidate:currentActivity.LimitActivationMethodType; }
			set {
				currentActivity.LimitActivationMethodType = value;
				RaisePropertyChanged(() => SelectedActivisationWay);
			}
		}
		public IDictionary<LimitTimeUnitType, string> Unit {
			get {
				// Only Day, Month and Year are offered; any other member of LimitTimeUnitType is
				// filtered out of the cached dictionary.
				if(unit == null)
					unit = EnumUtility.GetDictionary<LimitTimeUnitType>(false).Where(k =>
						k.Key == LimitTimeUnitType.Day || k.Key == LimitTimeUnitType.Year || k.Key == LimitTimeUnitType.Month
						).ToDictionary(k => k.Key, k => k.Value);
				return unit;
			}
		}
		public LimitTimeUnitType SelectedUnit {
			get { return currentActivity == null?LimitTimeUnitType.DoNotValidate:currentActivity.LimitTimeUnitType; }
			set {
				currentActivity.LimitTimeUnitType = value;
				RaisePropertyChanged(() => SelectedUnit);
				// Choosing Month sets the period point to 1 through its setter, which raises its
				// own notification and runs CheckError; CheckError then runs once more below.
				if(currentActivity.LimitTimeUnitType == LimitTimeUnitType.Month) {
					ActivityPeriodPoint = 1;
				}
				CheckError();
			}
		}
		public decimal? ActivityLengthPeriod {
			// Zero is the empty value here: a stored 0 shows as an empty field, and clearing the
			// field stores 0.
			get { return currentActivity == null?null:GetEmpty(currentActivity.ActivityLengthPeriod, 0); }
			set {
				currentActivity.ActivityLengthPeriod = SetEmpty(value, 0);
				RaisePropertyChanged(() => ActivityLengthPeriod);
				CheckError();
			}
		}
		public decimal? ActivityPeriodPoint {
			// Passed through unchanged, with no sentinel conversion.
			get { return currentActivity == null?null:currentActivity.ActivityPeriodPoint; }
			set {
				currentActivity.ActivityPeriodPoint = value;
				RaisePropertyChanged(() => ActivityPeriodPoint);
				CheckError();
			}
		}
		#endregion
		#region Private methods
		/// <summary>
		/// These one-argument overloads treat -1 as the empty value.
		/// </summary>
		private decimal? GetEmpty(decimal? val) {
			return GetEmpty(val, -1);
		}
		private decimal? GetEmptyAmount(decimal? val) {
			return GetEmptyAmount(val, -1);
		}
		private decimal SetEmpty(decimal? val) {
			return SetEmpty(val, -1);
		}

		/// <summary>
		/// A stored -1 shows as empty; any other value is multiplied by CRCF. For example, stored
		/// 5000 with CRCF 0.01 shows as 50.
		/// </summary>
		private decimal? GetEmptyAmount(decimal? val, decimal whatEmpty) {
			return val == whatEmpty?null:val * LimitActivityCurrency.CRCF;
		}
		private decimal? GetEmpty(decimal? val, decimal whatEmpty) {
			return val == whatEmpty?null:val;
		}
		/// <summary>
		/// Null becomes the empty value. A typed value equal to that sentinel reads back as empty
		/// too.
		/// </summary>
		private decimal SetEmpty(decimal? val, decimal whatEmpty) {
			return val.HasValue?val.Value:whatEmpty;
		}
		/// <summary>
		/// Multiplies by 10 raised to CRRM, computed through double Math.Pow. With CRRM 2, a typed
		/// 50 is stored as 5000. Reading it back gives the typed value times 10^CRRM times CRCF.
		/// </summary>
		private decimal SetEmptyAmount(decimal? val, decimal whatEmpty) {
			return val.HasValue?val.Value * (decimal)System.Math.Pow(10, (double)LimitActivityCurrency.CRRM):whatEmpty;
		}
		private decimal SetEmptyAmount(decimal? val) {
			return SetEmptyAmount(val, -1);
		}
		#endregion
		private ICardManager CardManager {
			get {
				if(cardManager == null) {
					cardManager = REnvironment.Current.SystemPreferences.CardManager;
				}
				return cardManager;
			}
		}
		/// <summary>
		/// Needs a non-null LimitActivities. CurrentActivity is dereferenced once any activity has
		/// an error.
		/// </summary>
		private void CheckError() {
			ClearErrors();
			// The collection is assigned first and then filled in place, which is why the
			// notification is raised only at the end.
			LimitActivitiesValidationErrors = CardManager.EmptyCardValidationErrorCollection;
			foreach(ICardLimitActivityBase activity in LimitActivities) {
				foreach(ICardValidationError error in activity.ValidationErrors) {
					LimitActivitiesValidationErrors.AddError(error);
					// Activities are matched by variant, not by reference, so only errors of the
					// shown variant reach the fields.
					if(CurrentActivity.ActivityVariant == activity.ActivityVariant) {
						StringBuilder errorsString = new StringBuilder();
						bool first = true;
						// Parameters of each inner error are joined by line breaks, so two errors
						// with "a" and "b" give "a", newline, "b".
						foreach(IError e in error.Errors) {
							if(!first)
								errorsString.AppendLine();
							errorsString.Append(e.Parameters);
							first = false;
						}
						// Attaches the message to the property named by the error, so the field
						// bound to that name shows it.
						AddError(error.PropertyName, errorsString.ToString());
					}
				}
			}
			this.RaisePropertyChanged(() => LimitActivitiesValidationErrors);
		}

		#region Restrictions properties
		/// <summary>
		/// The four amount properties use the currency scaling. Their setters raise only their own
		/// notification and do not rerun CheckError.
		/// </summary>
		public decimal? SummCashRestrictions {
			get {
				return currentActivity == null?null:GetEmptyAmount(currentActivity.ActivityAmountTransferPeriod);
			}
			set {
				currentActivity.ActivityAmountTransferPeriod = SetEmptyAmount(value);
				RaisePropertyChanged(() => SummCashRestrictions);
			}
		}

		public decimal? SumMoneyRestrinctions {
			get {
				return currentActivity == null?null:GetEmptyAmount(currentActivity.ActivityAmountCashPeriod);
			}
			set {
				currentActivity.ActivityAmountCashPeriod = SetEmptyAmount(value);
				RaisePropertyChanged(() => SumMoneyRestrinctions);
			}
		}

		public decimal? SummProductRestrictions {
			get {
				return currentActivity == null?null:GetEmptyAmount(currentActivity.ActivityAmountRetailPeriod);
			}
			set {
				currentActivity.ActivityAmountRetailPeriod = SetEmptyAmount(value);
				RaisePropertyChanged(() => SummProductRestrictions);
			}
		}

		public decimal? SumAllRestrictions {
			get {
				return currentActivity == null?null:GetEmptyAmount(currentActivity.ActivityAmountAllPeriod);
			}
			set {
				currentActivity.ActivityAmountAllPeriod = SetEmptyAmount(value);
				RaisePropertyChanged(() => SumAllRestrictions);
			}
		}

		/// <summary>
		/// The four count properties use -1 as the empty value and apply no currency scaling.
		/// </summary>
		public decimal? OpeartionsCashRestrictions {
			get {
				return currentActivity == null?null:GetEmpty(currentActivity.ActualCashConstant);
			}
			set {
				currentActivity.ActualCashConstant = SetEmpty(value);
				RaisePropertyChanged(() => OpeartionsCashRestrictions);
			}
		}

		public decimal? OperationMoneyRestrictions {
			get {
				return currentActivity == null?null:GetEmpty(currentActivity.ActualConstantCurrency);
			}
			set {
				currentActivity.ActualConstantCurrency = SetEmpty(value);
				RaisePropertyChanged(() => OperationMoneyRestrictions);
			}
		}

		public decimal? OperationsProductRestrictions {
			get {
				return currentActivity == null?null:GetEmpty(currentActivity.ActivityCountRetailPeriod);
			}
			set {
				currentActivity.ActivityCountRetailPeriod = SetEmpty(value);
				RaisePropertyChanged(() => OperationsProductRestrictions);
			}
		}

		public decimal? OperationsAllRestrictions {
			get {
				return currentActivity == null?null:GetEmpty(currentActivity.ActivityCountAllPeriod);
			}
			set {
				currentActivity.ActivityCountAllPeriod = SetEmpty(value);
				RaisePropertyChanged(() => OperationsAllRestrictions);
			}
		}

		#endregion

		/// <summary>
		/// Resets the current activity through its own SetEmpty. It then announces every field and
		/// revalidates, so the fields show the reset values and their errors. It needs a current
		/// activity.
		/// </summary>
		private void ClearActivity() {
			CurrentActivity.SetEmpty();
			RaisePropertyChanged(() => SelectedActivityControlWay);
			RaisePropertyChanged(() => SelectedActivisationWay);
			RaisePropertyChanged(() => SelectedUnit);
			RaisePropertyChanged(() => ActivityLengthPeriod);
			RaisePropertyChanged(() => ActivityPeriodPoint);
			RaisePropertyChanged(() => SummCashRestrictions);
			RaisePropertyChanged(() => SumMoneyRestrinctions);
			RaisePropertyChanged(() => SummProductRestrictions);
			RaisePropertyChanged(() => SumAllRestrictions);
			RaisePropertyChanged(() => OpeartionsCashRestrictions);
			RaisePropertyChanged(() => OperationMoneyRestrictions);
			RaisePropertyChanged(() => OperationsProductRestrictions);
			RaisePropertyChanged(() => OperationsAllRestrictions);
			CheckError();
		}

		/// <summary>
		/// A null or empty list leaves CurrentActivity unchanged.
		/// </summary>
		private static void LimitActivitiesPropertyUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			RCardLimitActivityViewControl cl = d as RCardLimitActivityViewControl;
			if(cl != null && cl.LimitActivities != null && cl.LimitActivities.Count > 0) {
				// The First variant is selected by default. If there is none, the lowest variant
				// shown in the list is selected, so the fields show an activity of this list.
				cl.CurrentActivity = cl.LimitActivities.Where(l => l.ActivityVariant == LimitActivityVariants.First).FirstOrDefault() ?? cl.SortedLimitActivities[0];
			}
			// Raised on every assignment, including a null or empty list, so the bound list always
			// shows the new contents.
			cl.RaisePropertyChanged(() => cl.SortedLimitActivities);
		}

		public ICommand ClearActivityCommand {
			get {
				// A new command is created on each read, bound to ClearActivity.
				return new RDelegateCommand(ClearActivity);
			}
		}
	}
}
