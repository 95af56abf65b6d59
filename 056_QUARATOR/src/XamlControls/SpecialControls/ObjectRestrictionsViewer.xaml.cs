/*
 * Lists a bound restriction collection without the entries marked deleted, and offers add, edit
 * and delete commands. Edit and add run an ObjectRestrictionEditActivity on a separate working
 * copy. When that activity ends with an Ok result, the copy's fields are written back to the
 * selected restriction, or into a new member of the collection. Delete only flags the entry as
 * deleted. Replacing the bound collection selects its first active entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Logging;
using QUARATOR.Financial.DALDAVEL.Applications.Activities;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.XamlControls.SpecialControls
{
	/// <summary>
	/// Interaction logic for ObjectRestrictionsViewer.xaml
	/// </summary>
	public partial class ObjectRestrictionsViewer : RObservableContentControl
	{
		#region Dependency properties

		/// <summary>
		/// Only the collection has a change callback; the move value and the read-only flag are
		/// simply read when an edit or add starts.
		/// </summary>
		public static readonly DependencyProperty RestrictionsProperty = DependencyProperty.Register("Restrictions", typeof(RObjectRestrictionCollection), typeof(ObjectRestrictionsViewer), new PropertyMetadata(RestrictionsUpdated));
		public static readonly DependencyProperty RestrictionUsedForProperty = DependencyProperty.Register("RestrictionUsedFor", typeof(RRestrictUsedFor), typeof(ObjectRestrictionsViewer));
		public static readonly DependencyProperty RestrictionIsReadOnlyProperty = DependencyProperty.Register("RestrictionIsReadOnly", typeof(bool), typeof(ObjectRestrictionsViewer));
		#endregion

		/// <summary>
		/// Holds the most recently started edit or add activity. The termination handlers read its
		/// Restriction rather than the sender's.
		/// </summary>
		private ObjectRestrictionEditActivity restrictionEditActivity;
		private RObjectRestriction selectedRestriction;

		public ObjectRestrictionsViewer()
		{
			this.InitializeComponent();
		}


		#region Синхронизация интерфейсов

        /// <summary>
        /// Коллекция ограничений для отображения и редактирования.
        /// </summary>
		public RObjectRestrictionCollection Restrictions
		{
			get { return (RObjectRestrictionCollection)GetValue(RestrictionsProperty); }
			set { this.SetValue(RestrictionsProperty, value); }
		}

        /// <summary>
        /// Признак только для чтения.
        /// </summary>
        public bool RestrictionIsReadOnly
        {
            get { return (bool)GetValue(RestrictionIsReadOnlyProperty); }
            set { this.SetValue(RestrictionIsReadOnlyProperty, value); }
        }

        /// <summary>
        /// Ход для которого действует ограничение
        /// </summary>
        public RRestrictUsedFor RestrictionUsedFor
        {
            get { return (RRestrictUsedFor)GetValue(RestrictionUsedForProperty); }
            set { this.SetValue(RestrictionUsedForProperty, value); }
        }

		/// <summary>
		/// Текущее выбранное ограничение.
		/// </summary>
		public RObjectRestriction SelectedRestriction
		{
			get { return this.selectedRestriction; }
			set { this.selectedRestriction = value; this.RaisePropertyChanged("SelectedRestriction"); }
		}

        /// <summary>
        /// Коллекция действующих ограничений
        /// </summary>
        public RObjectRestrictionCollection ActiveRestrictions
        {
            // Builds a new collection of the non-deleted entries on every read, and returns null
            // while Restrictions is null. Bindings only pick up changes when ActiveRestrictions is
            // raised. Example: three entries, one of them deleted, give a two-entry collection.
            get
            {
                RObjectRestrictionCollection restricts = null;
                if (Restrictions != null)
                {
                    IEnumerable<RObjectRestriction> tempCollection = Restrictions.Where(entry => entry.Deleted == false);
                    restricts = new RObjectRestrictionCollection(tempCollection);
                }
                return restricts;
            }
        }
		#endregion

		void DeleteRestriction()
		{
			// Nothing happens without a selection, and nothing happens if the user answers No.
			if (SelectedRestriction == null)
				return;
			if (MessageBox.Show("Удалить выбранное ограничение?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
			{
				// The entry is flagged, not removed: it stays in Restrictions but drops out of
				// ActiveRestrictions once the notification is raised.
				SelectedRestriction.Deleted = true;
                RaisePropertyChanged("ActiveRestrictions");
			}
		}

        /// <summary>
        /// Редактирование ограничения
        /// </summary>
        void EditRestriction()
        {
            if (SelectedRestriction == null)
                return;
            // Each edit gets a new activity.
            restrictionEditActivity = new ObjectRestrictionEditActivity();

            IActivityParameters parameters = new ActivityParameters();
            // The dialog works on a fresh copy that carries the selected entry's ID and New flag,
            // so cancelling leaves the original untouched.
            restrictionEditActivity.Restriction = new RObjectRestriction(true);
            restrictionEditActivity.Restriction.ID = SelectedRestriction.ID;
            restrictionEditActivity.Restriction.New = SelectedRestriction.New;
            // The copy is flagged deleted, but CopyRestrictionValues does not transfer Deleted, so
            // this flag never reaches the original.
            restrictionEditActivity.Restriction.Deleted = true;

            CopyRestrictionValues(SelectedRestriction, restrictionEditActivity.Restriction);

            restrictionEditActivity.IsReadOnly = this.RestrictionIsReadOnly;
            restrictionEditActivity.RestrictionUsedFor = this.RestrictionUsedFor;
            // The handler is attached before Start and detaches itself when the activity ends.
            restrictionEditActivity.Terminated += new TerminateEventHandler(restrictionEditActivity_Terminated);
            string caption = this.RestrictionIsReadOnly ? "Просмотр ограничения" : "Редактирование ограничения";
            // If the DataContext is a phase view model, its activity is passed to Start; otherwise
            // null is passed.
            RBaseEditablePhaseViewModel m = this.DataContext as RBaseEditablePhaseViewModel;
            restrictionEditActivity.Start(parameters, m!=null ? m.Activity as IVisualActivity : null, caption);
        }

        /// <summary>
        /// После редактирования переносим данные.
        /// </summary>
        /// <param name="sender"></param>
		void restrictionEditActivity_Terminated(IActivity sender)
        {
            // A new delegate instance still removes the handler, because delegates compare equal
            // by target and method.
            restrictionEditActivity.Terminated -= new TerminateEventHandler(restrictionEditActivity_Terminated);

			// Only an Ok result copies the edited fields onto SelectedRestriction; any other
			// status throws the working copy away.
			if (sender.Result.Status == ActivityResultStatus.Ok)
			{
				CopyRestrictionValues(restrictionEditActivity.Restriction, SelectedRestriction);
			}
        }

        void AddRestriction()
        {
            restrictionEditActivity = new ObjectRestrictionEditActivity();

            IActivityParameters parameters = new ActivityParameters();
            // A new entry starts with ID 0 and is always editable, whatever RestrictionIsReadOnly
            // says.
            restrictionEditActivity.Restriction = new RObjectRestriction(true);
            restrictionEditActivity.Restriction.ID = new Decimal(0);
            restrictionEditActivity.IsReadOnly = false;
            restrictionEditActivity.RestrictionUsedFor = this.RestrictionUsedFor;
            // The add flow uses its own handler, which inserts the result instead of copying it
            // onto the selection.
            restrictionEditActivity.Terminated += new TerminateEventHandler(restrictionAddActivity_Terminated);
            string caption = "Создание ограничения";
            RBaseEditablePhaseViewModel m = this.DataContext as RBaseEditablePhaseViewModel;
            restrictionEditActivity.Start(parameters, m != null ? m.Activity as IVisualActivity : null, caption);
        }

        void restrictionAddActivity_Terminated(IActivity sender)
        {
        	restrictionEditActivity.Terminated -= new TerminateEventHandler(restrictionAddActivity_Terminated);

        	if (sender.Result.Status == ActivityResultStatus.Ok)
        	{
        	    AddRestrictionDelegate restrictDelegate = new AddRestrictionDelegate(AddRestriction);
        	    // Dispatcher.Invoke runs AddRestriction(RObjectRestriction) on the UI thread,
        	    // synchronously, before this handler returns.
        	    System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, restrictDelegate, restrictionEditActivity.Restriction);
        	}
        }

        void AddRestriction(RObjectRestriction or)
        {
        	// Adds another copy rather than the dialog's object. It takes the owner from the
        	// collection, so Restrictions must be set.
        	RObjectRestriction restrict = new RObjectRestriction(true);
            CopyRestrictionValues(or, restrict);
            restrict.Owner = Restrictions.Owner;
            Restrictions.Add(restrict);
            // Raised so the list rebuilds and shows the new entry.
            RaisePropertyChanged("ActiveRestrictions");
        }

		/// <summary>
		/// Copies the twelve editable fields. ID, New, Deleted and Owner are not touched, so
		/// callers set those themselves.
		/// </summary>
		private void CopyRestrictionValues(RObjectRestriction source, RObjectRestriction target)
		{
			target.RestrictionType = source.RestrictionType;
			target.State = source.State;
			target.ClientInitiator = source.ClientInitiator;
			target.BeginDate = source.BeginDate;
			target.EndDate = source.EndDate;
			target.ActivateDate = source.ActivateDate;
			target.SourceCount = source.SourceCount;
			target.TempCount = source.TempCount;
			target.SourceSum = source.SourceSum;
			target.TempSum = source.TempSum;
			target.RestrictionPart = source.RestrictionPart;
			target.Comment = source.Comment;
		}

		#region Dependency properties updates
		
		/// <summary>
		/// WPF calls this when Restrictions changes. It notifies dependent bindings, then selects
		/// the first active entry, or clears the selection when there is none. Example: a new
		/// collection whose entries are all deleted leaves nothing selected.
		/// </summary>
		private static void RestrictionsUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ObjectRestrictionsViewer viewer = d as ObjectRestrictionsViewer;
			viewer.RaisePropertyChanged("Restrictions");
			viewer.RaisePropertyChanged("RestrictionCollection");
            viewer.RaisePropertyChanged("ActiveRestrictions");
            if (viewer.ActiveRestrictions != null && viewer.ActiveRestrictions.Count > 0)
            {
                viewer.SelectedRestriction = viewer.ActiveRestrictions[0];
            }
            else
            {
                viewer.SelectedRestriction = null;
            }
		}
        #endregion


        #region UI operation commands
		/// <summary>
		/// Each get returns a new command instance wrapping the matching method; the methods
		/// themselves check for a selection.
		/// </summary>
		public ICommand DeleteCommand
		{
			get { return new RDelegateCommand(() => DeleteRestriction()); }
		}

		public ICommand EditCommand
		{
			get { return new RDelegateCommand(() => EditRestriction()); }
		}

		public ICommand AddCommand
		{
			get { return new RDelegateCommand(() => AddRestriction()); }
		}
		#endregion
		/// <summary>
		/// Signature used to pass AddRestriction(RObjectRestriction) through the dispatcher.
		/// </summary>
		public delegate void AddRestrictionDelegate(RObjectRestriction or);

	}
}
