/*
 * Holds a credit-request client that validates itself for WPF binding. The setters of
 * AverageEarnings, Birthday and Sex record or clear messages in the errors dictionary through
 * AddError and RemoveError, which raise change notifications. Error joins all messages and the
 * indexer returns one property's message, so IsRedyForCalculate is true exactly when the
 * dictionary is empty. Birthday also derives FullYears with RFullYearsConverter and checks it
 * against MinАge and MaxАge. VirtSave saves the base record, then IdentDocs, then Addresses,
 * gathering warning-only errors and rethrowing them together at the end.
 */
using System;
using System.Windows;
using QUARATOR.Agree;
using QUARATOR.Business.Client;
using QUARATOR.Business.Framework.Units;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Interfaces.Core.Common;
using QUARATOR.PDS.Interface;
using QUARATOR.Protocol;
using QUARATOR.QueryBuilder.Core;
using QUARATOR.QueryBuilder.Operands;
using QUARATOR.SpecialControls.Framework.Controls.Calculator;
using QUARATOR.Business.Address;
using QUARATOR.Common.Classes;
using QUARATOR.Framework.Controls.Common;
using QUARATOR.Interfaces;
using System.Windows.Data;
using System.ComponentModel;
using System.Collections.Generic;

namespace QUARATOR.Business.Client
{
    public class RCreditRequestСlientModel : RClient, IDataErrorInfo
    {
        #region Поля

        private bool isHasSpouse;
        private SpouseState spouseState;
        //
        // Количество иждевенцев
        //
        private int dependentsCount;

        private decimal? averageDeductions;
        private decimal? totalCommitments;

        /// <summary>
        /// Кол-во полных лет
        /// </summary>
        private int? fullYears;
        #endregion

        #region Свойства
        /// <summary>
        /// Признак наличия супруга(и)
        /// </summary>
        public bool IsHasSpouse
        {
            get
            {
                // Any state other than SpouseState.no counts as having a spouse.
                return !(this.spouseState == SpouseState.no);
            }
        }

        /// <summary>
        /// Семейный статус клиента
        /// </summary>
        public SpouseState SpouseState
        {
            get
            {
                return this.spouseState;
            }
            set
            {
                this.spouseState = value;
            }
        }

        /// <summary>
        /// Количество иждевенцев
        /// </summary>
        public int DependentsCount
        {
            get
            {
                return this.dependentsCount;
            }
            set
            {
                this.dependentsCount = value;
            }
        }

        /// <summary>
        /// Ежемесячная средняя зарплата
        /// </summary>        
        public decimal? AverageEarnings
        {
            get
            {
                return this.averageEarnings;
            }
            set
            {
                this.averageEarnings = value;
                // Null and zero both count as missing earnings. Any other value, even a negative
                // one, clears the error. The notification is raised after the error update, so
                // bindings see the new state.
                if ((this.averageEarnings == null) || ((decimal)this.averageEarnings == 0))
                {
                    AddError("AverageEarnings", "Не заданы доходы");
                }
                else RemoveError("AverageEarnings");
                this.NotifyPropertyChanged("AverageEarnings");
            }
        }

        /// <summary>
        /// Cumma выплат по другим кредитам
        /// </summary>
        public decimal? AverageDeductions
        {
            get
            {
                return this.averageDeductions;
            }
            set
            {
                this.averageDeductions = value;
            }
        }

        /// <summary>
        /// Обязательства клиента
        /// </summary>
        public decimal? TotalCommitments
        {
            get
            {
                return this.totalCommitments;
            }
            set
            {
                this.totalCommitments = value;
            }
        }
        /// <summary>
        /// Максимальный возраст
        /// </summary>
        public int MaxАge
        {
            get;   
            set;  
        }
        /// <summary>
        /// Минимальный возраст
        /// </summary>
        public int MinАge
        {
            get;
            set;
        }

