/*
 * Display and validation wrapper for one currency course that can switch between the course it was
 * built with and an earlier course. The constructor stores the given course as both Course and
 * NewCourse. GetToPrevious takes an earlier course, gives it the current course's dates, ids and
 * comment, stores it as LastCourse and checks the row. The IsChecked setter then picks which
 * course Course shows: LastCourse when checked, NewCourse when unchecked. The three rate
 * properties read and write the rates of whichever course is current and warn or report an error
 * when a rate is missing.
 */
using System;
using RCore = QUARATOR.Core;
using RBLL = QUARATOR.Business.Money;
using System.Linq.Expressions;
using RCommon = QUARATOR.Common;

namespace QUARATOR.Money.Applications.ViewModels
{
    public class RVisualValidCurrencyCourse : RCore.RValidateableObject
    {
        /// <summary>
        /// The course being shown and edited; the rate properties below always act on it.
        /// </summary>
        private RBLL.RCurrencyCourseOnDate m_Course;
        private Boolean m_IsChecked;
        /// <summary>
        /// The course given to the constructor, restored whenever the row is unchecked.
        /// </summary>
        private RBLL.RCurrencyCourseOnDate m_NewCourse;
        /// <summary>
        /// The earlier course set by GetToPrevious; while it is null the row cannot stay checked.
        /// </summary>
        private RBLL.RCurrencyCourseOnDate m_LastCourse;

        public RVisualValidCurrencyCourse(RBLL.RCurrencyCourseOnDate ccond)
        {
            m_Course = ccond;
            m_NewCourse = ccond;
            m_IsChecked = false;
        }
        public RBLL.RCurrencyCourseOnDate Course
        {
            get
            {
                return this.m_Course;
            }
            set
            {
                this.m_Course = value;
                RaisePropertyChanged(() => this.Course);
            }
        }
        public RBLL.RCurrencyCourseOnDate NewCourse
        {
            get
            {
                return this.m_NewCourse;
            }
            set
            {
                this.m_NewCourse = value;
                this.RaisePropertyChanged(() => this.NewCourse);                
            }
        }
        public RBLL.RCurrencyCourseOnDate LastCourse
        {
            get
            {
                return this.m_LastCourse;
            }
            set
            {
                this.m_LastCourse = value;
                this.RaisePropertyChanged(() => this.LastCourse);
            }
        }
        public Boolean IsChecked
        {
            get
            {
                return this.m_IsChecked;
            }
            set
            {                
                // The field is written first and may be reset below, so the notification raised at
                // the end reports the value actually kept.
                this.m_IsChecked = value;
                if (!value)
                {
                    this.Course = this.NewCourse;
                }
                else 
                {
                    // Checking with no earlier course turns the flag straight back to false and
                    // leaves Course unchanged, though both notifications are still raised.
                    if (this.LastCourse == null)
                    {
                        this.m_IsChecked = false;
                    }
                    else
                    {
                        this.Course = this.LastCourse;
                    }
                }
                this.RaisePropertyChanged(() => this.IsChecked);
                this.RaisePropertyChanged(() => this.Course);
            }
        }
        public void GetToPrevious(RBLL.RCurrencyCourseOnDate lastCourse)
        {
            if (lastCourse != null)
            {
                // These fields of the passed course object are overwritten in place, so the
                // earlier rates are used with the current course's effective date, creation data,
                // file, user, operation date and comment.
                lastCourse.DateTimeEffective = this.Course.DateTimeEffective;
                lastCourse.DateTimeCreated = this.Course.DateTimeCreated;
                lastCourse.IdFileReceived = this.Course.IdFileReceived;
                lastCourse.IdUserCreated = this.Course.IdUserCreated;
                lastCourse.OperDate = this.Course.OperDate;
                lastCourse.Comment = this.Course.Comment;
                this.LastCourse = lastCourse;
                this.Course = lastCourse;
                // Setting IsChecked assigns LastCourse to Course a second time; the two calls
                // before it have already set the same course.
                this.IsChecked = true;
            }
        }

