/*
 * Backs a data grid over a query collection. It adds a toolbar button that shows the executed SQL,
 * and it builds a context menu from up to three sections chosen by ShowMetaDataMenu: constructor
 * operations, business-object transitions and report transitions. Constructor items are loaded
 * from the database once per base type id into a static cache that metadata events clear, and each
 * instance keeps its own wrapped copy. Item parameters pass through the converter and start either
 * a typical operation or a named constructor transition. On OK, SetOutputParams copies the first
 * selected row's id, type and extra parameters into the outputs, and a failed parameter write
 * keeps the form open.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Input;
using System.Windows.Threading;

using QUARATOR.Activity.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Collection;
using QUARATOR.Collection.Builder;
using QUARATOR.Common;
using QUARATOR.Controls;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.CoreActivities.SqlEditor;
using QUARATOR.Interfaces.WPF.Documents;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Converter;

namespace QUARATOR.CoreActivities.DataGrid
{
	public class DataGridViewModel : DataGridViewModelBase, IDataGridViewModel
	{
		private ObservableCollection<IViewModelMenuItem> m_ConstructorMenuItems = null;
		private ConstructorTransitionCommandParameterConverterMulti m_ConstructorParameterConverter;

		private RDelegateCommand m_ShowSqlQueryCommand = null;
		/// <summary>
		/// Reset at the start of SetOutputParams and set only when an extra-parameter lookup or
		/// write fails; OnOkCommand reads it to skip the base OK.
		/// </summary>
		private bool m_OutputParamsFailed = false;

		/// <summary>
		/// Shared by every instance and guarded by locking the dictionary itself. The key is the
		/// collection's base type id, or 0 when there is no collection, and OnEvent clears it on
		/// metadata events.
		/// </summary>
		static Dictionary<decimal, RMenuItems> g_CachedConstructorMenuItems = new Dictionary<decimal, RMenuItems>();

		private BoolWrapper m_SelectObjecType;
		public BoolWrapper SelectObject
        {
			get { return m_SelectObjecType; }
            set
            {
				m_SelectObjecType = value;
			}
        }

		private BoolWrapper m_ForTestObjecType;
		public BoolWrapper ForTestObject
		{
			get { return m_ForTestObjecType; }
			set
			{
				m_ForTestObjecType = value;
			}
		}

		private NumberWrapper m_TypeSelectedObject;
		public NumberWrapper TypeSelectedObject
        {
            get
            {
				return m_TypeSelectedObject;
            }
            set
            {
				m_TypeSelectedObject = value;
			}
        }

		private NumberWrapper m_IdSelectedObject;
		public NumberWrapper IdSelectedObject
		{
			get
			{
				return m_IdSelectedObject;
			}
			set
			{
				m_IdSelectedObject = value;
			}
		}

		private StringWrapper m_DopParamsSelectedObject;
		public StringWrapper DopParamsSelectedObject
        {
            get
            {
				return m_DopParamsSelectedObject;
            }
            set
            {
				m_DopParamsSelectedObject = value;
			}
        }

		/// <summary>
		/// By default all three context-menu sections are on; VirtGetContextMenuItems tests each
		/// bit separately.
		/// </summary>
		private RShowMenuFlags _showMetaDataMenu = RShowMenuFlags.ShowConstructor | RShowMenuFlags.ShowSelectedObjectsMenu | RShowMenuFlags.ShowReportMenu;
		public RShowMenuFlags ShowMetaDataMenu
		{
			get { return _showMetaDataMenu; }
			set
			{
				_showMetaDataMenu = value;
			}
		}

		public DataGridViewModel(IActivity activity, CYDALIXCollection sqlCollection, CydaLixReport report)
			: base(activity, sqlCollection, report)
		{
			m_ConstructorParameterConverter = new ConstructorTransitionCommandParameterConverterMulti();
		}


		public ICommand Report2OperationTransitionCommand
		{
			get
			{
				return ReportTransitionService.Report2OperationTransitionCommand;
			}
		}

		public ICommand Report2OperationTransitionToolbarCommand
		{
			get
			{
				return ReportTransitionService.Report2OperationTransitionToolbarCommand;
			}
		}

		public ICommand Report2ReportTransitionCommand
		{
			get
			{
				return ReportTransitionService.Report2ReportTransitionCommand;
			}
		}

		public ICommand Report2ReportTransitionToolbarCommand
		{
			get
			{
				return ReportTransitionService.Report2ReportTransitionToolbarCommand;
			}
		}


		public ICommand ShowSqlQueryCommand
		{
			get
			{
				// Created on first access; OnClose sets the field to null, so a later access
				// builds a new command.
				return m_ShowSqlQueryCommand ??
						(m_ShowSqlQueryCommand = new RDelegateCommand(() => ShowSqlQuery(), () => { return CanShowSqlQuery(); }));
			}
		}

		private void ShowSqlQuery()
		{
			String QueryText = String.Empty;
			// A conditional-block parse failure does not stop the editor from opening; the error
			// text is shown in place of the query.
			try
			{
				QueryText = SqlCollection.GetQueryText(true);
			}
			catch (IfElseConditionBlockParseException e)
			{
				QueryText = String.Format("Oшибка разбора условной компиляции {0} ", e.Message);
			}

			SqlEditorActivity editor = new SqlEditorActivity(ScriptState);
			ActivityParameters param = new ActivityParameters();
			param.Add(new RNamedNullableValue("SqlQuery", new StringWrapper(QueryText)));
			editor.Start(param);
		}

		private bool CanShowSqlQuery()
		{
			return SqlCollection != null;
		}


		protected override ObservableCollection<object> VirtGetToolBarItems()
		{
			ObservableCollection<object> result = base.VirtGetToolBarItems();
			// The SQL button appears only in test mode or when the RAW_REQ transition can be
			// executed.
			if (ForTest || CanExecuteThis(TransitionSystemName.RAW_REQ))
			{
				result.Add(new RViewModelMenuItem() { Icon = Images.SQL32X32BitmapImage, IconName = "SQL_16X16", ToolTip = "Показать выполненный запрос", ItemCommand = ShowSqlQueryCommand });
			}
			return result;
		}
		protected override void OnEvent(Core.Event.IEvent e)
		{
			base.OnEvent(e);
			// Only the shared cache is cleared here. An instance's already built
			// m_ConstructorMenuItems stays until OnClose, so other grids reload from the database
			// on their next build.
			if (e.MetadataEvent)
			{
				lock (g_CachedConstructorMenuItems)
				{
					g_CachedConstructorMenuItems.Clear();
				}				
			}
		}

		/// <summary>
		/// The menu is rebuilt on every call, in the order constructor, business-object
		/// transitions, report transitions, and each non-empty section is preceded by a separator.
		/// For example, with the constructor and report flags set and 2 and 3 items, the menu has
		/// separator, 2 items, separator, 3 items: 7 entries.
		/// </summary>
		protected override ObservableCollection<object> VirtGetContextMenuItems()
		{
			m_ContextMenuItems = new ObservableCollection<object>();
			m_bRebuildMenu = true;
			ObservableCollection<object> constructorMenu = new ObservableCollection<object>(); ;
			ObservableCollection<IViewModelMenuItem> items;
			if (ShowMetaDataMenu.BitGet(RShowMenuFlags.ShowConstructor))
			{
				items = GetConstructorContextMenuItems();
				
				if (items != null && items.Count > 0)
				{
					constructorMenu.Add(RViewModelSeparator.Empty);
					foreach (var menuItem in items)
					{
						constructorMenu.Add(menuItem);
					}
				}
			}

			if (ShowMetaDataMenu.BitGet(RShowMenuFlags.ShowSelectedObjectsMenu))
			{
				items = GetBusinessObjectTransitionsContextMenuItems();
				if (items != null && items.Count > 0)
				{
					constructorMenu.Add(RViewModelSeparator.Empty);
					foreach (var menuItem in items)
					{
						constructorMenu.Add(menuItem);
					}
				}
			}

			if (ShowMetaDataMenu.BitGet(RShowMenuFlags.ShowReportMenu))
			{
				items = GetReportTransitionsContextMenuItems(Report, SelectedItems, SqlCollection.Parameters);
				if (items != null && items.Count > 0)
				{
					constructorMenu.Add(RViewModelSeparator.Empty);
					foreach (var menuItem in items)
					{
						constructorMenu.Add(menuItem);
					}
				}
			}
			m_bRebuildMenu = false;
			if (constructorMenu != null)
			{
				foreach (var menuItem in constructorMenu) m_ContextMenuItems.Add(menuItem);
			}
			m_bRebuildMenu = false;
			return m_ContextMenuItems;
		}

		/// <summary>
		/// Uses double-checked locking: a lock-free read first, then a re-read under SyncObject, so
		/// concurrent callers build the list only once. The items are wrapped under a single "Общие
		/// операции" parent, and the result is an empty list when nothing was loaded.
		/// </summary>
		protected ObservableCollection<IViewModelMenuItem> GetConstructorContextMenuItems()
		{
			ObservableCollection<IViewModelMenuItem> result = m_ConstructorMenuItems;
			if (result == null)
			{
				lock (SyncObject)
				{
					result = m_ConstructorMenuItems;
					if (result == null)
					{
						RMenuItems items;
						lock (g_CachedConstructorMenuItems)
						{
							// With no collection the key is 0; LoadConstrucrorlMenuItems returns
							// an empty set for 0, and that empty set is cached as well.
							decimal baseTypeId = SqlCollection != null ? SqlCollection.BaseTypeID : 0;
							if (!g_CachedConstructorMenuItems.TryGetValue(baseTypeId, out items))
							{
								items = LoadConstrucrorlMenuItems();
								// The lookup and Add happen under the same lock, so two threads
								// cannot add the same key.
								g_CachedConstructorMenuItems.Add(baseTypeId, items);
							}
						}
						result = new ObservableCollection<IViewModelMenuItem>();
						if (items.Count > 0)
						{
							RViewModelMenuItem itemSectionStatus = new RViewModelMenuItem();
							itemSectionStatus.Header = "Общие операции";
							// Each child item's command is ConstructorTransitionCommand; its
							// parameter is later decoded by the converter.
							itemSectionStatus.ChildrenItems = items.GetViewModelCollection(ConstructorTransitionCommand);
							result.Add(itemSectionStatus);
						}
						m_ConstructorMenuItems = result;
					}
				}
			}

			return result;
		}

		private RMenuItems LoadConstrucrorlMenuItems()
		{
			RMenuItems items = new RMenuItems();
			// Base type ids 3 and 0 skip the query and yield an empty item set.
			if (SqlCollection != null && SqlCollection.BaseTypeID != 3 && SqlCollection.BaseTypeID != 0)
			{
				using (var provider = REnvironment.Current.SaveProviderPool.GetProvider())
				{
					string sql = @"select N13ITID,N13ORDN,N13HKEY,N13PRID,N13OPTP,N13NAME,N13MNTP,N13PICT,N13TIPS,N13PARM,N13FLAG,N13MNMD,N13LEVL,N13NIMG,N13ENAB,N13PRFL from table (STATE_MACHINE.GetConstructorMenu(:baseType))";
					RBaseCommand command = new RBaseCommand(sql);
					command.Parameters.Add("baseType", SqlCollection.BaseTypeID);
					using (var reader = provider.ExecuteReader(command.SQL, command.Parameters))
					{
						items = RMenuItems.Load(reader);
					}
				}
			}

			return items;
		}

		/// <summary>
		/// Searches constructor items first, then business-object transitions, then report
		/// transitions, and the first match wins. The item's command is invoked directly; for
		/// constructor items, ExecuteConstructorTransition still checks the parameter itself.
		/// </summary>
		public override void TryRunCommandByHotKey(String hotKey)
		{
			ObservableCollection<IViewModelMenuItem> items = GetConstructorContextMenuItems();
			IViewModelMenuItem itemByHotKey = CommonExt.FindByHotKey(items, hotKey);
			if (itemByHotKey == null)
			{
				items = GetBusinessObjectTransitionsContextMenuItems();
				itemByHotKey = CommonExt.FindByHotKey(items, hotKey);
			}
			if (itemByHotKey == null)
			{
				items = GetReportTransitionsContextMenuItems(Report, SelectedItems, SqlCollection.Parameters);
				itemByHotKey = CommonExt.FindByHotKey(items, hotKey);
			}

			if (itemByHotKey != null)
				itemByHotKey.ItemCommand.Execute(itemByHotKey.ItemCommandParameter);
		}

		/// <summary>
		/// This overload passes null instead of the collection's parameters.
		/// </summary>
		protected ObservableCollection<IViewModelMenuItem> GetReportTransitionsContextMenuItems()
		{
			return GetReportTransitionsContextMenuItems(Report, SelectedItems, null);
		}

		public ICommand ConstructorTransitionCommand
		{
			get
			{
				return m_ConstructorTransitionCommand ??
						(m_ConstructorTransitionCommand = new RDelegateCommand(p => ExecuteConstructorTransition(p), p => CanExecuteConstructorTransition(p)));
			}
		}

		RDelegateCommand m_ConstructorTransitionCommand = null;

		/// <summary>
		/// A command is executable exactly when the converter produces a parameter. After OnClose
		/// the converter is null, so this returns false.
		/// </summary>
		protected bool CanExecuteConstructorTransition(Object parameter)
		{
			ConstructorTransitionCommandParameter p = null;

			if (m_ConstructorParameterConverter != null)
			{
				p = m_ConstructorParameterConverter.Convert(new [] {parameter}, typeof(ConstructorTransitionCommandParameter), null, System.Globalization.CultureInfo.CurrentCulture) as ConstructorTransitionCommandParameter;
			}

			return p != null;
		}

		/// <summary>
		/// The converter turns "TypeID;Name" into a transition and a single number into a typical
		/// operation. For example, "1205;CLOSE" gives TypeID 1205 and TransitionName "CLOSE" and
		/// goes to ExecuteConstructorTransition, while "77" gives TypicalOperationID 77 and starts
		/// that operation. Every exception, including failed number conversions, is reported
		/// through ShowErrors instead of being thrown.
		/// </summary>
		protected void ExecuteConstructorTransition(Object parameter)
		{
			try
			{
				if (CanExecuteConstructorTransition(parameter))
				{
					ConstructorTransitionCommandParameter p = m_ConstructorParameterConverter.Convert(new [] {parameter}, typeof(ConstructorTransitionCommandParameter), null, CultureInfo.CurrentCulture) as ConstructorTransitionCommandParameter;

					if (p.TypicalOperationID != null)
					{
						ITypicalOperation operation = RTypicalOperation.GetOperation(p.TypicalOperationID.Value);
						RNamedNullableValueList parameters = new RNamedNullableValueList();
						// Derived classes add their extra parameters here before the operation
						// starts.
						VirtOnBeforeStartingOperation(operation, parameters);
						OperationEngineHelper.StartBankOperation(operation, parameters);
					}
					else
					{
						OperationEngineHelper.ExecuteConstructorTransition(p.TypeID, p.TransitionName);
					}
				}
			}
			catch (Exception e)
			{
				ShowErrors(e);
			}
		}

		public ICommand RefreshCommand
		{
			get
			{
				return m_RefreshCommand ??
						(m_RefreshCommand = new RDelegateCommand(p => Refresh(p), p => CanExecuteRefresh(p)));
			}
		}

		RDelegateCommand m_RefreshCommand = null;

		protected bool CanExecuteRefresh(Object parameter)
		{
			return SqlCollection != null;
		}

		/// <summary>
		/// Re-runs the query with the current parameter values; ClearFilterAndRun resets the
		/// parameters before filling.
		/// </summary>
		protected void Refresh(Object parameter)
		{
           SqlCollection.Fill();
		}

		public ICommand ClearFilterAndRunCommand
		{
			get
			{
				return m_ClearFilterAndRunCommand ??
						(m_ClearFilterAndRunCommand = new RDelegateCommand(p => ClearFilterAndRun(p), p => CanExecuteClearFilterAndRun(p)));
			}
		}

		RDelegateCommand m_ClearFilterAndRunCommand = null;

		protected bool CanExecuteClearFilterAndRun(Object parameter)
		{
			return SqlCollection != null;
		}

		protected void ClearFilterAndRun(Object parameter)
		{
			SqlCollection.Parameters.Reset(false);
			SqlCollection.Fill();
		}

        protected override void OnOkCommand(object param)
        {
            OnOkCommand();
        }

        /// <summary>
        /// SetOutputParams must run first. If an extra-parameter write failed, the form stays open
        /// because the base OK is skipped. Otherwise USER_CANCEL is removed from the script's
        /// errors, so the step counts as a normal exit.
        /// </summary>
        protected override void OnOkCommand()
        {
            SetOutputParams();
            if (m_OutputParamsFailed) return;
			//Удачный выход нормальный. 
			if (ScriptState != null)
			(ScriptState.ErrorCollection as RErrorCollection).Remove(Common.RError.USER_CANCEL);
            base.OnOkCommand();
        }

        /// <summary>
        /// OK is enabled only in selection mode (SelectObject true), with at least one selected row
        /// and a collection present.
        /// </summary>
        protected override bool OnCanOkCommand()
        {
            if (SelectedItems != null && SelectObject != null && SelectObject.Value == true && SelectedItems.Count >0)
				return SqlCollection != null;
			else
				return false;
		}

        protected override bool OnCanOkCommand(object param)
        {
            return OnCanOkCommand();
        }

        protected override void OnClose()
		{
			// When not in selection mode, USER_CANCEL is also removed on close. After that, the
			// commands, the menu copy and the converter are dropped; the commands are rebuilt
			// lazily, but the converter is not, so constructor transitions stay disabled.
			if ((SelectObject == null || SelectObject.Value == false) && ScriptState !=null)
			{
				//Если нет команды ОК. Это значит что была выполнена команда отмены.
				//Форма пользователем закрыта не корректно. Не выбытом объекта в реесторе в върсии 3.0
				(ScriptState.ErrorCollection as RErrorCollection).Remove(Common.RError.USER_CANCEL);
			}
			
			m_ConstructorTransitionCommand = null;
			m_ShowSqlQueryCommand = null;
			m_ConstructorMenuItems = null;
			m_ConstructorParameterConverter = null;
			base.OnClose();
		}

		/// <summary>
		/// Reads only the first selected row. Id and type cells are parsed as double with the
		/// current culture and stored as decimal, so "12345" becomes 12345. A parse failure shows
		/// an error but does not set m_OutputParamsFailed.
		/// </summary>
		public void SetOutputParams()
		{
			m_OutputParamsFailed = false;
			if (SelectedItems != null && SqlCollection != null && SelectedItems.Count > 0)
			{
				if (!String.IsNullOrEmpty(SqlCollection.ObjectIDColumnName))
				{
					Object val = ObjectHelper.GetSubItem(SelectedItems[0], SqlCollection.ObjectIDColumnName);
					if (val != null)
					{
						double objecId;
						if (double.TryParse(val.ToString(), out objecId))
						{
							if (IdSelectedObject == null) IdSelectedObject = new Core.NumberWrapper();
							IdSelectedObject.Value = (decimal)objecId;
						}
						else
						{
							ShowErrors(new Exception("Не получилось преобразовать значение " + val.ToString() + " помеченное как ID обьекта (колонка \"" + SqlCollection.ObjectIDColumnName + "\") в число "));
						}
					}
				}
				//Выбираем колонку с информацией о типе выбранного объекта 
				if (!String.IsNullOrEmpty(SqlCollection.TypeIDColumnName))
				{
					Object valType = ObjectHelper.GetSubItem(SelectedItems[0], SqlCollection.TypeIDColumnName);
					if (valType != null)
					{
						double typeId;
						if (double.TryParse(valType.ToString(), out typeId))
						{
							if (TypeSelectedObject == null) TypeSelectedObject = new Core.NumberWrapper();
							TypeSelectedObject.Value = (decimal)typeId;
						}
						else
						{
							ShowErrors(new Exception("Не получилось преобразовать значение " + valType.ToString() + " помеченное как тип обьекта (колонка \""+ SqlCollection.TypeIDColumnName + "\") в число "));
						}
					}
				}
				//Выбираем  колонки с информацией о доплнительных параметрах документов ссылающихся на этот объект. Записываем их в параметры текущей операции по заначения выбранных объектов

				if (DopParamsSelectedObject != null && !DopParamsSelectedObject.IsNull)
				{

					// Each ';'-separated entry is either "column=name" or a bare name. For
					// "ACC_NUM=AccountNo;CLIENT", the ACC_NUM cell is saved as string parameter
					// AccountNo. "CLIENT" does not match, so its cell is saved under the same name
					// CLIENT.
					System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"^\s*([_a-zA-Z0-9А-Яа-я\s\.\\]+)\s*=\s*([^\^;=]*)");
					using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
					{
						// All parameter writes share one transaction. The first failure rolls it
						// back, shows the error, sets the failure flag and returns, so nothing is
						// saved and Commit is reached only when every entry succeeded.
						provider.BeginTransaction(ScriptState);
						String[] aliases = DopParamsSelectedObject.Value.Split(';');
						foreach (string alias_assignment in aliases)
						{
							String alias;
							String assignment;
							System.Text.RegularExpressions.Match match = regex.Match(alias_assignment);
							if (match.Success)
							{
								alias = match.Groups[1].Value;
								assignment = match.Groups[2].Value;

							}
							else
							{
								alias = assignment = alias_assignment;
							}
							try
							{
								Object val = null;
								try
								{
									val = ObjectHelper.GetSubItem(SelectedItems[0], alias);
								}
								catch (Exception ex)
								{
									provider.Rollback();
									ShowErrors(new Exception(string.Format("Ошибка разбора параметра этапа ДополнительныеПараметрыВыбранногоОбъекта '{0}' не найдена колонка  '{1}'", alias_assignment, match.Groups[1].Value), ex));
									m_OutputParamsFailed = true;
									return;
								}

                                IBankOperation operation = ScriptState.BankOperation as IBankOperation;
                                IBankOperationParameter p = operation.CreateOperationParameter(assignment, TypeOfParameter.String, val.ToString());
                                p.Save(provider);
                            }
							catch (Exception ex)
							{
								provider.Rollback();
								ShowErrors(new Exception(string.Format("Ошибка  параметра этапа ДополнительныеПараметрыВыбранногоОбъекта '{0}' ошибка записи параметра  ", alias_assignment), ex));
								m_OutputParamsFailed = true;
								return;
							}
						}
						provider.Commit();
                    }
				}

			}
            // Reached only when no extra-parameter write failed, so the activity receives the
            // selection only on success.
            if (Activity is DataGridActivity)
			{
				DataGridActivity activity = Activity as DataGridActivity;

				activity.SelectedItems = SelectedItems;
			}
		}

		protected virtual void VirtOnBeforeStartingOperation(ITypicalOperation typicalOperation, INamedNullableValueList parameters)
		{
			//В производном классе необходимо добавить дополнительные служебные параметры
		}

		/// <summary>
		/// Only commands that have already been created are refreshed; the lazy ones may still be
		/// null.
		/// </summary>
		protected override void ValidateCommands()
		{
			if (m_ConstructorTransitionCommand != null)
				m_ConstructorTransitionCommand.RaiseCanExecuteChanged();
			if (m_ShowSqlQueryCommand != null)
				m_ShowSqlQueryCommand.RaiseCanExecuteChanged();
			base.ValidateCommands();
		}

		ObservableCollection<Object> IDataGridViewModel.ContextMenu
		{
			get
			{
				return this.ContextMenu;
			}
		}

		/// <summary>
		/// Registers the selected objects for the state machine, so that its transition list read
		/// next through the same provider is for this selection.
		/// </summary>
		protected void FillSelectedObjects(ICollection<QUARATOR.Business.Core.IBDObjectReference> selectedObjects, IRSaveProvider provider)
		{
			new QUARATOR.Core.OperationEngine.Internal.Service.RFillSelectedService(selectedObjects).Execute(provider);
		}
	}
}