        /// <summary>
        /// Дата рождения
        /// </summary>
        public DateTime? Birthday
        {
            get
            {
                return this.BITH;
            }
            set
            {
                this.BITH = value;
                // Old messages are cleared first, so each assignment revalidates from scratch. A
                // null date records an error and clears FullYears. A set date computes FullYears
                // through its private setter, which notifies bindings.
                this.RemoveError("Birthday");
                if (!this.BITH.HasValue)
                {
                    this.AddError("Birthday", "Не задана дата рождения");
                    this.FullYears = null;
                }
                else
                {
                    this.FullYears = (int)RFullYearsConverter.ConvertSt(this.Birthday.Value);
                    // The checks use MinАge and MaxАge as they are currently set. For example,
                    // with MinАge 20 an age of 19 records the 'younger than 20' message. Both
                    // checks share the 'Birthday' key, so a later message replaces an earlier one.
                    if (this.FullYears < this.MinАge)
                    {
                        this.AddError("Birthday", "Клиент не может быть моложе " + this.MinАge);
                    }
                    if (this.FullYears > this.MaxАge)
                    {
                        this.AddError("Birthday", "Клиент не может быть старше " + this.MaxАge);
                    }
                }
                this.NotifyPropertyChanged("Birthday");
            }
        }
        /// <summary>
        /// Кол-во полных лет
        /// </summary>
        public int? FullYears
        {
            get
            {
                // The age is computed lazily when there is no cached value but a birthday exists.
                // The Birthday setter keeps the cache current by assigning it on every change.
                if (this.fullYears == null && this.Birthday != null)
                {
                    this.fullYears = (int)RFullYearsConverter.ConvertSt(this.Birthday.Value);
                }
                return this.fullYears;
            }
            private set
            {
                this.fullYears = value;
                this.NotifyPropertyChanged("FullYears");
            }
        }
        /// <summary>
        /// Пол
        /// </summary>
        public SexType Sex
        {
            get
            {
                return (SexType)TSEX;
            }
            set
            {
                // The enum is stored as a short in TSEX and cast back by the getter, so SexType
                // values must fit in a short.
                TSEX = (short)value;
                if (value == SexType.undefined)
                {
                    AddError("Sex", "Не задан пол клиента");
                }
                else
                {
                    RemoveError("Sex");
                }
                NotifyPropertyChanged("Sex");
            }
        }

        public bool IsRedyForCalculate
        {
            get
            {
                // Error is empty only when no messages are recorded, so any open validation error
                // blocks calculation.
                return string.IsNullOrEmpty(Error);
            }
        }

        public bool IsRedyForNBKI
        {
            get
            {
                // Requires NAMF, NAMI and NAMO all to be non-null and non-empty. Validation errors
                // play no part here.
                return (!string.IsNullOrEmpty(NAMF)) && (!string.IsNullOrEmpty(NAMI)) && (!string.IsNullOrEmpty(NAMO));
            }
        }

        #endregion

        #region Конструктор
        public RCreditRequestСlientModel()
        {
            // The constructor assigns through the setters rather than the fields, so a new client
            // starts with errors for sex, earnings and birthday. IsRedyForCalculate stays false
            // until all three are filled. The field initializer value of averageEarnings is
            // overwritten with null here.
            this.New = true;
            Sex = SexType.undefined;
            AverageEarnings = null;
            Birthday = null;
        }

        private decimal? averageEarnings = 0;
        private SexType sex = SexType.Man;
        /// <summary>
        /// Коллекция ошибок
        /// </summary>
        protected Dictionary<string, string> errors = new Dictionary<string, string>();

        /// <summary>
        /// This constructor adds no validation errors itself. The record is read by Load for the
        /// given ID.
        /// </summary>
        public RCreditRequestСlientModel(decimal ID)
        {
            this.ID = ID;
            this.Load();
        }
        #endregion

        #region Методы
        /// <summary>
        /// Runs the base initialization first, then sets the age bounds that the Birthday setter
        /// validates against and turns on edit mode.
        /// </summary>
        protected override void Initialization()
        {
            base.Initialization();
            MaxАge = 100; // Максимальный разумный возраст
            MinАge = 20;  // По закону с 18
            this.IsEditMode = true;
        }

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // Warnings from each save step are collected here so that all three steps still run.
            // An RGeneralException that holds any non-warning error propagates at once and skips
            // the later steps.
            RErrorCollection savingErrors = new RErrorCollection();
            try
            {
                base.VirtSave(pConnection);
            }
            catch (RGeneralException ex)
            {
                if (ex.ErrorCollection.ContainsOnlyWarnings)
                {
                    savingErrors.AddRange(ex.ErrorCollection);
                }
                else throw ex;
            }

