/*
 * Builds a caption tree that describes one operation row for display. The internal constructor
 * reads columns from a CYDALIXDataRowWrapper and creates a captionless root. Its children are an
 * operation group and a phase group, plus a red error group and a green parameter group when
 * present. Every entry below those groups is a leaf made by the private constructor. Each node
 * holds a caption, a brush with an IsChangedColor flag, and its own child list, so the same type
 * serves as both group and leaf. OperationPropertiesConverter hands the root's children to the
 * view.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.BankOperation;
using QUARATOR.Collection;
using QUARATOR.ViewModel.Application;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Converter;
using QUARATOR.Business.TypeManager;
using System.Windows;
using System.Windows.Media;

namespace QUARATOR.ViewModel.OperationEngine
{
    public class OperationPropertiesViewModel
    {
        internal OperationPropertiesViewModel(CYDALIXDataRowWrapper operationInfo)
        {
            string sd = null;
            object obj = SystemFonts.MessageFontWeight;

            ChildItems = new List<OperationPropertiesViewModel>();

            DateTime d;

            #region Операция
            long opId = Convert.ToInt64(operationInfo["N01OPID"]);
            string opSName = Convert.ToString(operationInfo["OPERATION_NAME"]);
            long opType = Convert.ToInt64(operationInfo["N01OPTP"]);
            // The group caption combines the values as id, name (type).
            var opViewModel = new OperationPropertiesViewModel(string.Format("Операция: {0}, {1} ({2})", opId, opSName, opType));
            
            obj = operationInfo["N01OPDT"];
            // Reset before each date column so that a DBNull leaves the caption empty instead of
            // repeating the earlier date.
            sd = string.Empty;
            if (obj != System.DBNull.Value)
            {
                d = Convert.ToDateTime(obj);
                // The creation date keeps hours and minutes, while the operating-day date below is
                // shown as a date only (dd-MM-yyyy).
                sd = d.ToString("dd-MM-yyyy HH:mm");
            }
            opViewModel.ChildItems.Add(new OperationPropertiesViewModel(string.Format("Дата создания операции: {0}", sd)));

            obj = operationInfo["N01ODDT"];
            sd = string.Empty;
            if (obj != System.DBNull.Value)
            {
                d = Convert.ToDateTime(obj);
                sd = d.ToString("dd-MM-yyyy");
            }
            opViewModel.ChildItems.Add(new OperationPropertiesViewModel(string.Format("Дата опердня операции: {0}", sd)));

            opViewModel.ChildItems.Add(new OperationPropertiesViewModel(
                string.Format("Создал: {0}", Convert.ToString(operationInfo["N01EMID_NAME"]))));
            opViewModel.ChildItems.Add(new OperationPropertiesViewModel(
                string.Format("Подразделение: {0}", Convert.ToString(operationInfo["N01OWID_NAME"]))));
            opViewModel.ChildItems.Add(new OperationPropertiesViewModel(
                string.Format("Состояние: {0}", Convert.ToString(operationInfo["OPERATION_STATUS_NAME"]))));

            opViewModel.ChildItems.Add(new OperationPropertiesViewModel(
                string.Format("Количество операционных документов: {0}", Convert.ToInt64(operationInfo["N01GRFL"]))));

            obj = operationInfo["N01SEID"];
            // Unlike the entries above, this one is added only when N01SEID holds a value; a null
            // or DBNull column omits it entirely.
            if (obj != null && obj != System.DBNull.Value)
            {
                opViewModel.ChildItems.Add(new OperationPropertiesViewModel(
                    string.Format("Идентификатор операционного документа: {0}", Convert.ToInt64(obj))));
            }
            
            ChildItems.Add(opViewModel);
            #endregion

            #region Этап
            // The phase group caption uses the same id, name (type) form as the operation group.
            long phId = Convert.ToInt64(operationInfo["N04PHID"]);
            string phSName = Convert.ToString(operationInfo["PHASE_NAME"]);
            long phType = Convert.ToInt64(operationInfo["N04PHTP"]);
            var phViewModel = new OperationPropertiesViewModel(string.Format("Этап: {0}, {1} ({2})", phId, phSName, phType));

            phViewModel.ChildItems.Add(new OperationPropertiesViewModel(
                string.Format("Комментарий: {0}", Convert.ToString(operationInfo["N04COMM"]))));

            sd = string.Empty;
            obj = operationInfo["N04STDT"];
            // The start and end dates both use dd-MM-yyyy HH:mm and become empty when the column
            // is null or DBNull.
            if (obj != null && obj != System.DBNull.Value)
            {
                d = Convert.ToDateTime(obj);
                sd = d.ToString("dd-MM-yyyy HH:mm");
            }
            phViewModel.ChildItems.Add(new OperationPropertiesViewModel(string.Format("Дата запуска: {0}", sd)));

            sd = string.Empty;
            obj = operationInfo["N04EDDT"];
            if (obj != null && obj != System.DBNull.Value)
            {
                d = Convert.ToDateTime(obj);
                sd = d.ToString("dd-MM-yyyy HH:mm");
            }
            phViewModel.ChildItems.Add(new OperationPropertiesViewModel(string.Format("Дата завершения: {0}", sd)));

            phViewModel.ChildItems.Add(new OperationPropertiesViewModel(
                string.Format("Создал: {0}", Convert.ToString(operationInfo["N04EMID_NAME"]))));
            phViewModel.ChildItems.Add(new OperationPropertiesViewModel(
                string.Format("Подразделение: {0}", Convert.ToString(operationInfo["N04OWID_NAME"]))));
            phViewModel.ChildItems.Add(new OperationPropertiesViewModel(
                string.Format("Состояние: {0}", Convert.ToString(operationInfo["PHASE_STATUS_NAME"]))));

            ChildItems.Add(phViewModel);
            #endregion

            #region Ошибки
            sd = Convert.ToString(operationInfo["N04ERRS"]);
            // The error group exists only when N04ERRS has non-blank text. That text is parsed
            // together with N04ERRP into an RErrorCollection, and each error becomes a Code: Text
            // leaf.
            if (!string.IsNullOrWhiteSpace(sd))
            {
                var errorsViewModel = new OperationPropertiesViewModel("Ошибки:");
                // A non-default color is always paired with IsChangedColor set to true; other
                // nodes keep black with the flag left false.
                errorsViewModel.Color = Brushes.Red;
                errorsViewModel.IsChangedColor = true;

                var errorCollection = new RErrorCollection(sd, Convert.ToString(operationInfo["N04ERRP"]));

                foreach (IError error in errorCollection)
                {
                    errorsViewModel.ChildItems.Add(new OperationPropertiesViewModel(string.Format("{0}: {1}", error.Code, error.Text)));
                }

                ChildItems.Add(errorsViewModel);
            }
            #endregion

            #region Параметры операции
            sd = Convert.ToString(operationInfo["PARAMETERS_EXISTS"]);
            // The parameter group is added only when PARAMETERS_EXISTS reads exactly "1", compared
            // as a string.
            if (sd == "1")
            {
                var parametersViewModel = new OperationPropertiesViewModel("Параметры операции:");
                parametersViewModel.Color = Brushes.Green;
                parametersViewModel.IsChangedColor = true;

                var bankOperationConverter = new BankOperationConverter();
                // Parameters are fetched by passing the operation id to BankOperationConverter
                // with the converter parameter PARAMETERS. If the result is not an
                // IBankOperationParametersCollection, the green group is still added but stays
                // empty.
                var conversionResult = bankOperationConverter.Convert(Convert.ToInt64(operationInfo["N01OPID"]),
                    null, "PARAMETERS", System.Globalization.CultureInfo.CurrentCulture) as IBankOperationParametersCollection;
                if (conversionResult != null)
                {
                    foreach (RBankOperationParameter conversionResultItem in conversionResult)
                    {
                        // Each leaf reads Name (type, этап N) = value, where N is the phase number
                        // at which the value was assigned.
                        parametersViewModel.ChildItems.Add(new OperationPropertiesViewModel(
                            string.Format("{0} ({1}, этап {2}) = {3}", conversionResultItem.Name, conversionResultItem.StrType, conversionResultItem.PhaseNumberAssignedValue, conversionResultItem.Value)));
                    }
                }

                ChildItems.Add(parametersViewModel);
            }
            #endregion
        }

        /// <summary>
        /// Leaf and group nodes start with an empty child list and black color, so children can be
        /// added at once without null checks.
        /// </summary>
        private OperationPropertiesViewModel(string caption)
        {
            Caption = caption;
            ChildItems = new List<OperationPropertiesViewModel>();
            Color = Brushes.Black;
        }

        public string Caption { get; private set; }

        public Brush Color { get; set; }

        public bool IsChangedColor { get; set; }

        /// <summary>
        /// The private setter fixes the list instance at construction; it is filled only through
        /// Add.
        /// </summary>
        public IList<OperationPropertiesViewModel> ChildItems { get; private set; }
    }
}
