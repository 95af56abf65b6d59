/*
 * Holds a converter's name and parameter string as a notifying object. Both getters turn a null
 * stored value into an empty string, and both setters store the value as given and raise a change
 * notification.
 */
using System;
using QUARATOR.Common;
using QUARATOR.Core.OperationEngine.OperationImplementation;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.ExternalSystem
{
    /// <summary>
    /// Класс конвертер файлов обмена
    /// </summary>
    public class RExchangeFileConverter : RBaseObject
    {
        #region Поля
        private String converterName;
        private String converterParameters;
        #endregion

        /// <summary>
        /// Инициализация экземпляра класса <see cref="RExchangeFileConverter"/>.
        /// </summary>
        /// <param name="converterName">Название конвертера.</param>
        /// <param name="converterParameters">Параметры конвертера.</param>
        public RExchangeFileConverter(string converterName, string converterParameters)
        {
            // Goes through the property setters rather than the fields, so change notifications
            // fire during construction too.
            this.ConverterName = converterName;
            this.ConverterParameters = converterParameters;
        }

        /// <summary>
        /// Название конвертера.
        /// </summary>
        public string ConverterName
        {
            get
            {
               
                // Null or empty is replaced with String.Empty and written back to the field, so
                // callers never get null and later reads skip the check; the setter itself still
                // accepts null.
                if (String.IsNullOrEmpty(converterName))
                {
                    converterName = String.Empty;
                }
                return converterName;
            }
            set
            {
                converterName = value;
                // The lambda names the property that changed, so the notification carries its
                // name.
                RaisePropertyChanged(() => ConverterName);
            }
        }

        /// <summary>
        /// Параметры конвертера.
        /// </summary>
        public string ConverterParameters
        {
            get
            {
                if (String.IsNullOrEmpty(converterParameters))
                {
                    converterParameters = String.Empty;
                }
                return converterParameters;
            }
            set
            {
                converterParameters = value;
                RaisePropertyChanged(() => ConverterParameters);
            }
        }
    }
}
