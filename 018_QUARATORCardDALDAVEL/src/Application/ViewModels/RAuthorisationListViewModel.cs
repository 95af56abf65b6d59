/*
 * Offers context-menu commands over the selected rows of a data grid, each of which starts a
 * typical bank operation built from those rows. The mode given to the constructor picks between a
 * short menu (modes 0 and 1) and a longer one (any other value). Each command is created on first
 * read as an RDelegateCommand. Its can-execute checks the selection, and its execute turns
 * "name=column;" match strings into comma-joined string parameters read from every selected row,
 * then passes them to OperationEngineHelper. Operations are fetched once by system name from the
 * typical operation manager and kept in fields for later reads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.AdoConnector;
using QUARATOR.AdoConnector.Interfaces;
using QUARATOR.BankOperation;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Controls;
using QUARATOR.Controls.ModalDialogs;
using QUARATOR.Controls.ModalDialogs.Buttons;
using QUARATOR.Controls.Wrappers;
using QUARATOR.Controls.Wrappers.Converters;
using QUARATOR.Controls.Wrappers.Search;
using QUARATOR.Core;
using QUARATOR.Core.SQL;
using QUARATOR.CoreActivities;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.ExternalSystem.USCI;
using QUARATOR.Questioner.Core;
using QUARATOR.Questioner.IndependentMode.Core;
using QUARATOR.Questioner.IndependentMode.Data;
using QUARATOR.Questioner.IndependentMode.Script.ScriptEngine;
using QUARATOR.SmartCore;
using QUARATOR.Utility;
using QUARATOR.ViewModel.Core;
using QUARATOR.Wrapper.Core;
using QUARATOR.Wrapper.Core.SmartQuestioner;

namespace QUARATOR.Card.DALDAVEL.Application.ViewModels
{
	/// <summary>
	/// Grid view model for authorisation rows; the menu it builds, and the commands behind it, act
	/// on the rows currently selected in the base grid.
	/// </summary>
	internal class RAuthorisationListViewModel : DataGridViewModel
	{
		#region Конструктор
		public RAuthorisationListViewModel( IVisualActivity activity, CYDALIXCollection sqlCollection, CydaLixReport report, int nMode )
			: base( activity, sqlCollection, report )
		{
			// Kept only to choose the context menu layout in VirtGetContextMenuItems; it is not
			// read anywhere else.
			_nMode = nMode;
		}
		#endregion

		#region Параметры
		private int _nMode;
		#endregion

		#region Переменные
		#endregion

		#region Селекторы
		/// <summary>
		/// Returns null both when nothing is selected and when the selection is empty, so callers
		/// can test SelectedRowsExist alone. Items that are not CYDALIXDataRowWrapper are dropped,
		/// which means the list can have a count of zero even though it is not null.
		/// </summary>
		protected IList<CYDALIXDataRowWrapper> SelectedRowsWrappers
		{
			get
			{
				if (base.SelectedItems == null) {
					return null;
				}
				if (base.SelectedItems != null && base.SelectedItems.Count == 0) {
					return null;
				}
				// A new list is built on every read, so each use of this property scans the
				// selection again; SelectedRowWrapper reads it twice per call.
				IList<CYDALIXDataRowWrapper> ev_Wrappers = new List<CYDALIXDataRowWrapper>();
				CYDALIXDataRowWrapper selectedWrapper;
				foreach (object element in base.SelectedItems) {
					selectedWrapper = element as CYDALIXDataRowWrapper;
					if (selectedWrapper != null) {
						ev_Wrappers.Add(selectedWrapper);
					}
				}
				return ev_Wrappers;
			}
		}

		protected CYDALIXDataRowWrapper SelectedRowWrapper
		{
			get
			{
				// A row is returned only for a selection of exactly one wrapper; with three rows
				// selected this is null, so the single-row helpers fail whenever several rows are
				// selected.
				if (SelectedRowsWrappers == null || SelectedRowsWrappers.Count != 1) {
					return null;
				}
				return SelectedRowsWrappers[0];
			}
		}

		protected bool SelectedRowExist
		{
			get
			{
				return SelectedRowWrapper != null;
			}
		}

		protected bool SelectedRowsExist
		{
			get
			{
				// True for any non-empty selection, even one with no CYDALIXDataRowWrapper items,
				// in which case the parameter builders find no values and return false.
				return SelectedRowsWrappers != null;
			}
		}
		#endregion

		#region Команды и журнальные операции
		#region Финансовые сообщения
		public ICommand FinMessagesCommand
		{
			get
			{
				// Created once and reused, so every menu item bound to it shares the same command
				// instance and its can-execute state.
				if( u_FinMessagesCommand == null )
					u_FinMessagesCommand = new RDelegateCommand(() => pr_FinMessagesCommand(), () => pr_canFinMessagesCommand());
				return u_FinMessagesCommand;
			}
		}

		private bool pr_canFinMessagesCommand()
		{
			return SelectedRowsExist;
		}

		private void pr_FinMessagesCommand()
		{
			// The parameters property is evaluated twice, once here and again as the argument;
			// each read rescans the selection and reconverts every value.
			if (FinMessagesOperationParameters != null)
				OperationEngineHelper.StartBankOperation(FinMessagesOperation, FinMessagesOperationParameters);
			else
				ShowErrors(new Exception("Список параметров пуст"));
		}

		public ITypicalOperation FinMessagesOperation
		{
			get
			{
				if (u_FinMessagesOperation == null)
					u_FinMessagesOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.TO_GENA_FINMESSAGE_LIST);
				return u_FinMessagesOperation;
			}
		}

		public RNamedNullableValueListBase FinMessagesOperationParameters
		{
			get
			{
				RNamedNullableValueListBase parameters;
				// Joins column ID of every selected row under the operation parameter strflist;
				// rows with IDs 10 and 12 give strflist "10,12".
				if (pr_tryFillParametersForOperationEx("strflist=ID;", this.FinMessagesOperation, out parameters))
					return parameters;
				return null;
			}
		}


		private ICommand u_FinMessagesCommand;
		private ITypicalOperation u_FinMessagesOperation;
		#endregion

		#region Платежные требования по комиссии
		public ICommand PaymentAuthRequirenmentsCommand
		{
			get
			{
				if (u_PaymentAuthRequirenmentsCommand == null)
					u_PaymentAuthRequirenmentsCommand = new RDelegateCommand(() => pr_u_PaymentAuthRequirenmentsCommand(), () => pr_canu_PaymentAuthRequirenmentsCommand());
				return u_PaymentAuthRequirenmentsCommand;
			}
		}

		private bool pr_canu_PaymentAuthRequirenmentsCommand()
		{
            // This builds the parameter list on each can-execute query, so the command is enabled
            // only when at least one selected row yields a value for the mapped column.
            return SelectedRowsExist && PaymentAuthRequirenmentsOperationParameters!=null;
		}

		private void pr_u_PaymentAuthRequirenmentsCommand()
		{
		    if (PaymentAuthRequirenmentsOperationParameters != null)
		        OperationEngineHelper.StartBankOperation(PaymentAuthRequirenmentsOperation, PaymentAuthRequirenmentsOperationParameters);
		    else
		        ShowErrors(new Exception("Список параметров пуст"));
		}

		public ITypicalOperation PaymentAuthRequirenmentsOperation
		{
			get
			{
				if (u_PaymentAuthRequirenmentsOperation == null)
					u_PaymentAuthRequirenmentsOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.TO_GENA_FINMESSAGE_LIST);
				return u_FinMessagesOperation;
			}
		}

		public RNamedNullableValueListBase PaymentAuthRequirenmentsOperationParameters
		{
			get
			{
				RNamedNullableValueListBase parameters;
                // Column PPPP of each selected row is joined into strflist; the parameter type
                // used for conversion is looked up on FinMessagesOperation.
                if (pr_tryFillParametersForOperationEx("strflist=PPPP;", this.FinMessagesOperation, out parameters))
					return parameters;
				return null;
			}
		}

		private ICommand u_PaymentAuthRequirenmentsCommand;
		private ITypicalOperation u_PaymentAuthRequirenmentsOperation;
		#endregion

		#region Обработка эквайерских авторизаций
		public ICommand EquierAuthorisationsProcessingCommand
		{
			get
			{
				if( u_EquierAuthorisationsProcessingCommand == null )
					u_EquierAuthorisationsProcessingCommand = new RDelegateCommand(() => pr_u_EquierAuthorisationsProcessingCommandCommand(), () => pr_canu_EquierAuthorisationsProcessingCommandCommand());
				return u_EquierAuthorisationsProcessingCommand;
			}
		}

		private bool pr_canu_EquierAuthorisationsProcessingCommandCommand()
		{
			return false;
		}

		private void pr_u_EquierAuthorisationsProcessingCommandCommand()
		{
		}

		private ICommand u_EquierAuthorisationsProcessingCommand;
		#endregion

		#region Обработка эмитентских авторизаций
		#endregion

		#region Расчет комиссии за авторизацию
		public ICommand AuthComissionCalculateCommand
		{
			get
			{
				if( u_AuthComissionCalculateCommand == null )
					u_AuthComissionCalculateCommand = new RDelegateCommand(() => pr_AuthComissionCalculateCommand(), () => pr_canAuthComissionCalculateCommand());
				return u_AuthComissionCalculateCommand;
			}
		}
		private bool pr_canAuthComissionCalculateCommand()
		{
		    // Enabled for any non-empty selection; a failure to build parameters shows up only
		    // when the command runs.
		    return this.SelectedRowsExist;
		}

		private void pr_AuthComissionCalculateCommand()
		{
		    // One draft document per selected row that produced both an ID and a type value.
		    List<IDraftOperationDocument> ev_OdList = new List<IDraftOperationDocument>();
            // Position 0 is strflist and position 1 is tpidlist, because that is the order written
            // in the match string. If the parameters property returns null, an error is shown.
            if (AuthComissionCalculateOperationParameters == null)
            {
                ShowErrors(new Exception("Список параметров пуст"));
                return;
            }
            string strIdList = ((List<INamedNullableValue>)AuthComissionCalculateOperationParameters)[0].Value.GetValue().ToString();
            string tpIdList = ((List<INamedNullableValue>)AuthComissionCalculateOperationParameters)[1].Value.GetValue().ToString();
            // Entries are split on commas with empty pieces dropped; strflist "5,7" and tpidlist
            // "20,21" give the arrays [5,7] and [20,21].
            string[] arrStrIdList = strIdList.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            string[] arrTpIdList = tpIdList.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            // Each column is filled independently and rows that fail conversion are skipped in
            // that column only, so the two arrays can differ in length; pairing them by index
            // would then join IDs with the wrong types.
            if (arrStrIdList.Length != arrTpIdList.Length)
            {
                ShowErrors(new Exception("Количество идентификаторов и типов не совпадает"));
                return;
            }
		    for (int i = 0; i < arrStrIdList.Length; i++)
		    {
		        // Pairs the arrays by index: [5,7] with [20,21] gives documents (5,20) and (7,21).
		        // A piece that is not numeric in the current culture makes Convert throw, and
		        // nothing in this method catches it.
		        ev_OdList.Add(new RDraftOperationDocument()
		            {
		                PrimaryObjectID = Convert.ToDecimal(arrStrIdList[i]),
                        PrimaryObjectBaseTypeID = Convert.ToInt64(arrTpIdList[i])
		            });
		    }
            // The documents go to the operation together with the script state's ODDT; no
            // parameter list is passed, because the IDs travel inside the documents.
            OperationEngineHelper.StartBankOperation(this.ScriptState.ODDT, AuthComissionCalculateOperation, ev_OdList, null);
		}

		public ITypicalOperation AuthComissionCalculateOperation
		{
			get
			{
				if (u_AuthComissionCalculateOperation == null)
					u_AuthComissionCalculateOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.TO_GAUT_Auth_Save);
				return u_AuthComissionCalculateOperation;
			}
		}

		public RNamedNullableValueListBase AuthComissionCalculateOperationParameters
		{
			get
			{
				RNamedNullableValueListBase parameters;
				// Two entries, added in the order they appear in this string, which the indexing
				// in pr_AuthComissionCalculateCommand depends on.
				if (pr_tryFillParametersForOperationEx("strflist=ID;tpidlist=TPID;", this.AuthComissionCalculateOperation, out parameters))
					return parameters;
				return null;
			}
		}

		private ICommand u_AuthComissionCalculateCommand;
		private ITypicalOperation u_AuthComissionCalculateOperation;
		#endregion
		#endregion
		
		#region Методы
		#region Заполнение контектсного меню
		/// <summary>
		/// Builds the menu in a fixed order: this class's own items, then business object
		/// transitions, then report transitions, then constructor commands. A separator goes in
		/// before a group only when that group has items.
		/// </summary>
		protected override ObservableCollection<object> VirtGetContextMenuItems()
		{
			ObservableCollection<object> outputItems = new ObservableCollection<object>();

			ObservableCollection<IViewModelMenuItem> ourItems = null;

			// Modes 0 and 1 get the two-item menu, and every other value gets the longer menu with
			// the commission calculation.
			if (_nMode == 0 || _nMode==1)
			{
				ourItems = pr_GetContextMenu1();
			}
			else
			{
				ourItems = pr_GetContextMenu2();
			}
			foreach (IViewModelMenuItem item in ourItems)
			{
				outputItems.Add(item);
			}

		    ObservableCollection<IViewModelMenuItem> businessDataTransitions = GetBusinessObjectTransitionsContextMenuItems();

            // A null or empty group adds nothing, so no separator is left standing alone for a
            // group that is missing.
            if (businessDataTransitions != null && businessDataTransitions.Count > 0)
            {
                outputItems.Add(RViewModelSeparator.Empty);
                foreach (IViewModelMenuItem item in businessDataTransitions)
                {
                    outputItems.Add(item);
                }
            }

            ObservableCollection<IViewModelMenuItem> reportTransitions = base.GetReportTransitionsContextMenuItems();

		    if (reportTransitions != null && reportTransitions.Count > 0)
		    {
                outputItems.Add(RViewModelSeparator.Empty);
                foreach (IViewModelMenuItem item in reportTransitions)
		        {
		            outputItems.Add(item);
		        }
		    }

            ObservableCollection<IViewModelMenuItem> constructorCommands = base.GetConstructorContextMenuItems();

            if (constructorCommands != null && constructorCommands.Count > 0)
            {
                outputItems.Add(RViewModelSeparator.Empty);
                foreach (IViewModelMenuItem item in constructorCommands)
                {
                    outputItems.Add(item);
                }
            }
            return outputItems;
		}
		private ObservableCollection<IViewModelMenuItem> pr_GetContextMenu1()
		{
			// Contains only the financial messages and fee payment demand entries; both stay
			// disabled until rows are selected.
			ObservableCollection<IViewModelMenuItem> items = null;
			items = new ObservableCollection<IViewModelMenuItem>();
			RViewModelMenuItem item = new RViewModelMenuItem();
			item.Header = "Финансовые сообщения";
			item.ItemCommand = this.FinMessagesCommand;
			items.Add(item);
			item = new RViewModelMenuItem();
			item.Header = "Платежные требование по комиссии за авторизацию";
			item.ItemCommand = this.PaymentAuthRequirenmentsCommand;
			items.Add(item);
			return items;
		}

		private ObservableCollection<IViewModelMenuItem> pr_GetContextMenu2()
		{
			// Starts with the same two entries as pr_GetContextMenu1, then adds acquirer and
			// issuer processing entries and the commission calculation, each block separated from
			// the next.
			ObservableCollection<IViewModelMenuItem> items = null;
			items = new ObservableCollection<IViewModelMenuItem>();
			RViewModelMenuItem item = new RViewModelMenuItem();
			item.Header = "Финансовые сообщения";
			item.ItemCommand = this.FinMessagesCommand;
			items.Add(item);
			item = new RViewModelMenuItem();
			item.Header = "Платежные требование по комиссии за авторизацию";
			item.ItemCommand = this.PaymentAuthRequirenmentsCommand;
			items.Add(item);
		    RViewModelSeparator separator = RViewModelSeparator.Empty;
		    items.Add(separator);
			item = new RViewModelMenuItem();
			item.Header = "Обработка эквайерских авторизаций";
			// No command is set on this entry or on the next one, unlike the entries around them.
			items.Add(item);
			item = new RViewModelMenuItem();
			item.Header = "Обработка эмитентских авторизаций";
			items.Add(item);
            separator = RViewModelSeparator.Empty;
            items.Add(separator);
            item = new RViewModelMenuItem();
			item.Header = "Расчет комиссий за авторизации";
			item.ItemCommand = this.AuthComissionCalculateCommand;
			items.Add(item);
            // The list ends with a separator, and VirtGetContextMenuItems adds another one before
            // each following non-empty group.
            separator = RViewModelSeparator.Empty;
            items.Add(separator);
			return items;
		}
		#endregion

		#region Получение параметров операции из selected row
		/// <summary>
		/// Формирует список параметров по имени операции и выбранной строке
		/// Синтакисис для списка полей: &lt;имя типовой операции&gt;=&lt;имя параметра по выбранной строке&gt;;...;&lt;имя типовой операции&gt;=&lt;имя параметра по выбранной строке&gt;
		/// </summary>
		/// <param name="paramsMatchList"></param>
		/// <param name="operation"></param>
		/// <returns>Если возвращенный список пустой, например список переданных параметров пуст, или параметры не подошли по типу, 
		/// то метод возвращает false</returns>
		private bool pr_tryFillParametersForOperation(string paramsMatchList, ITypicalOperation operation, out RNamedNullableValueListBase parametersList)
		{
			// Works from the single selected row only: every pair must yield a value, or the
			// method returns false and leaves the list partly filled.
			parametersList = new RNamedNullableValueList();
			string[] paramsList = paramsMatchList.Split( ";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries );
			string[] paramList;
			foreach( string item in paramsList )
			{
				// "strflist=ID" splits to ["strflist","ID"]; an entry with no column part, such as
				// "x=", gives one element, and paramList[1] throws.
				paramList = item.Split( "=".ToCharArray(), StringSplitOptions.RemoveEmptyEntries );
				// The operation's declared type for the name picks both the conversion target and
				// the wrapper; names the operation does not declare fall back to a string value.
				ITypicalOperationParameter parameter = operation.Parameters.FindByName( paramList[0] );
				if( parameter != null )
				{
                    switch (parameter.Type)
                    {
                        case TypeOfParameter.BOOL:
                            bool boolValue;
                            if (!pr_getselectedRowColumnValue(paramList[1], out boolValue))
                                return false;
				parametersList.Add(new RNamedNullableValue(paramList[0], new BoolWrapper(boolValue)));
                            break;
                        case TypeOfParameter.DATETIME:
                            DateTime dateValue;
                            if (!pr_getselectedRowColumnValue(paramList[1], out dateValue))
                                return false;
                            parametersList.Add(new RNamedNullableValue(paramList[0], new DateWrapper(dateValue)));
                            break;
                        case TypeOfParameter.NUMBER:
                            decimal decValue;
                            if (!pr_getselectedRowColumnValue(paramList[1], out decValue))
                                return false;
                            parametersList.Add(new RNamedNullableValue(paramList[0], new NumberWrapper(decValue)));
                            break;
                        case TypeOfParameter.STRING:
                            string strValue;
                            if (!pr_getselectedRowColumnValue(paramList[1], out strValue))
                                return false;
                            parametersList.Add(new RNamedNullableValue(paramList[0], new StringWrapper(strValue)));
                            break;
                        default:
                            // Any parameter type other than the four handled here makes the whole
                            // fill fail.
                            return false;
                    }
				}
				else
				{
					string strValue;
					if (!pr_getselectedRowColumnValue(paramList[1], out strValue))
						return false;
					parametersList.Add(new RNamedNullableValue(paramList[0], new StringWrapper(strValue)));
				}
			}
			return true;
		}

		private bool pr_tryFillParametersForOperationEx(string paramsMatchList, ITypicalOperation operation, out RNamedNullableValueListBase parametersList)
		{
			// Unlike pr_tryFillParametersForOperation, this collects one value per selected row
			// and stores each parameter as a single comma-joined string, whatever the operation's
			// declared type.
			parametersList = new RNamedNullableValueList();
			string[] paramsList = paramsMatchList.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
			string[] paramList;
			foreach (string param in paramsList)
			{
				string strValue = string.Empty;
				paramList = param.Split("=".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

				foreach (var wrap in SelectedRowsWrappers)
				{
					// The lookup is repeated for every row, but its result depends only on the
					// pair, so every row of a pair takes the same branch.
					ITypicalOperationParameter parameter = operation.Parameters.FindByName(paramList[0]);
					if (parameter != null)
						switch (parameter.Type)
						{
							case TypeOfParameter.BOOL:
								bool boolValue;
								if (!pr_getselectedRowColumnValueEx(paramList[1], wrap, out boolValue) || string.IsNullOrEmpty(boolValue.ToString()))
									continue;
								strValue += boolValue.ToString() + ",";
								break;
							case TypeOfParameter.DATETIME:
								DateTime dateValue;
								if (!pr_getselectedRowColumnValueEx(paramList[1], wrap, out dateValue) || string.IsNullOrEmpty(dateValue.ToString()))
									continue;
								// DateTime and decimal text come from ToString in the current
								// culture, so their format follows the user's regional settings.
								strValue += dateValue.ToString() + ",";
								break;
							case TypeOfParameter.NUMBER:
								decimal decValue;
								if (!pr_getselectedRowColumnValueEx(paramList[1], wrap, out decValue) || string.IsNullOrEmpty(decValue.ToString()))
									continue;
								strValue += decValue.ToString() + ",";
								break;
							case TypeOfParameter.STRING:
								string str;
								// Convert.ChangeType turns a null cell into a null string, which
								// this check skips, so rows with no value add nothing.
								if (!pr_getselectedRowColumnValueEx(paramList[1], wrap, out str) || string.IsNullOrEmpty(str))
									continue;
								strValue += str.ToString() + ",";
								break;
							default:
								// An unsupported parameter type aborts the whole list, even if
								// earlier pairs were already filled.
								return false;
						}
					else
					{
						string otherValue;
						if (!pr_getselectedRowColumnValueEx(paramList[1], wrap, out otherValue))
							break;
						strValue += otherValue.ToString() + ",";
					}
				}
				// When no row yields a value for a pair, the method fails as a whole, and the
				// callers then treat the parameters as absent.
				if (string.IsNullOrEmpty(strValue))
					return false;
				// Drops the trailing comma: "10,12," becomes "10,12".
				var finalStrValue = strValue.Substring(0, strValue.Length - 1);
				parametersList.Add(new RNamedNullableValue(paramList[0], new StringWrapper(finalStrValue)));
			}
			return true;
		}


		private bool pr_getselectedRowColumnValue<T>(string columnName, out T columnValue)
			where T : IConvertible
		{
			columnValue = default(T);
			// Needs exactly one selected row, because SelectedRowWrapper is null for multi-row
			// selections.
			if (!SelectedRowExist)
				return false;

			object columnValueObject = SelectedRowWrapper.Row[columnName];
			try
			{
				// Conversion goes through IConvertible. A null cell becomes null for string but
				// throws InvalidCastException for value types, and bad text throws FormatException
				// or OverflowException; every one of these ends up returning false below.
				object changedtype = Convert.ChangeType(columnValueObject, typeof(T));
				columnValue = (T)changedtype;
			}
			catch (System.InvalidCastException)
			{
				return false;
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		private bool pr_getselectedRowColumnValueEx<T>(string columnName, CYDALIXDataRowWrapper rowWrapper, out T columnValue)
	where T : IConvertible
		{
			// Same conversion as pr_getselectedRowColumnValue but for a row the caller supplies;
			// no selection check is made here.
			columnValue = default(T);

			object columnValueObject = rowWrapper.Row[columnName];
			try
			{
				object changedtype = Convert.ChangeType(columnValueObject, typeof(T));
				columnValue = (T)changedtype;
			}
			catch (System.InvalidCastException)
			{
				return false;
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}
		#endregion

		#region Установка значения для поля внутри выбранной строки
		/// <summary>
		/// Writes straight into the underlying row under the given column name, with no conversion
		/// of the value.
		/// </summary>
		private void pr_setColumnValueForRow(CYDALIXDataRowWrapper rowWrapper, string ColumnName, object value)
		{
			rowWrapper.Row[ColumnName] = value;
		}
		#endregion

		#endregion
	}
}