            if (IdentDocs != null)
            {
                try
                {
                    IdentDocs.Save(pConnection);
                }
                catch (RGeneralException ex)
                {
                    if (ex.ErrorCollection.ContainsOnlyWarnings)
                    {
                        savingErrors.AddRange(ex.ErrorCollection);
                    }
                    else throw ex;
                }
            }
            if (Addresses != null)
            {
                try
                {
                    Addresses.Save(pConnection);
                }
                catch (RGeneralException ex)
                {
                    if (ex.ErrorCollection.ContainsOnlyWarnings)
                    {
                        savingErrors.AddRange(ex.ErrorCollection);
                    }
                    else throw ex;
                }
            }
            // Warnings collected from any step are rethrown together as one RGeneralException
            // after everything has been saved. With no warnings, the method completes normally.
            if (savingErrors.Count > 0)
            {
                throw new RGeneralException(savingErrors);
            }
        }


        /// <summary>
        /// Добавить ошибку на возражение
        /// </summary>
        public void AddError(string PropertyName, string Error)
        {
            // If the property already has a message, only the text is replaced and the method
            // returns without raising notifications. A new key raises notifications for Error and
            // for the property, so bound controls query validation again.
            if (this.errors.ContainsKey(PropertyName))
            {
                this.errors[PropertyName] = Error;
                return;
            }
            this.errors.Add(PropertyName, Error);
            this.NotifyPropertyChanged("Error");
            this.NotifyPropertyChanged(PropertyName);
        }

        /// <summary>
        /// Убрать ошибку
        /// </summary>
        public void RemoveError(string PropertyName)
        {
            // Removing a key that is absent does nothing, so the setters may call this without
            // checking first.
            if (this.errors.ContainsKey(PropertyName))
            {
                this.errors.Remove(PropertyName);
                this.NotifyPropertyChanged(PropertyName);
                this.NotifyPropertyChanged("Error");
            }
        }

        #region Члены IDataErrorInfo

        /// <summary>
        /// Сумма всех ошибок
        /// </summary>
        public string Error
        {
            get
            {
                // Собираем ошибки в строку
                string Result = string.Empty;
                // Each message is followed by Environment.NewLine, so two errors give two lines
                // each ending in a line break. With no errors, the result stays empty.
                foreach (string key in errors.Keys)
                {
                    Result += errors[key] + Environment.NewLine;
                }
                return Result;
            }
        }

        /// <summary>
        /// Ошибка по свойсту
        /// </summary>
        public string this[string propertyName]
        {
            get
            {
                // An empty string tells WPF binding validation that the property is valid.
                if (errors.ContainsKey(propertyName))
                {
                    return errors[propertyName];
                }
                return string.Empty;
            }
        }
        #endregion
        #endregion
    }

    /// <summary>
    /// Turns a birth date into full years of age, through Convert for bindings and through
    /// ConvertSt for direct calls from the model.
    /// </summary>
    public class RFullYearsConverter : System.Windows.Data.IValueConverter
    {

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Any value that is not a DateTime, including null, makes the cast throw, and the
                // converter then returns null.
                return ConvertSt((DateTime)value);
            }
            catch
            {
                return null;
            }
        }

        public static object ConvertSt(DateTime value)
        {
            DateTime birthday = value;
            // Age is the difference in years, less one when this year's birthday has not yet come.
            // For example, today on day 10 of month 3 and a birth on day 15 of month 3 give months
            // 0 and days -5, so one is subtracted. Because && binds tighter than ||, the day check
            // applies only within the birth month.
            int years = DateTime.Today.Year - birthday.Year;
            int months = DateTime.Today.Month - birthday.Month;
            int days = DateTime.Today.Day - birthday.Day;
            if (months < 0 || months == 0 && days < 0)
                return years - 1;
            else
                return years;
        }

        public object ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion works one way only, so an age is never turned back into a date.
            return null;
        }

        #endregion
    }
}
