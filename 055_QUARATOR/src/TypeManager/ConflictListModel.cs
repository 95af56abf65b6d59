/*
 * Drives the window that lists loaded objects which clash with existing ones. The user marks
 * objects with Reload, ReName or Ignore; each command works on one RLoadedObject passed as its
 * parameter, or on the whole list when the parameter is not one. Ok becomes available once
 * RLoadList reports RedyForReload. Ok and Cancel set OK and close the window, which must be an
 * RMdiChild. LoadListView shows the list's SortedList through Filter, which hides objects that
 * need no saving while ShowNeedReload is on. Compare opens a modal window for the current pair of
 * loaded object and conflict member.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows;
using QUARATOR.Core;
using System.ComponentModel;
using System.Windows.Data;
using QUARATOR.Controls.Xaml.SpecialControls;
using QUARATOR.TypeManager.OperationInXML;
using QUARATOR.Business.TypeManager;
using QUARATOR.View.TypeManager;
using QUARATOR.ViewModel.TypeManager;
using QUARATOR.View.Core;
using QUARATOR.View.Core.Mdi;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.ReportGeneration.ReportEditor.Editor;
using QUARATOR.Reports;
using QUARATOR.TopologyTreeModel;
using QUARATOR.View.BankTopology;
using QUARATOR.ViewModel.BankTopology;


namespace QUARATOR.TypeManager
{
	public class ConflictListModel : ObservableObject
	{
		#region Свойства

		private RConflictMember _conflictMember;

		public RConflictMember SelectedConflictMember
		{
			get { return _conflictMember; }
			set { _conflictMember = value;}
		}

		private RLoadedObject _loadedObject;

		public RLoadedObject SelectedLoadedObject
		{
			get { return _loadedObject; }
			set 
			{ 
				_loadedObject = value;
				// Choosing another loaded object clears the member selection, so Compare cannot
				// pair a member with the wrong object.
				SelectedConflictMember = null;
			}
		}
		private RContentControl _window;

		public bool OK { get; private set; }

		private bool _showNeedReload;

		public bool ShowNeedReload
		{
			get { return _showNeedReload; }
			set 
			{
				_showNeedReload = value;
				NotifyPropertyChanged(()=> ShowNeedReload);
				// Refresh runs Filter again so the new flag takes effect; the getter creates the
				// view if needed, which requires a non-null load list.
				LoadListView.Refresh(); 
			}
		}



		private RLoadList _loadList;

		public RLoadList LoadList
		{
			get { return _loadList; }
			set { _loadList = value; }
		}

		private ICollectionView _loadListView;

		public ICollectionView LoadListView
		{
			get 
			{
				if (_loadListView == null)
				{
					// GetDefaultView returns the default view shared by every binding to
					// SortedList, so this filter applies to all of them.
					_loadListView = CollectionViewSource.GetDefaultView(_loadList.SortedList);
					_loadListView.Filter = new Predicate<object>(Filter);
				}
				return _loadListView; }
		}
		#endregion
		#region Конструкторы

		public ConflictListModel(RLoadList loadList, RContentControl window)
		
		{
			_window = window;			
			_loadList = loadList;
		}
		#endregion
		#region Каманды

		#region ReloadAllCommand

		private ICommand _reloadAllCommand;

		public ICommand ReloadAllCommand
		{
			get
			{
				if (_reloadAllCommand == null)
				{
					_reloadAllCommand = new RDelegateCommand(x => ReloadForAll(x), x => CanReload(x));
				}
				return _reloadAllCommand;
			}
		}

		private void ReloadForAll(object x)
		{
			// Any parameter that is not an RLoadedObject, null included, makes the command act on
			// the whole list.
			var loadedObject = x as RLoadedObject;
			if (loadedObject == null)
			{
				_loadList.SetReloadForAll();
				return;
			}
			SetReloadForAll(loadedObject);
		}
		

		/// <summary>
		/// Marks only this object, and only if it needs saving; its children are not touched.
		/// </summary>
		private void SetReloadForAll(RLoadedObject loadedObject)
		{
			if (loadedObject.NeedToSave)
			{
				loadedObject.Reload = true;
			}
				
		}

		/// <summary>
		/// A null or foreign parameter asks the whole list. For a single object, the command is
		/// enabled if the object or any of its children needs saving.
		/// </summary>
		private bool CanReload(object x)
		{
			var loadedObject = x as RLoadedObject;
			if (loadedObject == null)
			{
				return _loadList.NeedToSave;
			}
			bool result = false;
			if (loadedObject.NeedToSave)
			{
				result = true;
			}
			else
			{
				result = loadedObject.AnyChaildNeedToSave;
			}
			return result;
		}
		#endregion

		#region RenameAllCommand

		private ICommand _renameForAll;

		public ICommand RenameAllCommand
		{
			get
			{
				if (_renameForAll == null)
				{
					_renameForAll = new RDelegateCommand(x => RenameForAll(x), x => CanRename(x));
				}
				return _renameForAll;
			}
		}

		private void RenameForAll(object x)
		{
			var loadedObject = x as RLoadedObject;
			if (loadedObject == null)
			{
				_loadList.SetRenameForAll();
				return;
			}
			SetRenameForAll(loadedObject, 0);
		}
		

		private void SetRenameForAll(RLoadedObject loadedObject, int dep)
		{
			// Marks only the object passed in, and only when it needs saving.
			if (loadedObject.NeedToSave)
			{
				loadedObject.ReName = true;
			}
				
		}

		/// <summary>
		/// Unlike CanReload and CanIgnore, this does not look at children: an object that needs no
		/// saving itself disables Rename.
		/// </summary>
		private bool CanRename(object x)
		{
			var loadedObject = x as RLoadedObject;
			if (loadedObject == null)
			{
				return _loadList.NeedToSave;
			}
			bool result = false;
			if (loadedObject.NeedToSave)
			{
				result = true;
			}
			return result;
		}
		#endregion

		#region IgnoreAllCommandCommand

		private ICommand _ignoreForAllCommand;

        /// <summary>
        /// Получает команду
        /// </summary>
		public ICommand IgnoreAllCommandCommand
		{
			get
			{
				if (_ignoreForAllCommand == null)
				{
					_ignoreForAllCommand = new RDelegateCommand(x => IgnoreForAll(x), (x) => CanIgnore(x));
				}
				return _ignoreForAllCommand;
			}
        }

        /// <summary>
        /// The null parameter case walks the filtered view, so items hidden by ShowNeedReload are
        /// not marked; otherwise the given object and its children are marked.
        /// </summary>
        private void IgnoreForAll(object x)
		{
			var loadedObject = x as RLoadedObject;
			if (loadedObject == null)
			{
				// Walks the filtered view rather than the whole list, so objects hidden by
				// ShowNeedReload are not marked.
				foreach (var item in LoadListView)
				{
					var value = item as RLoadedObject;
					if (value.NeedToSave)
					{
						value.Ignore = true;
					}
				}
				return;
			}
			SetIgnoreForAll(loadedObject, 0);
		}
		

		/// <summary>
		/// Marks this object when it needs saving, then visits its ChaildLoadedObjects while the
		/// depth check allows it.
		/// </summary>
		private void SetIgnoreForAll(RLoadedObject loadedObject, int depth)
		{
			if (loadedObject.NeedToSave)
			{
				loadedObject.Ignore = true;
			}
			if (depth < 10)
			{
				foreach (var item in loadedObject.ChaildLoadedObjects)
				{
					SetIgnoreForAll(item, depth++);
				}
			}
		}

		/// <summary>
		/// Enabled for an object that needs saving itself or has a child that does; a parameter
		/// that is not an object falls back to the whole list.
		/// </summary>
		private bool CanIgnore(object x)
		{
			var loadedObject = x as RLoadedObject;
			if (loadedObject == null)
			{
				return _loadList.NeedToSave;
			}
			bool result = false;
			if (loadedObject.NeedToSave)
			{
				result = true;
			}
			else
			{
				result = loadedObject.AnyChaildNeedToSave;
			}
			return result;
		}
		#endregion

		#region OkCommand

		private ICommand _okCommand;

		public ICommand OkCommand
		{
			get
			{
				if (_okCommand == null)
				{
					_okCommand = new RDelegateCommand(() => Ok(), () => CanOk());
				}
				return _okCommand;
			}
		}

		/// <summary>
		/// OK is raised before the window closes so that listeners see the result; the cast throws
		/// if the window is not an RMdiChild.
		/// </summary>
		private void Ok()
		{
			OK = true;
			NotifyPropertyChanged(() => OK);
			((RMdiChild)_window).Close();
		}

		private bool CanOk()
		{
			// Ok stays disabled until the load list reports RedyForReload.
			return _loadList.RedyForReload;
		}
		#endregion

		#region CancelCommand

		private ICommand _cancelCommand;

		public ICommand CancelCommand
		{
			get
			{
				if (_cancelCommand == null)
				{
					_cancelCommand = new RDelegateCommand(() => Cancel(), () => CanCancel());
				}
				return _cancelCommand;
			}
		}

		private void Cancel()
		{
			// OK is set to false without a change notification; the window is cast to RMdiChild as
			// in Ok.
			OK = false;
			((RMdiChild)_window).Close();
		}

		private bool CanCancel()
		{
			return true;
		}
		#endregion

		#region CompareCommand

		private ICommand _compareCommand;

		public ICommand CompareCommand
		{
			get
			{
				if (_compareCommand == null)
				{
					_compareCommand = new RDelegateCommand(x => Compare(x), x => CanCompare(x));
				}
				return _compareCommand;
			}
		}

		/// <summary>
		/// A null parameter asks for the side-by-side editor view, which is not offered for
		/// constants. Any non-null parameter asks for the property-difference view, which is
		/// offered for every type. Both need a loaded object and a conflict member selected.
		/// </summary>
		private bool CanCompare(object x)
		{
			if (x == null)
			{
				return SelectedConflictMember != null && SelectedLoadedObject != null && SelectedLoadedObject.ObjectType != LoadedObjectsType.Constant;
			}
			return SelectedConflictMember != null && SelectedLoadedObject != null;

		}

		private void Compare(object x)
		{
			// A topmost, auto-sized window; ShowDialog below blocks until the user closes it.
			var window = new Window();
			window.Topmost = true;
			window.SizeToContent = SizeToContent.WidthAndHeight;
			if (x == null)
			{
				var view = new RTwoObjectView();
				window.Content = view;
				// A type not listed here leaves both halves of the view empty.
				switch (SelectedLoadedObject.ObjectType)
				{
					case LoadedObjectsType.Operation:
						createOperation(view);
						break;
					case LoadedObjectsType.Report:
						createReport(view);
						break;
					case LoadedObjectsType.Phase:
						createPhase(view);
						break;
				}
			}
			else
			{
				var view = new RComparePropertyControl();
				// Shows the difference already stored on the member instead of building editors.
				view.CompareResalt = SelectedConflictMember.Difference;
				window.Content = view;
			}
			window.ShowDialog();
		}

		/// <summary>
		/// Both sides are read-only editors, with the loaded object on the left and the existing
		/// conflicting object on the right. SelectedLoadedObject must be an RLoadedOperation, or
		/// the property read on the null cast result throws.
		/// </summary>
		private void createOperation(RTwoObjectView rTwoObjectView)
		{
			rTwoObjectView.First.Content = new TypicalOperationEditorWindow();
			var f = (SelectedLoadedObject as RLoadedOperation).TypicalOperation;
			rTwoObjectView.First.DataContext = new TypicalOperationEditorViewModel(null, f, ViewModel.Core.ViewModelEditMode.ReadOnly);

			rTwoObjectView.Second.Content = new TypicalOperationEditorWindow();
			var s = SelectedConflictMember.ConflictObject as RTypicalOperation;
			rTwoObjectView.Second.DataContext = new TypicalOperationEditorViewModel(null, s, ViewModel.Core.ViewModelEditMode.ReadOnly);

		}

		private void createReport(RTwoObjectView rTwoObjectView)
		{
			rTwoObjectView.First.Content = new EditorView();
			// SelectedLoadedObject must be an RLoadedReport. Unlike the operation and phase views,
			// these editors are created without a read-only mode argument.
			var r = (SelectedLoadedObject as RLoadedReport).Report;

			rTwoObjectView.First.DataContext = new ReporEditorViewModel(null, r);

			rTwoObjectView.Second.Content = new EditorView();
			var s = SelectedConflictMember.ConflictObject as CydaLixReport;

			rTwoObjectView.Second.DataContext = new ReporEditorViewModel(null, s);
		}


		private void createPhase(RTwoObjectView rTwoObjectView)
		{
			rTwoObjectView.First.Content = new TypicalPhaseEditorWindow();
			// SelectedLoadedObject must be an RLoadedPhase; both editors open read-only.
			var r = (SelectedLoadedObject as RLoadedPhase).TypicalPhase;

			rTwoObjectView.First.DataContext = new TypicalPhaseEditorViewModel(null, r, ViewModel.Core.ViewModelEditMode.ReadOnly);

			rTwoObjectView.Second.Content = new TypicalPhaseEditorWindow();
			var s = SelectedConflictMember.ConflictObject as RTypicalPhase;

			rTwoObjectView.Second.DataContext = new TypicalPhaseEditorViewModel(null, s, ViewModel.Core.ViewModelEditMode.ReadOnly);
		}

		#endregion

		/// <summary>
		/// Example: with ShowNeedReload on, an object whose NeedToSave is false is hidden. With the
		/// flag off, or for items that are not RLoadedObject, the item is always shown.
		/// </summary>
		public bool Filter(object obj)
		{
			var loadedObject =  obj as RLoadedObject;
			if (loadedObject != null && ShowNeedReload && !loadedObject.NeedToSave)
			{
				return false;
			}
			return true;
		}
		#endregion
	}
}
