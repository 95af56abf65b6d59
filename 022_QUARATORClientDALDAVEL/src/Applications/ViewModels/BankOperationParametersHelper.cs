/*
 * Turns a match string of "name=column" pairs, separated by ';', into a named parameter list for
 * an operation, and checks whether selected rows carry a TPID of 8. Every read goes through the
 * SelectedRowsHelper given to the constructor. The single-row fill converts each column to the
 * operation parameter's declared type. The multi-row fill joins one column from every selected row
 * into a single comma-separated string. Both fills use two generic readers that reject deleted or
 * detached rows and turn conversion errors into a false result.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Data;

using QUARATOR.Business.Entity;
using QUARATOR.Business.TypeManager;
using QUARATOR.Collection;
using QUARATOR.Core;

namespace QUARATOR.Client.DALDAVEL.Applications.ViewModels
{
    public class BankOperationParametersHelper
    {
        public BankOperationParametersHelper(SelectedRowsHelper selectedRowsHelper)
        {
            SelectedRowsHelper = selectedRowsHelper;
        }

        private SelectedRowsHelper SelectedRowsHelper { get; set; }

        /// <summary>
        /// Reads every pair from the one selected row. For "Amount=SUM;Note=TXT" with Amount
        /// declared as Number, the SUM column is converted to decimal and wrapped in a
        /// NumberWrapper. If Note is not declared by the operation, TXT is read as a string. An
        /// empty match string gives an empty list and true. On the first failure it returns false,
        /// but entries added before that stay in parametersList.
        /// </summary>
        public bool pr_tryFillParametersForOperation(string paramsMatchList, ITypicalOperation operation, out RNamedNullableValueListBase parametersList)
        {
            parametersList = new RNamedNullableValueList();

            string[] splittedMatchedParams = paramsMatchList.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

            foreach (string matchedParam in splittedMatchedParams)
            {
                // Each pair needs text on both sides of '='. RemoveEmptyEntries drops empty parts,
                // so "A=" yields a single element and param[1] would not exist.
                string[] param = matchedParam.Split("=".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                ITypicalOperationParameter operationParameter = operation.Parameters.FindByName(param[0]);

                if (operationParameter != null)
                {
                    switch (operationParameter.Type)
                    {
                        case TypeOfParameter.Bool:
                            if (!pr_getselectedRowColumnValue<bool>(param[1], out bool boolParam))
                                return false;
                            parametersList.Add(new RNamedNullableValue(param[0], new BoolWrapper(boolParam)));
                            break;

                        case TypeOfParameter.Date:
                            if (!pr_getselectedRowColumnValue<DateTime>(param[1], out DateTime dateTimeParam))
                                return false;
                            parametersList.Add(new RNamedNullableValue(param[0], new DateWrapper(dateTimeParam)));
                            break;

                        case TypeOfParameter.Number:
                            if (!pr_getselectedRowColumnValue<decimal>(param[1], out decimal decimalParam))
                                return false;
                            parametersList.Add(new RNamedNullableValue(param[0], new NumberWrapper(decimalParam)));
                            break;

                        case TypeOfParameter.String:
                            if (!pr_getselectedRowColumnValue<string>(param[1], out string stringParam))
                                return false;
                            parametersList.Add(new RNamedNullableValue(param[0], new StringWrapper(stringParam)));
                            break;

                        // A declared parameter whose type is not one of the four handled ones
                        // fails the whole fill.
                        default:
                            return false;
                    }
                }
                else
                {
                    // Names the operation does not declare are still passed on, read and wrapped
                    // as strings.
                    if (!pr_getselectedRowColumnValue<string>(param[1], out string strParam))
                        return false;
                    parametersList.Add(new RNamedNullableValue(param[0], new StringWrapper(strParam)));
                }
            }

            return true;
        }

        /// <summary>
        /// Метод заполняет параметры для операции используя все выбранные строки
        /// </summary>
        /// <param name="paramsMatchList">Список парамеметров, который был передан в REGINFOOPTIONS по тегу <PARAMETERS MATCH=""></param>
        /// <param name="operation">Операция котоаря выполняется по этому нажатию на кнопку</param>
        /// <param name="parametersList">Список параметров</param>
        /// <returns></returns>
        public bool pr_tryFillParametersForOperationEx(string paramsMatchList, ITypicalOperation operation, out RNamedNullableValueListBase parametersList)
        {
            // Builds one string per pair from all selected rows. If the SUM column holds 10 in one
            // row and 20 in another, the loop collects "10,20,". The trailing comma is then cut,
            // giving "10,20". The value is always stored as a StringWrapper, whatever the declared
            // type.
            parametersList = new RNamedNullableValueList();

            string[] splittedMatchedParams = paramsMatchList.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < splittedMatchedParams.Length; i++)
            {
                string paramName = string.Empty;
                string matchedParam = splittedMatchedParams[i];

                string[] param = matchedParam.Split("=".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                // The parameter lookup runs once per row, but its result depends only on the pair.
                foreach (CYDALIXDataRowWrapper row in SelectedRowsHelper.SelectedRowsWrappers)
                {
                    ITypicalOperationParameter operationParameter = operation.Parameters.FindByName(param[0]);

                    if (operationParameter != null)
                    {
                        switch (operationParameter.Type)
                        {
                            case TypeOfParameter.Bool:
                                if (!pr_getselectedRowColumnValueEx<bool>(param[1], row, out bool boolParam))
                                    continue;
                                paramName = paramName + boolParam.ToString() + ",";
                                break;

                            case TypeOfParameter.Date:
                                if (!pr_getselectedRowColumnValueEx<DateTime>(param[1], row, out DateTime dateTimeParam))
                                    continue;
                                paramName = paramName + dateTimeParam.ToString() + ",";
                                break;

                            case TypeOfParameter.Number:
                                if (!pr_getselectedRowColumnValueEx<decimal>(param[1], row, out decimal decimalParam))
                                    continue;
                                paramName = paramName + decimalParam.ToString() + ",";
                                break;

                            case TypeOfParameter.String:
                                if (!pr_getselectedRowColumnValueEx<string>(param[1], row, out string stringParam))
                                    continue;
                                paramName = paramName + stringParam.ToString() + ",";
                                break;

                            default:
                                return false;
                        }
                    }
                    else
                    {
                        if (!pr_getselectedRowColumnValueEx<string>(param[1], row, out string strParam))
                            break;

                        paramName = paramName + strParam.ToString() + ",";
                    }
                }

                // Fails when no row gave a value, which also covers having no selected rows.
                if (String.IsNullOrEmpty(paramName))
                    return false;

                //Удаляем последний символ
                string paramValue = paramName.Substring(0, paramName.Length - 1);
                parametersList.Add(new RNamedNullableValue(param[0], new StringWrapper(paramValue)));
            }

            return true;
        }

        /// <summary>
        /// Reads from the current single selection. It returns false with default(T) when nothing
        /// is selected, the row is gone, or the conversion throws. The column lookup sits outside
        /// the try block, so an exception from looking up the column name reaches the caller.
        /// </summary>
        public bool pr_getselectedRowColumnValue<T>(string columnName, out T columnValue) where T : IConvertible
        {
            columnValue = default(T);

            if (!SelectedRowsHelper.SelectedRowExist)
                return false;

            // Reading a deleted or detached DataRow through the indexer throws, so these states
            // are rejected first.
            if (SelectedRowsHelper.SelectedRowWrapper.Row.RowState == DataRowState.Deleted ||
                SelectedRowsHelper.SelectedRowWrapper.Row.RowState == DataRowState.Detached)
                return false;

            object value = SelectedRowsHelper.SelectedRowWrapper.Row[columnName];
            try
            {
                // Convert.ChangeType does the conversion with the current culture. Both exception
                // types are handled the same way, by returning false.
                object o = Convert.ChangeType(value, typeof(T));
                columnValue = (T)o;
            }
            catch (InvalidCastException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same rules as the single-row reader, but applied to the row passed in. It does not check
        /// whether anything is selected.
        /// </summary>
        public bool pr_getselectedRowColumnValueEx<T>(string columnName, CYDALIXDataRowWrapper rowWrapper, out T columnValue) where T : IConvertible
        {
            columnValue = default(T);
  
            if (rowWrapper.Row.RowState == DataRowState.Deleted || 
                rowWrapper.Row.RowState == DataRowState.Detached)
                return false;

            object value = rowWrapper.Row[columnName];
            try
            {
                object o = Convert.ChangeType(value, typeof(T));
                columnValue = (T)o;
            }
            catch (InvalidCastException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Метод проверяет является ли текущий клиент зарегестрированный
        /// </summary>
        /// <returns></returns>
        public bool IsRegisteredClient(CYDALIXDataRowWrapper rowWrapper)
        {
            // The result is true only when TPID exists, converts to int and equals 8. A null or
            // non-numeric TPID gives false.
            bool retVal = false;

            int tpID;
            if (!pr_getselectedRowColumnValueEx<int>("TPID", rowWrapper, out tpID))
            {
                retVal = false;
            }
            else
            {
                retVal = tpID == 8;
            }

            return retVal;
        }

        /// <summary>
        /// Метод проверяет являются ли все клиенты зарегестрированными
        /// </summary>
        /// <returns></returns>
        public bool IsRegisteredClients(IList<CYDALIXDataRowWrapper> rowWrappers)
        {
            // Starts at false, so an empty list returns false. The loop stops at the first row
            // that fails the check, so the result means every row passed.
            bool retVal = false;

            foreach (CYDALIXDataRowWrapper wrapper in rowWrappers)
            {
                retVal = IsRegisteredClient(wrapper);

                if (!retVal)
                    break;
            }

            return retVal;
        }

        /// <summary>
        /// Метод проверяет являются ли ВСЕ выбранные строки зарегестрированными клиентами
        /// </summary>
        public bool IsOnlyRegisteredClients
        {
            get
            {
                // No selection gives false. With exactly one row, SelectedRowWrapper is checked
                // rather than the list entry. With more rows, each one in SelectedRowsWrappers is
                // checked.
                int selectedRowsCount = SelectedRowsHelper.SelectedRowsWrappers.Count;
                if (selectedRowsCount == 0)
                    return false;

                if (selectedRowsCount == 1)
                    return IsRegisteredClient(SelectedRowsHelper.SelectedRowWrapper);

                return IsRegisteredClients(SelectedRowsHelper.SelectedRowsWrappers);
            }
        }
    }
}
