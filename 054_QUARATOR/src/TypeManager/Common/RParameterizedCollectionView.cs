/*
 * Filters a list view by the parameters of a named report. The constructor installs ParamFilter as
 * the view's predicate. On first use, the Report property finds the report through the service
 * locator, and Parameters builds one value holder per report parameter from its metadata; both are
 * cached for the life of the view. An item is kept only if it is not deleted and meets every
 * enabled parameter through each of that parameter's field relations. The first exception during
 * filtering turns the parameter checks off from then on, so later items are judged by the deleted
 * check alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using QUARATOR.Collection;
using QUARATOR.Collection.Builder;
 
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Unity.Core;

namespace QUARATOR.TypeManager.Common
{
  public  class RParameterizedCollectionView:RListCollectionView
    {
        #region Атрибуты
        /// <summary>
        /// Имя используемыго отчета
        /// </summary>
        string _reportName;
        /// <summary>
        /// Если в ходе применения фильтра произошла ошибка устанавливается в TRUE
        /// </summary>
        bool _filterError = false;
       /// <summary>
       /// Список параметров отчета
       /// </summary>
        CydaLixParameterCollection _parameters = null;
        /// <summary>
        /// Описатель отчета
        /// </summary>
        IReport _report = null;
        #endregion

        #region Конструктор
        public RParameterizedCollectionView( System.Collections.IList collection,string reportName)
            :base(collection)
        {
            _reportName = reportName;
            // The predicate is the only code here that reads Report and Parameters, so the report
            // is not looked up until filtering first runs.
            this.Filter = new Predicate<object>(ParamFilter);
        }
        #endregion

        #region Фильтры
        private bool ParamFilter(object filtredObject)
        {
            // Deleted objects are rejected before any parameter is checked.
            bool result = NonDeletedFilter(filtredObject);
            if (!result)
                return false;

            try
            {
                // Nothing in this class clears a recorded filter error, so once it is set every
                // later call skips straight to the non-deleted result.
                if (!_filterError)
                    foreach (RReportParameter param in Report.Parameters)
                    {
                        // Parameters is built from the same report parameter list, so the entry is
                        // found by the report parameter's name; a disabled parameter or one with
                        // no values adds no constraint.
                        CydaLixParameter sqlParam = this.Parameters[param.Name];
                        if (!sqlParam.IsEnabled || sqlParam.Values.Count == 0)
                            continue;
                        // Each relation ties the parameter to a field of the item and a
                        // comparison. Every relation must pass, since any failed comparison
                        // returns false at once.
                        foreach (RReportParameterRelatation rel in param.ParameterLabelCollection)
                        {
                            Type type;
                            string condition = rel.Condition.Trim();

                            // type comes back null when the field is not found, and that is
                            // treated as an error. A found field whose value is null is skipped
                            // and does not reject the item.
                            object value = ObjectHelper.GetObjectSubItem(filtredObject, rel.FieldName, out type, BindingFlags.Instance | BindingFlags.Public);
                            if (type == null)
                                throw new Exception("У объекта " + filtredObject.GetType().Name + " не найдено свойство " + rel.FieldName);

                             if (value!= null)
                             {
                                 // Parameter types other than Decimal, DateTime and String fall
                                 // through this switch and do not restrict the item.
                                 switch (sqlParam.ParameterType)
                                 {
                                     case RPrimitiveTypes.Decimal:
                                         // A value that cannot be converted makes
                                         // Convert.ChangeType throw, and that exception reaches
                                         // the catch below just like the explicit throws.
                                         decimal? propertyNumber = Convert.ChangeType(value, typeof(decimal)) 
                                             as decimal?;
                                         if (!propertyNumber.HasValue)
                                             throw new Exception(string.Format("У объекта {0} cвойство {1}={2} не получилось привести к числу. Параметр {3}", filtredObject.GetType().Name, rel.FieldName, value, param.Name));
                                         bool anyEqual = false;
                                         foreach (object orValue in sqlParam.Values)
                                         {
                                             decimal? valueNumber = Convert.ChangeType(orValue, typeof(decimal)) 
                                                 as decimal?;
                                             if(!valueNumber.HasValue)
                                                 throw new Exception(string.Format("Значение параметра {0}={1} не получилось привести к числу ", param.Name, orValue));
                                             // For "<" and ">", every value of the parameter must
                                             // satisfy the condition, because continue only moves on
                                             // to the next value; for "=", one equal value is
                                             // enough. For example, with condition "<" and
                                             // values 5 and 10, a field of 7 passes 5? no, so it
                                             // is rejected. A field of 3 passes both and is kept.
                                             switch (condition)
                                             {
                                                 case "<":
                                                    if ((propertyNumber < valueNumber) == true)
                                                        continue;
                                                     return false;
                                                 case ">":
                                                    if ((propertyNumber > valueNumber) == true)
                                                        continue;
                                                     return false;
                                                 case "=":
                                                     if ((propertyNumber == valueNumber) == true)
                                                         anyEqual = true;
                                                     continue;
                                                 default:
                                                     // An unknown condition ends filtering through the
                                                     // catch, which turns off the parameter checks for
                                                     // all later items.
                                                     throw new Exception(string.Format("Условие {0}  не корректно для параметра типа число. Параметр {1} ", condition, param.Name)); ;
                                             }
                                         }
                                         // For "=" the values act as alternatives: with values 1
                                         // and 2, a field of 2 sets anyEqual and is kept, while a
                                         // field of 3 is rejected here.
                                         if (condition == "=" && !anyEqual)
                                             return false;
                                         break;
                                     case RPrimitiveTypes.DateTime:
                                         // Dates follow the same rules as numbers: "<" and ">"
                                         // must hold against every value, "=" against at least
                                         // one.
                                         DateTime? propertyDate = Convert.ChangeType(value, typeof(DateTime)) as DateTime?;
                                         if (!propertyDate.HasValue)
                                             throw new Exception(string.Format("У объекта {0} cвойство {1}={2} не получилось привести к дате ", filtredObject.GetType().Name, param.Name, value));
                                         bool anyDateEqual = false;
                                         foreach (object vlaue in sqlParam.Values)
                                         {
                                            DateTime? valueDate = Convert.ChangeType(vlaue, typeof(DateTime)) as DateTime?;
                                            if (!valueDate.HasValue)
                                                throw new Exception(string.Format("Значение параметра {0}={1} не получилось привести к дате ", param.Name, vlaue));
                                            switch (condition)
                                             {
                                                 case "<":
                                                     if ((propertyDate < valueDate)==true)
                                                         continue;
                                                    return false;
                                                 case ">":
                                                     if ((propertyDate > valueDate)==true)
                                                         continue;
                                                     return false;
                                                 case "=":
                                                     if ((propertyDate == valueDate) == true)
                                                         anyDateEqual = true;
                                                     continue;
                                                 default:
                                                     throw new Exception(string.Format("Условие {0}  не корректно для параметра типа дата параметр {1} ", condition, param.Name)); ;
                                             }
                                         }
                                         if (condition == "=" && !anyDateEqual)
                                             return false;
                                         break;
                                     case RPrimitiveTypes.String:
                                         string propertyText = Convert.ChangeType(value, typeof(string)) as string;
                                         if( propertyText == null)
                                          throw new Exception(string.Format("У объекта {0} cвойство {1}={2} не получилось привести к строке ", filtredObject.GetType().Name, param.Name, value));
                                         bool anyStringEqual = false;
                                         foreach (object vlaue in sqlParam.Values)
                                         {
                                             string valueText = Convert.ChangeType(vlaue, typeof(string)) as string;
                                            if (valueText == null)
                                                throw new Exception(string.Format("Значение параметра {0}={1} не получилось привести к строке ", param.Name, vlaue));
                                            // Only string conditions ignore case, so "LIKE" works
                                            // as well as "like"; number and date conditions must
                                            // match exactly.
                                            switch (condition.ToLower())
                                             {
                                                 case "like":
                                                     // "like" is a case-insensitive substring test that
                                                     // every value must pass: with values ab and cd, a
                                                     // field of xABCDx is kept and abx is rejected.
                                                     if (propertyText.ToUpper().Contains(valueText.ToUpper()))
                                                         continue;
                                                    return false;
                                                 case "=":
                                                     // "=" on strings is an exact, case-sensitive
                                                     // comparison, and one matching value is enough.
                                                     if (propertyText == valueText)
                                                         anyStringEqual = true;
                                                     continue;
                                                 default:
                                                     throw new Exception(string.Format("Условие {0}  не корректно для параметра типа string параметр {1} ", condition, param.Name)); ;
                                             }
                                         }
                                         if (condition == "=" && !anyStringEqual)
                                             return false;
                                         break;
                                 }
                             }
                        }
                    }
            }
            catch (Exception ex) 
            {
                // The item being filtered when the error occurs is still accepted, because result
                // is true at this point.
                _filterError = true;
               REnvironment.Current.ShowExceptionMessage( ex);
            }

            // Reaching here means no comparison rejected the item, or an error stopped the checks.
            return result;
        }
        #endregion

        #region Свойства
        /// <summary>
        /// Список параметров отчета
        /// </summary>
        public CydaLixParameterCollection Parameters
        {
            get
            {
                // Built on first access from Report, so reading Parameters also looks up the
                // report.
                if (_parameters == null)
                    _parameters = this.getParameters();
                return _parameters;
            }
        }
        /// <summary>
        /// Описатель отчета
        /// </summary>
        public IReport Report
        {
            get
            {
                if( _report == null)
                {
                    // The report is looked up by name and cached. A null result is not cached, so
                    // the lookup repeats on the next read.
                    IReportHelper rh = ServiceLocator.Instance.Resolve<IReportHelper>();
                    _report = rh.GetReport( _reportName);
                }
                return _report;
            }
        }
        #endregion


        /// <summary>
        /// Метод (РАЗОВЫЙ) получения списка используемых параметров
        /// </summary>
        private CydaLixParameterCollection getParameters()
        {
            CydaLixParameterCollection sqlParams = new CydaLixParameterCollection();

            // Создаем параметры для отчета
            foreach (IReportParameter param in this.Report.Parameters)
            {
                // Entries are added in the report's parameter order, each read through
                // RReportParameter to get the metadata the new holder is built from.
                CydaLixParameter p = new CydaLixParameter( ( param as RReportParameter).ParameterMetaData);
                sqlParams.Add(p);
            }
            return sqlParams;
        }

        /// <summary>
        /// Возвращает true если объект не удален
        /// </summary>
        /// <param name="item"></param>
        /// <returns>Возвращает true если объект не удален</returns>
        private bool NonDeletedFilter(object item)
        {
            bool result = true;
            // Items that do not implement IBaseObject have no deleted flag and always pass this
            // check.
            IBaseObject baseOObject = item as IBaseObject;
            if (baseOObject != null)
                result = !baseOObject.Deleted;
            return result;
        }
    }
}
