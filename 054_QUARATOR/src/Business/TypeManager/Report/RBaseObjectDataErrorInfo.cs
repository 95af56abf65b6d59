using System;
using System.Collections.Generic;
using System.ComponentModel;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.TypeManager.Report
{
    /// <summary>
    /// Бизнес-объект, который хранит свои ошибки и предупреждения по именам свойств и отдает
    /// их проверке WPF через IDataErrorInfo.
    /// </summary>
    public class RBaseObjectDataErrorInfo : RObject, IDataErrorInfo
    {
        public RBaseObjectDataErrorInfo()
        {
        }

        public RBaseObjectDataErrorInfo(bool isNew)
            : base(isNew)
        {
        }

        public RBaseObjectDataErrorInfo(decimal id)
            : base(id)
        {
        }

        public RBaseObjectDataErrorInfo(decimal id, string name)
            : base(id, name)
        {
        }

        #region Ошибки

        private Dictionary<string, RErrorCollection> _errorsDictionry;
        /// <summary>
        /// Ошибки и предупреждения по именам свойств; ключ есть только у свойства, у которого
        /// есть хотя бы одно сообщение.
        /// </summary>
        public Dictionary<string, RErrorCollection> ErrorsDictionry
        {
            get
            {
                if (_errorsDictionry == null)
                    _errorsDictionry = new Dictionary<string, RErrorCollection>();
                return _errorsDictionry;
            }
        }

        /// <summary>
        /// Добавляет сообщение с кодом code к свойству; сообщение с тем же кодом заменяется.
        /// useException - ошибка, иначе предупреждение.
        /// </summary>
        public void AddError(string propertyName, string code, bool useException, string errorString)
        {
            RErrorData error = new RErrorData(code, useException, errorString, propertyName, GetType().Name);
            RErrorCollection errors;
            if (ErrorsDictionry.TryGetValue(propertyName, out errors))
            {
                RError old = errors.GetErrorByCode(code);
                if (old != null)
                    errors.Remove(old);
                errors.Add(error);
            }
            else
            {
                ErrorsDictionry.Add(propertyName, new RErrorCollection(error));
            }
            NotifyPropertyChanged(propertyName);
            NotifyPropertyChanged("Error");
        }

        /// <summary>
        /// Убирает сообщение с кодом code у свойства; свойство без сообщений убирается из словаря.
        /// </summary>
        public void RemoveError(string propertyName, string code)
        {
            RErrorCollection errors;
            if (!ErrorsDictionry.TryGetValue(propertyName, out errors))
                return;
            RError error = errors.GetErrorByCode(code);
            if (error == null)
                return;
            errors.Remove(error);
            if (errors.Count == 0)
                ErrorsDictionry.Remove(propertyName);
            NotifyPropertyChanged(propertyName);
            NotifyPropertyChanged("Error");
        }

        /// <summary>
        /// Убирает все сообщения свойства.
        /// </summary>
        public new void RemoveError(string propertyName)
        {
            if (ErrorsDictionry.Remove(propertyName))
            {
                NotifyPropertyChanged(propertyName);
                NotifyPropertyChanged("Error");
            }
        }

        /// <summary>
        /// Сообщения всех свойств, по строке на свойство; пусто, если сообщений нет.
        /// </summary>
        public string Error
        {
            get
            {
                string result = String.Empty;
                foreach (KeyValuePair<string, RErrorCollection> pair in ErrorsDictionry)
                {
                    result += "Свойство \"" + pair.Key + "\" " + pair.Value.GetErrorText() + Environment.NewLine;
                }
                return result;
            }
        }

        string IDataErrorInfo.Error
        {
            get { return Error; }
        }

        /// <summary>
        /// Сообщения свойства для проверки WPF; к одним предупреждениям добавляется "$W".
        /// </summary>
        public new string this[string propertyName]
        {
            get
            {
                RErrorCollection errors;
                if (!ErrorsDictionry.TryGetValue(propertyName, out errors))
                    return String.Empty;
                bool warning;
                if (errors.HasError(out warning))
                    return errors.GetErrorText();
                return errors.GetErrorText() + "$W";
            }
        }

        /// <summary>
        /// Все сообщения объекта; наследники добавляют сообщения вложенных объектов.
        /// </summary>
        public virtual List<RErrorData> GetErrorsAndWarnings()
        {
            List<RErrorData> result = new List<RErrorData>();
            foreach (KeyValuePair<string, RErrorCollection> pair in ErrorsDictionry)
            {
                foreach (IError error in pair.Value)
                {
                    RErrorData data = error as RErrorData;
                    result.Add(data ?? new RErrorData(error.Code, error.IsError, error.Text, pair.Key, GetType().Name));
                }
            }
            return result;
        }

        #endregion
    }
}
