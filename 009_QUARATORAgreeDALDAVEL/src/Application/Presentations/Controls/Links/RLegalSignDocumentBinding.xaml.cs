/*
 * Shows the legal sign documents of a legal agreement and lets the user add them or mark them
 * deleted. Setting Agree stores the agreement and announces LegalSignDocuments once. Setting
 * ParentActivity creates the nested view model once. The add command has the view model start bank
 * operation 1812 for the current Owner. When that operation terminates, the returned ID becomes an
 * RLegalSignDocument, which is passed through a dispatcher synchronization context into
 * AddLegalSignDoc. Deletion only sets Deleted and reapplies a filter on the default collection
 * view, so the item stays in the collection but is hidden.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Agree.LegalAgree;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Core;
using QUARATOR.Business.Legal;
using QUARATOR.Common;
using QUARATOR.Controls;
using QUARATOR.Core;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Agree.DALDAVEL.Application.Presentations.Controls.Links
{
	public partial class RLegalSignDocumentBinding : RObservableContentControl
	{
		public RLegalSignDocumentBinding()
        {
            InitializeComponent();
            // Bindings inside _innerGrid resolve against this control's own properties, such as
            // LegalSignDocuments, SelectedLegalSignDoc and ExternalObjects.
            _innerGrid.DataContext = this;
		}

		#region Agree

		/// <summary>
		/// Written by the Agree coerce callback; LegalSignDocuments reads this field instead of the
		/// dependency property.
		/// </summary>
		private RBaseAgree u_agree;

		/// <summary>
		/// Uses the parent activity to launch bank operations and hands their results back to the
		/// owning control.
		/// </summary>
		private class _internalViewModel : RBaseViewModel
		{
			private RLegalSignDocumentBinding u_control;
			private DispatcherSynchronizationContext u_syncContext;
			private SendOrPostCallback cal_Delegate;

			public _internalViewModel(IActivity activity, RLegalSignDocumentBinding control) : base(activity)
			{
				u_control = control;
				this.cal_Delegate = new SendOrPostCallback(this.pr_UpdateLegalSignDocumentsCol);
				// Created while constructing the view model, so it targets the dispatcher of the
				// thread that set ParentActivity.
				this.u_syncContext = new DispatcherSynchronizationContext();
			}


			public void AddNewLegalSignDocument()
			{
				RNamedNullableValueList arguments;
				try
				{
					arguments = new RNamedNullableValueList();
					arguments.Add(new RNamedNullableValue("SelectObject", new NumberWrapper(1)));
					// Owner must already be set; if it is null the resulting exception is caught
					// below and shown in a message box.
					arguments.Add(new RNamedNullableValue("Владелец", new NumberWrapper(u_control.Owner.ID)));
					arguments.Add(new RNamedNullableValue("ТипВладельца", new NumberWrapper(u_control.Owner.TypeID)));
					arguments.Add(new RNamedNullableValue("Статус", new NumberWrapper(1)));
					// opActiviti_Terminated is subscribed here and removes itself once the
					// operation ends.
					base.OperationEngineHelper.StartBankOperation(1812, (INamedNullableValueList) arguments, new TerminateEventHandler(this.opActiviti_Terminated));
				}
				catch (RGeneralException generalException)
				{
					MessageBox.Show(generalException.Message);
				}
				catch (Exception exception)
				{
					MessageBox.Show(exception.Message);
				}
			}

			protected virtual void opActiviti_Terminated(IActivity sender)
			{
				try
				{
					IBankOperationResult outRWSESSIONOBJECTTYPE = sender.Result.ResultObject as IBankOperationResult;
					if (outRWSESSIONOBJECTTYPE != null)
					{
						// The operation's Value is unboxed as the decimal ID of the new document.
						decimal documentId = (decimal)(outRWSESSIONOBJECTTYPE.Value ?? ((object)0));
						RLegalSignDocument legalSignDocument = new RLegalSignDocument(documentId);
						// Send blocks until pr_UpdateLegalSignDocumentsCol has run on the
						// dispatcher thread, so the collection is only touched there.
						u_syncContext.Send(cal_Delegate, legalSignDocument);
					}
				}
				catch (Exception) { }

				// Runs even after a failure, so a finished operation never keeps a reference to
				// this view model.
				sender.Terminated -= new TerminateEventHandler(this.opActiviti_Terminated);
			}

			private void pr_UpdateLegalSignDocumentsCol(object state)
			{
				RLegalSignDocument legalSignDocument = state as RLegalSignDocument;
				if (legalSignDocument != null)
				{
					u_control.AddLegalSignDoc(legalSignDocument);
				}
			}
		}

		private _internalViewModel u_viewModel;
		/// <summary>
		/// Makes pr_initialiseLinks announce LegalSignDocuments only for the first non-null
		/// agreement; later agreements still replace u_agree but raise nothing.
		/// </summary>
		private bool b_linkAreInitialies;

		public static readonly DependencyProperty AgreeProperty;
		public static readonly DependencyProperty OwnerProperty;
		public static readonly DependencyProperty ParentActivityProperty;

		private RLegalSignDocument u_selectedLegalSignDoc;
		private ObservableCollection<object> col_externalObjects;
		private ICommand _addLegalSignDocCommand;
		private ICommand _deleteLegalSignDocCommand;

        static RLegalSignDocumentBinding()
		{
			FrameworkPropertyMetadata AgreePropertyMetadata = new FrameworkPropertyMetadata();
			// The coerce callback works as a set hook: it runs on each assignment and returns the
			// value unchanged.
			AgreePropertyMetadata.CoerceValueCallback = new CoerceValueCallback(RLegalSignDocumentBinding.pr_AgreeSet);
			RLegalSignDocumentBinding.AgreeProperty = DependencyProperty.Register("Agree", typeof(RBaseAgree), typeof(RLegalSignDocumentBinding), AgreePropertyMetadata);

			FrameworkPropertyMetadata ParentActivityPropertyMetadata = new FrameworkPropertyMetadata();
			ParentActivityPropertyMetadata.CoerceValueCallback = new CoerceValueCallback(RLegalSignDocumentBinding.pr_ParentActivitySet);
			RLegalSignDocumentBinding.ParentActivityProperty = DependencyProperty.Register("ParentActivity", typeof(IActivity), typeof(RLegalSignDocumentBinding), ParentActivityPropertyMetadata);

			FrameworkPropertyMetadata OwnerPropertyMetadata = new FrameworkPropertyMetadata();
			// Owner has no callback; it is read only when a document is added.
			RLegalSignDocumentBinding.OwnerProperty = DependencyProperty.Register("Owner", typeof(IObject), typeof(RLegalSignDocumentBinding), OwnerPropertyMetadata);
        }

		public RBaseAgree Agree
		{
            get { return (RBaseAgree)this.GetValue(AgreeProperty); }
			set { this.SetValue(AgreeProperty, value); }
		}

		/// <summary>
		/// A null or non-RBaseAgree value is passed through but leaves u_agree unchanged.
		/// </summary>
		private static object pr_AgreeSet(DependencyObject d, object value)
		{
			RLegalSignDocumentBinding cont = d as RLegalSignDocumentBinding;
			if (cont != null)
			{
				RBaseAgree agree = value as RBaseAgree;
				if (agree != null)
				{
					cont.u_agree = agree;
					cont.pr_initialiseLinks();
				}
			}
			return value;
		}

		public IObject Owner
        {
			get { return (IObject)this.GetValue(OwnerProperty); }
			set { this.SetValue(RLegalSignDocumentBinding.OwnerProperty, value); }
        }

		public IActivity ParentActivity
		{
			get { return (IActivity)this.GetValue(RLegalSignDocumentBinding.ParentActivityProperty); }
			set { this.SetValue(RLegalSignDocumentBinding.ParentActivityProperty, value); }
		}

		private static object pr_ParentActivitySet(DependencyObject d, object value)
		{
			RLegalSignDocumentBinding cont = d as RLegalSignDocumentBinding;
			if (cont != null)
			{
				IActivity activity = value as IActivity;
				if (activity != null)
				{
					// Only the first non-null activity creates the view model; later activities
					// are ignored.
					if (cont.u_viewModel == null)
						cont.u_viewModel = new _internalViewModel(activity, cont);
				}
			}
			return value;
		}

		#endregion

		public RLegalSignDocument SelectedLegalSignDoc
		{
            get
            {
                return u_selectedLegalSignDoc;
            }
            set
            {
                u_selectedLegalSignDoc = value;
                this.RaisePropertyChanged(() => this.SelectedLegalSignDoc);
            }
        }

		/// <summary>
		/// Null unless the agreement is an RLegalAgreeBase, which in turn disables the add command.
		/// </summary>
		public RLegalSigDocumentsCollection LegalSignDocuments
		{
			get
			{
				if (u_agree != null)
				{
					RLegalAgreeBase legAgree = this.u_agree as RLegalAgreeBase;

					if (legAgree != null)
						return legAgree.LegalSignDocuments;
				}

				return null;
			}
		}

		public ObservableCollection<object> ExternalObjects
		{
			get
			{
				// Built lazily once: F8 adds a document and F9 deletes the selected one.
				if (this.col_externalObjects == null)
				{
					this.col_externalObjects = new ObservableCollection<object>();

					this.col_externalObjects.Add(new RViewModelMenuItem()
					{
						Icon = Images.Plus32X32BitmapImage,
						ToolTip = "Добавить",
						ItemCommand = AddLegalSignDocCommand,
						HotKeyText = "F8",
						Gesture = new KeyGesture(Key.F8)
					});

					this.col_externalObjects.Add(new RViewModelMenuItem()
					{
						Icon = Images.Delete32X32BitmapImage,
						ToolTip = "Удалить",
						ItemCommand = DeleteLegalSignDocCommand,
						HotKeyText = "F9",
						Gesture = new KeyGesture(Key.F9)
					});
				}

				return this.col_externalObjects;
			}
		}

		private void pr_initialiseLinks()
		{
			if (b_linkAreInitialies == false && u_agree != null)
			{
				RaisePropertyChanged(() => LegalSignDocuments);
				b_linkAreInitialies = true;
			}
		}

		#region AddLegalSignDocCommand

		public ICommand AddLegalSignDocCommand
		{
			get
			{
				if (_addLegalSignDocCommand == null)
				{
					_addLegalSignDocCommand = new RDelegateCommand((p) => { pr_addLegalSignDoc(); }, (p) => { return pr_canAddLegalSignDoc(); });
				}

				return _addLegalSignDocCommand;
			}
		}

		private void pr_addLegalSignDoc()
		{
			u_viewModel.AddNewLegalSignDocument();
        }

		/// <summary>
		/// Contains relies on the collection's equality. If document 42 was deleted and 42 comes
		/// back, its Deleted flag is cleared instead of adding a duplicate. A live duplicate only
		/// produces a message.
		/// </summary>
		public void AddLegalSignDoc(RLegalSignDocument officer)
		{
			if (!LegalSignDocuments.Contains(officer))
			{
				LegalSignDocuments.Add(officer);
				this.RaisePropertyChanged(() => this.LegalSignDocuments);
			}
			else
			{
				for (int i = 0; i < LegalSignDocuments.Count; i++)
				{
					if (LegalSignDocuments[i].Equals(officer) && LegalSignDocuments[i].Deleted)
					{
						LegalSignDocuments[i].Deleted = false;
						// Reassigning Filter makes the view re-evaluate, so the restored item
						// becomes visible again.
						CollectionViewSource.GetDefaultView(this.LegalSignDocuments).Filter = new Predicate<object>(this.pr_deleteFileter);
						this.RaisePropertyChanged(() => this.LegalSignDocuments);
						return;
					}
				}

				MessageBox.Show("Такая карточка уже добавлена");
			}
		}

		private bool pr_canAddLegalSignDoc()
		{
			// Both are needed: the view model starts the operation, and its result is written into
			// LegalSignDocuments.
			return this.LegalSignDocuments != null && this.u_viewModel != null;
		}

		#endregion

		#region DeleteLegalSignDocCommand

		public ICommand DeleteLegalSignDocCommand
		{
			get
			{
				if (_deleteLegalSignDocCommand == null)
				{
					_deleteLegalSignDocCommand = new RDelegateCommand((p) => { pr_deleteLegalSignDoc(); }, (p) => { return pr_canDeleteLegalSignDoc(); });
				}

				return _deleteLegalSignDocCommand;
			}
		}

		private void pr_deleteLegalSignDoc()
        {
            // Soft delete: the item stays in the collection and is hidden by pr_deleteFileter.
            SelectedLegalSignDoc.Deleted = true;
            // Reassigning the filter refreshes the default view so the newly deleted item drops
            // out.
            CollectionViewSource.GetDefaultView(this.LegalSignDocuments).Filter = new Predicate<object>(this.pr_deleteFileter);
            this.RaisePropertyChanged(() => this.LegalSignDocuments);
        }

		private bool pr_canDeleteLegalSignDoc()
		{
			return this.SelectedLegalSignDoc != null;
        }

		#endregion

		#region Закадровое

		/// <summary>
		/// Keeps only RLegalSignDocument items that are not deleted; items of any other type are
		/// hidden.
		/// </summary>
		private bool pr_deleteFileter(object obj)
		{
			RLegalSignDocument u_signDoc = obj as RLegalSignDocument;
			if (u_signDoc != null)
				return u_signDoc.Deleted == false;
			else
				return false;
		}

		#endregion
	}
}
