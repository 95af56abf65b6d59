/*
 * Holds one processing code and its description as a business object, with RLoadProcedure and
 * RSavedProperty attributes naming where each value is loaded from and saved to. Both values live
 * in private fields. The public properties ProcessingCode and ProcCodeDescription call CheckLoad
 * before reading and raise change notifications when set. ColProcessingCode reads and writes the
 * same code field directly.
 */
using System;
using System.Data;
using QUARATOR.Business.Card;
using QUARATOR.Business.Core;
using QUARATOR.Collection;
using QUARATOR.Common;

namespace QUARATOR.Card.Model.Implementation
{
    /// <summary>
    /// Процессинговый код
    /// </summary>
    [RLoadProcedure("tranz.GetProcCode", ThisOnly = true)]
    public class RProcessingCode : RBaseObject, IProcessingCode
    {
        /// <summary>
        /// Код процессинга
        /// </summary>
        private decimal _processingCode;
        [RSavedProperty("p_nP003", LoadOraType = DbParameterType.Int32, LoadDirection = ParameterDirection.Input)]
        public decimal ProcessingCode
        {
            get { CheckLoad(); return _processingCode; }
            set
            {
                _processingCode = value;

                NotifyPropertyChanged(() => this.ProcessingCode);
                NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Shares _processingCode with ProcessingCode, but its getter skips CheckLoad and its
        /// setter raises no notifications, so assigning here leaves listeners unaware of the
        /// change.
        /// </summary>
        [RSavedProperty("B79P003")]
        public decimal ColProcessingCode
        {
            get { return _processingCode; }
            set { _processingCode = value; }
        }

        /// <summary>
        /// Описание
        /// </summary>
        private string _processingCodeDescription;
        [RSavedProperty("B79PCDS")]
        public string ProcCodeDescription
        {
            get { CheckLoad(); return _processingCodeDescription; }
            set
            {
                _processingCodeDescription = value;

                NotifyPropertyChanged(() => this.ProcCodeDescription);
                NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public RProcessingCode() { }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="isNew">Признак нового объекта</param>
        public RProcessingCode(bool isNew)
            : base(isNew)
        { 
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="Id">Код процессинга</param>
        public RProcessingCode(decimal Id)
        {
            // Sets the field directly rather than through ProcessingCode, so no change
            // notification fires, and then marks the object as new.
            _processingCode = Id;
            this.New = true;
        }
    }
}