        protected override RCore.IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            // The case labels match the names of the three rate properties marked with
            // RValidatePropertyAttribute below, and each check reads the current Course.
            RCore.IErrorCollection result = base.VirtCheckValue(propName, propValue);
            switch (propName)
            {
                case "FromBaseCurrRateWithCoefficient":
                    {
                       // A missing sale rate adds only a warning, so it does not count as an error
                       // here.
                       if (!Course.FromBaseCurrRate.HasValue)
                       {
                           result.Add(new RCommon.RWarning("TEXT", "Предупреждение: " +
                               "Не задан курс продажи по (" + this.Course.SecondCurrency.ShortName + ") " + this.Course.SecondCurrency.Name +
                               ", выраженный в (" + this.Course.BaseCurrency.ShortName + ") " + this.Course.BaseCurrency.Name));
                       }
                        break;
                    }
                case "ToBaseCurrRateWithCoefficient":
                    {
                        if (!Course.ToBaseCurrRate.HasValue)
                        {
                            result.Add(new RCommon.RWarning("TEXT", "Предупреждение: " +
                                "Не задан курс покупки по (" + this.Course.SecondCurrency.ShortName + ") " + this.Course.SecondCurrency.Name +
                                ", выраженный в (" + this.Course.BaseCurrency.ShortName + ") " + this.Course.BaseCurrency.Name));
                        }
                        break;
                    }
                case "CurrRateWithCoefficient":
                    {
                        // A missing exchange rate gives an error only when the course's exchange
                        // rate id is zero; with any other id it adds nothing.
                        if ((!Course.CurrRate.HasValue)&&(Course.ExchangeRate.ID== new decimal(0)))
                        {
                            result.Add(new RCommon.RError("TEXT", "Ошибка: " +
                                "Не задан биржевой курс по (" + this.Course.SecondCurrency.ShortName + ") " + this.Course.SecondCurrency.Name +
                                ", выраженный в (" + this.Course.BaseCurrency.ShortName + ") " + this.Course.BaseCurrency.Name));
                        }
                        break; 
                    }
            }
            return result;
        }

        [RCore.Metadata.Reflection.RValidatePropertyAttribute]
        public decimal? FromBaseCurrRateWithCoefficient
        {
            get
            {
                decimal? buff = null;
                if (Course.FromBaseCurrRateWithCoefficient.HasValue)
                {
                    // Convert.ToDecimal turns the stored double into a decimal; a NaN or infinite
                    // value, or one beyond the decimal range, throws an OverflowException.
                    buff = Convert.ToDecimal(Course.FromBaseCurrRateWithCoefficient.Value);
                }
                return buff;
            }
            set
            {
                // The value is stored as a double, so digits beyond double precision are lost, and
                // null clears the rate.
                Course.FromBaseCurrRateWithCoefficient = value.HasValue ? Convert.ToDouble(value.Value) : (double?)null;
                RaisePropertyChanged(() => this.FromBaseCurrRateWithCoefficient);
            }
        }
       
        [RCore.Metadata.Reflection.RValidatePropertyAttribute]
        public decimal? ToBaseCurrRateWithCoefficient
        {
            get
            {
                decimal? buff = null;
                if (Course.ToBaseCurrRateWithCoefficient.HasValue)
                {
                    buff = Convert.ToDecimal(Course.ToBaseCurrRateWithCoefficient.Value);
                }
                return buff;
            }
            set
            {
                // Writes the purchase rate of the current Course, so while checked the edit goes
                // into LastCourse and not into NewCourse.
                Course.ToBaseCurrRateWithCoefficient = value.HasValue ? Convert.ToDouble(value.Value) : (double?)null;
                RaisePropertyChanged(() => this.ToBaseCurrRateWithCoefficient);
            }
        }

        [RCore.Metadata.Reflection.RValidatePropertyAttribute]
        public decimal? CurrRateWithCoefficient
        {
            get
            {
                decimal? buff = null;
                if (Course.CurrRateWithCoefficient.HasValue)
                {
                    buff = Convert.ToDecimal(Course.CurrRateWithCoefficient.Value);
                }
                return buff;
            }
            set
            {
                // The exchange rate is written the same way, and it is this value that the error
                // check above reads on its next run.
                Course.CurrRateWithCoefficient = value.HasValue ? Convert.ToDouble(value.Value) : (double?)null;
                RaisePropertyChanged(() => this.CurrRateWithCoefficient);
            }
        }
    }
}
