/*
 * Conversion helpers for report data: one turns a collection of row wrappers into a DataTable, the
 * other maps CydaLixType values to CLR types.
 */
using System;
using System.Data;
using System.Collections.ObjectModel;
using QUARATOR.Collection;
using QUARATOR.Business.TypeManager.Report;

namespace QUARATOR.Controls.Xaml
{
    public static partial class ReportHelper
    {
        /// <summary>
        /// Преобразование коллекции к таблице данных
        /// </summary>
        public static DataTable CYDALIXCollection_ToDataTable(ObservableCollection<CYDALIXDataRowWrapper> collection, DataTable baseData = null)
        {
            DataTable result = null;

            CYDALIXCollection c = collection as CYDALIXCollection;
            // A CYDALIXCollection that already has a ResultTable returns that same table instance,
            // so baseData is ignored and changes to the result affect the collection's table.
            if (c != null && c.ResultTable != null)
            {
                result = c.ResultTable;
            }
            else if (baseData != null)
            {
                // Clone copies only the schema of baseData; each wrapper's Row is then imported
                // with its values and row state.
                result = baseData.Clone();
                result.Clear();
                foreach (CYDALIXDataRowWrapper dr in collection)
                {
                    result.ImportRow(dr.Row);
                }
            }
            else
            {
                // Thrown when the input is not a CYDALIXCollection with a result table and no
                // baseData is given.
                throw new Exception("Для Функции CYDALIXCollection_ToDataTable на вход необходимо подавать либо заполненную коллекцию ObservableCollection<DataRowView> либо CYDALIXCollection");
            }

            return result;
        }

        /// <summary>
        /// Трансформация типа TypeManager в тип .NET
        /// </summary>
        public static Type ConvertToNetType(CydaLixType type)
        {
            // Number maps to decimal; any value other than the four cases falls through to an
            // Exception with no message.
            switch (type)
            {
                case CydaLixType.Bool:
                    return typeof(bool);
                case CydaLixType.Date:
                    return typeof(DateTime);
                case CydaLixType.Number:
                    return typeof(decimal);
                case CydaLixType.String:
                    return typeof(string);
            }

            throw new Exception();
        }
    }
}
