/*
 * Shows and edits the legal-entity trusts for account operations that belong to a legal agreement,
 * inside a WPF control that binds to itself. The Agree and ParentActivity dependency properties
 * run their coerce callbacks as setter hooks: a new agreement triggers a list refresh, and the
 * first activity creates the private view model. Add and edit commands go through that view model,
 * which starts a trust edit activity. When the activity ends, the view model passes the resulting
 * trust back to the control on the dispatcher thread. Delete only sets the trust's Deleted flag,
 * and a filter on the default collection view hides it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Threading;
using System.Windows.Threading;


using QUARATOR.Documents.DALDAVEL.Applications.Activities;
using QUARATOR.Documents.DALDAVEL.Applications.Presentations;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Client;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Core;
using QUARATOR.View.Core;
using QUARATOR.Unity.Core;
using QUARATOR.Common;
using QUARATOR.Business.Document;
using QUARATOR.Business.Agree.LegalAgree;

namespace QUARATOR.Agree.DALDAVEL.Application.Presentations.Controls.Links {
	/// <summary>
	/// Interaction logic for RAccountOperationTrust.xaml
	/// </summary>
	public partial class RAccountOperationTrust : RObservableContentControl {

		/// <summary>
		/// Starts a trust edit activity for each create or edit request and sends the finished
		/// trust back to the owning control through u_control.
		/// </summary>
		private class _internalViewModel : RBaseViewModel {

			private RAccountOperationTrust u_control;
			/// <summary>
			/// The parameterless constructor binds to the dispatcher of the thread that creates the
			/// view model, which is the thread running the ParentActivity coerce callback; Send
			/// later runs work synchronously on that dispatcher.
			/// </summary>
			private DispatcherSynchronizationContext u_syncContext;

			private SendOrPostCallback cal_Delegate;
			public _internalViewModel(IActivity activity, RAccountOperationTrust control)
				: base(activity) {

				u_control = control;

				// The delegate is built once here and reused by every create completion instead of
				// being allocated per call.
				cal_Delegate = pr_UpdateAccountOperationTrustsCol;

				u_syncContext = new DispatcherSynchronizationContext();

			}

			/// <summary>
			/// Each call resolves a fresh activity and gives it the control's agreement, with the
			/// owner as client (null if the owner is not INatural), in Create mode. Terminated is
			/// subscribed before Start so an early completion is not missed. Any exception is shown
			/// in a message box and not rethrown.
			/// </summary>
			public void AddNewAccountOperationTrust() {

				try {

					ILegalTrustEditServiceActivity lLegalTrustActiviti = ServiceLocator.Instance.Resolve<ILegalTrustEditServiceActivity>();
					IActivityParameters lActivityParameters = new ActivityParameters();
					lLegalTrustActiviti.Agree = u_control.Agree;
					lLegalTrustActiviti.Client = u_control.Agree.Owner as INatural;
					lLegalTrustActiviti.WorkingMode = ViewModelEditMode.Create;

					lLegalTrustActiviti.Terminated += new TerminateEventHandler(lLegalTrustActiviti_Terminated);
					lLegalTrustActiviti.Start(
						lActivityParameters,
						u_control.ParentActivity as IVisualActivity,
						"Создание доверенности юрюлица на операции по счету");

				} catch (RGeneralException ex) {
					MessageBox.Show(ex.Message);
				} catch (Exception ex) {
					MessageBox.Show(ex.Message);
				}
			}


			private void lLegalTrustActiviti_Terminated(IActivity sender) {

				// Unsubscribing keeps the finished activity from holding this view model and from
				// calling it again.
				sender.Terminated -= lLegalTrustActiviti_Terminated;

				ActivityResultStatus result = sender.Result.Status;
				ILegalTrustEditServiceActivity result_serviceActivity = sender as ILegalTrustEditServiceActivity;

				// A null trust ends the handler without touching the control's list.
				ILegalTrust lTrust = result_serviceActivity.GetTrustReadyForSave();
				if (lTrust == null) return;
				// Send blocks until AddAccOperTrust has run on the dispatcher thread, so the bound
				// collection changes on the thread that owns it.
				u_syncContext.Send(cal_Delegate, lTrust);
			}
			private void pr_UpdateAccountOperationTrustsCol(Object state) {
				ILegalTrust lLegalTrust = state as ILegalTrust;
				if (lLegalTrust != null) {
					u_control.AddAccOperTrust(lLegalTrust);

				}
			}

			/// <summary>
			/// Passes the given trust in ReadOnly mode; unlike the create path, no agreement or
			/// client is set on the activity.
			/// </summary>
			public void EditLegalTrust(ILegalTrust legalTrust) {
				ILegalTrustEditServiceActivity lElregalTrustActiviti = ServiceLocator.Instance.Resolve<ILegalTrustEditServiceActivity>();

				IActivityParameters lActivityParameters = new ActivityParameters();
				lElregalTrustActiviti.Trust = legalTrust;
				lElregalTrustActiviti.WorkingMode = ViewModelEditMode.ReadOnly;

				lElregalTrustActiviti.Terminated += lLegalTrustEditActiviti_Terminated;

				lElregalTrustActiviti.Start(lActivityParameters, u_control.ParentActivity as IVisualActivity, "Редактирование доверенности юр.лица на операции по счету");
			}

			private void lLegalTrustEditActiviti_Terminated(IActivity sender) {

				sender.Terminated -= lLegalTrustEditActiviti_Terminated;

				ActivityResultStatus result = sender.Result.Status;
				ILegalTrustEditServiceActivity result_serviceActivity = sender as ILegalTrustEditServiceActivity;

				ILegalTrust lTrust = result_serviceActivity.GetTrustReadyForSave();
				if (lTrust == null) return;
				// The inline callback does the same marshalling as the create path but replaces
				// the selected trust through ChangeAfterEditLegalTRust.
				u_syncContext.Send(new SendOrPostCallback(delegate(Object ob) {
					ILegalTrust lLegalTrust = ob as ILegalTrust;
					if (lLegalTrust != null) {
						u_control.ChangeAfterEditLegalTRust(lLegalTrust);

					}
				}), lTrust);

			}
		}


		private RBaseAgree u_agree;
		private _internalViewModel u_viewModel;
		/// <summary>
		/// Records whether the AccoutnOperationTrusts change notification has already been raised
		/// for the current agreement; pr_AgreeSet clears it when the agreement changes.
		/// </summary>
		private bool b_linkAreInitialies = false;

		public RAccountOperationTrust() {
			InitializeComponent();
			// Bindings inside the grid resolve against the control itself, so commands and lists
			// are bound as properties of this class.
			_innerGrid.DataContext = this;
		}

		#region Agree Property

		/// <summary>
		/// Идентификатор свойства Agree
		/// </summary>
		public static readonly DependencyProperty AgreeProperty = DependencyProperty.Register("Agree",
			typeof(RBaseAgree), typeof(RAccountOperationTrust), new FrameworkPropertyMetadata() { CoerceValueCallback = pr_AgreeSet });

		/// <summary>
		/// Ссылка на договор.
		/// </summary>
		public RBaseAgree Agree {
			get {
				return (RBaseAgree)GetValue(AgreeProperty);
			}
			set {
				SetValue(AgreeProperty, value);
			}
		}

		/// <summary>
		/// Runs on every assignment of Agree. A null value passes through without touching u_agree
		/// or the flag. Assigning a different agreement clears the flag so pr_initialiseLinks
		/// notifies again; assigning the same one again leaves it set. The value is always returned
		/// unchanged.
		/// </summary>
		private static Object pr_AgreeSet(DependencyObject d, object value) {
			RAccountOperationTrust lAccountOperationTrust = d as RAccountOperationTrust;
			if (lAccountOperationTrust != null) {
				RBaseAgree lAgree = value as RBaseAgree;
				if (lAgree != null) {
					if (lAgree != lAccountOperationTrust.u_agree)
						lAccountOperationTrust.b_linkAreInitialies = false;
					lAccountOperationTrust.u_agree = lAgree;
					lAccountOperationTrust.pr_initialiseLinks();
				}
			}
			return value;
		}

		#endregion Agree Property

		#region ParentActivity Property

		/// <summary>
		/// Свойство для получения родительской активности
		/// </summary>
		public static readonly DependencyProperty ParentActivityProperty = DependencyProperty.Register("ParentActivity", typeof(IActivity), typeof(RAccountOperationTrust), new FrameworkPropertyMetadata() { CoerceValueCallback = pr_ParentActivitySet });

		/// <summary>
		/// Получение родительской активности
		/// </summary>
		public IActivity ParentActivity {
			get {
				return (IActivity)GetValue(ParentActivityProperty);
			}
			set {
				SetValue(ParentActivityProperty, value);
			}
		}

		/// <summary>
		/// The view model is created only for the first non-null activity; later activities reach
		/// ParentActivity but the view model keeps the first one.
		/// </summary>
		private static Object pr_ParentActivitySet(DependencyObject d, object value) {
			RAccountOperationTrust lAgree = d as RAccountOperationTrust;

			if (lAgree != null) {
				IActivity activity = value as IActivity;
				if (activity != null) {
					if (lAgree.u_viewModel == null) {
						lAgree.u_viewModel = new _internalViewModel(activity, lAgree);
					}
				}
			}
			return value;
		}

		#endregion ParentActivity Property

		#region Person Property

		/// <summary>
		/// Идентификатор свойства Trusts
		/// </summary>
		public static readonly DependencyProperty TrustsProperty = DependencyProperty.Register("Trusts",
			typeof(IList<ILegalTrust>), typeof(RAccountOperationTrust), new FrameworkPropertyMetadata());

		/// <summary>
		/// Ссылка на список трастов.
		/// </summary>
		public IList<ILegalTrust> Trusts {
			get {
				return (IList<ILegalTrust>)GetValue(TrustsProperty);
			}
			set {
				SetValue(TrustsProperty, value);
			}
		}
		private IDocument u_selectedAccountOperationTrust;
		public IDocument SelectedAccountOperationTrust {
			get {
				return u_selectedAccountOperationTrust;
			}
			set {
				u_selectedAccountOperationTrust = value;
				// Listeners of Client are refreshed together with the selection.
				RaisePropertyChanged(() => SelectedAccountOperationTrust);
				RaisePropertyChanged(() => Client);
			}
		}
		/// <summary>
		/// Returns the agreement's account-operations trust collection only when the agreement is
		/// an RLegalAgreeBase; otherwise it returns null, which keeps the add command disabled.
		/// </summary>
		public RLegalTrustCollection AccoutnOperationTrusts {
			get {
				if (u_agree != null) {
					RLegalAgreeBase lLegalAgree = u_agree as RLegalAgreeBase;
					if (lLegalAgree != null) {
						return lLegalAgree.AccountOperationsTrusts;
					}
				}
				return null;
			}
		}

		public INatural Client {
			get {
				// Takes the first third party of the item at index 0, whether or not that trust is
				// marked Deleted; an empty collection or empty third-party list gives null.
				if (AccoutnOperationTrusts != null && AccoutnOperationTrusts.Count > 0 && AccoutnOperationTrusts[0].ThirdPartyList.Count > 0)
					return AccoutnOperationTrusts[0].ThirdPartyList[0];
				return null;
			}
		}
		public String Name_ {
			get {
				return Client.NAMF;
			}
		}
		#endregion

		private ObservableCollection<Object> col_externalObjects;

		/// <summary>
		/// Built lazily on first read and then reused: F9 deletes and F10 edits, through the same
		/// command instances the control exposes.
		/// </summary>
		public ObservableCollection<object> ExternalObjects {
			get {
				if (col_externalObjects == null) {
					col_externalObjects = new ObservableCollection<object>();

					col_externalObjects.Add(new RViewModelMenuItem() {
						Icon = QUARATOR.Controls.Images.Delete32X32BitmapImage,
						ToolTip = "Удалить",
						ItemCommand = DeleteAccountOperationsTrustCommand,
						HotKeyText = "F9",
						Gesture = new KeyGesture(Key.F9)
					});

					col_externalObjects.Add(new RViewModelMenuItem() {
						Icon = QUARATOR.Controls.Images.Edit32X32BitmapImage,
						ToolTip = "Изменить",
						ItemCommand = EditAccountOperationsTrustCommand,
						HotKeyText = "F10",
						Gesture = new KeyGesture(Key.F10)
					});
				}
				return col_externalObjects;
			}
		}

		private void pr_initialiseLinks() {
			// This notification is raised once for each new non-null agreement. Setting the same
			// agreement again does not repeat it.
			if (!b_linkAreInitialies) {
				if (u_agree != null) {
					RaisePropertyChanged(() => AccoutnOperationTrusts);
					b_linkAreInitialies = true;
				}
			}
		}

		#region Команда добавления AddAccountOperationsTrustCommand

		private ICommand _addAccOperTrustCommand;

		/// запуск создания 
		public ICommand AddAccountOperationsTrustCommand {
			get {
				if (_addAccOperTrustCommand == null) {
					_addAccOperTrustCommand = new RDelegateCommand(
					 p => { pr_addAddAccOperaTrust(); },
					p => { return pr_canAddAccOperaTrust(); }
					);
				}

				return _addAccOperTrustCommand;
			}
		}

		/// <summary>
		/// Relies on u_viewModel being set, which pr_canAddAccOperaTrust checks before the command
		/// can run.
		/// </summary>
		private void pr_addAddAccOperaTrust() {
			u_viewModel.AddNewAccountOperationTrust();
		}
		/// <summary>
		/// Handles three cases. A trust not yet in the collection is appended. If an equal trust is
		/// present and marked Deleted, for example at index 2, its flag is cleared, the filter is
		/// reapplied and the method returns. If an equal trust is present and not deleted, the loop
		/// finds nothing and the duplicate message is shown.
		/// </summary>
		public void AddAccOperTrust(IDocument trust) {

			if (!AccoutnOperationTrusts.Contains(trust)) {
				AccoutnOperationTrusts.Add(trust);
				RaisePropertyChanged(() => AccoutnOperationTrusts);
			} else {
				for (int i = 0; i < AccoutnOperationTrusts.Count; i++) {
					if (AccoutnOperationTrusts[i].Equals(trust) && AccoutnOperationTrusts[i].Deleted) {
						AccoutnOperationTrusts[i].Deleted = false;
						// Assigning the filter again makes the default view re-evaluate it, so the
						// restored trust becomes visible.
						CollectionViewSource.GetDefaultView(this.AccoutnOperationTrusts).Filter = pr_deleteFileter;
						RaisePropertyChanged(() => AccoutnOperationTrusts);
						return;
					}
				}
				MessageBox.Show("Такая доверенность уже добавлена");
				RaisePropertyChanged(() => AccoutnOperationTrusts);
			}
		}
		private bool pr_canAddAccOperaTrust() {

			// Requires a legal agreement collection, a view model and an agreement whose ID is not
			// 0.
			return (AccoutnOperationTrusts != null && u_viewModel != null && Agree != null && Agree.ID != 0);
		}

		#endregion
		#region EditAccountOperationsTrustCommand

		private ICommand _EditAccountOperationsTrustCommand;

		/// <summary>
		/// Получить Комманду Редактирования EditAccountOperationsTrustCommand
		/// </summary>
		public ICommand EditAccountOperationsTrustCommand {
			get {
				if (_EditAccountOperationsTrustCommand == null) {
					_EditAccountOperationsTrustCommand = new RDelegateCommand(
						p => { pr_EditAccountOperationTrust(p); },
						p => { return pr_CanEditOperationTrusts(p); }
						);
				}

				return _EditAccountOperationsTrustCommand;
			}
		}

		private bool pr_CanEditOperationTrusts(Object obj) {

			return SelectedAccountOperationTrust != null;
		}
		/// <summary>
		/// Метод вызова активности LegalTrustEditActiviti в методе выполняется операция редактирования доверенности
		/// </summary>
		private void pr_EditAccountOperationTrust(Object obj) {
			// The as cast gives null when the selection is not an ILegalTrust, and EditLegalTrust
			// is then called with null.
			u_viewModel.EditLegalTrust(SelectedAccountOperationTrust as ILegalTrust);
		}

		/// <summary>
		/// Removes the current selection, not the returned trust, so the selection must still be
		/// the trust that was opened for editing. The edited trust is appended at the end and
		/// becomes the new selection.
		/// </summary>
		public void ChangeAfterEditLegalTRust(ILegalTrust legalTrust) {
			AccoutnOperationTrusts.Remove(SelectedAccountOperationTrust);
			AccoutnOperationTrusts.Add(legalTrust);
			SelectedAccountOperationTrust = legalTrust;
		}
		#endregion EditAccountOperationsTrustCommand

		#region Команда DeleteAccountOperationsTrustCommand

		private ICommand _deleteAccOperTrustCommand;

		/// <summary>
		/// Получить Комманду Удаления
		/// </summary>
		public ICommand DeleteAccountOperationsTrustCommand {
			get {
				if (_deleteAccOperTrustCommand == null) {
					_deleteAccOperTrustCommand = new RDelegateCommand(
						p => { pr_deleteAccOperTrust(); },
						p => { return pr_canDeleteAccOperTrust(); }
						);
				}

				return _deleteAccOperTrustCommand;
			}
		}

		/// <summary>
		/// Soft delete: the trust stays in the collection with Deleted set, and the filter hides it
		/// from the default view.
		/// </summary>
		private void pr_deleteAccOperTrust() {
			SelectedAccountOperationTrust.Deleted = true;
			CollectionViewSource.GetDefaultView(this.AccoutnOperationTrusts).Filter = pr_deleteFileter;
			RaisePropertyChanged(() => AccoutnOperationTrusts);
		}

		private bool pr_canDeleteAccOperTrust() {
			return SelectedAccountOperationTrust != null;
		}

		/// <summary>
		/// Items that are not ITrust are hidden as well, and so are trusts marked Deleted.
		/// </summary>
		private bool pr_deleteFileter(Object obj) {
			ITrust lTrust = obj as ITrust;

			if (lTrust != null) {
				return !lTrust.Deleted;
			}
			return false;
		}
		#endregion DeleteAccountOperationsTrustCommand

	}
}
