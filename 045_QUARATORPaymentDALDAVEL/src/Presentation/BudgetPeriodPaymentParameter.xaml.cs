/*
 * Edits the budget payment period as separate fields (period type, unit number, year, date or
 * numeric ID) and keeps them in step with one composed string in the Value dependency property.
 * Each field setter stores its field and calls SetValue, which rebuilds Value from all the fields,
 * or empties it while the entry is incomplete. A change to Value from outside runs ParseValue,
 * which splits the string at fixed positions back into the fields. The internalSetter flag keeps
 * SetValue's own write to Value from being parsed back into the fields.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;

using QUARATOR.Business.Payment;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Collection;
using QUARATOR.Business.LegalPayment.Budget;
using System.Collections;
using QUARATOR.View.Core;
using QUARATOR.DataExport.DALDAVEL;
using System.Globalization;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    /// <summary>
    /// Month, Quarter, HalfYear and Year are written into Value as the first two characters of
    /// their EnumUtility.GetDictionary display texts. Parsing accepts a text as a code only when
    /// its third character is "-". None, Date and CustomID have no code.
    /// </summary>
    [EnumReference()]
    public enum BudgetPeriodPaymentPeriodTypes
    {
        /// <summary>
        /// Не указан
        /// </summary>
        None,
        /// <summary>
        /// Месяц
        /// </summary>
        Month,
        /// <summary>
        /// Квартал
        /// </summary>
        Quarter,
        /// <summary>
        /// Полугодие
        /// </summary>
        HalfYear,
        /// <summary>
        /// Год
        /// </summary>
        Year,
        /// <summary>
        /// Дата
        /// </summary>
        Date,
        /// <summary>
        /// Произвольный идентификатор
        /// </summary>
        CustomID
    }

    /// <summary>
    /// Бюджетная платежка, параметр "Период"
    /// </summary>
    public partial class BudgetPeriodPaymentParameter : RObservableContentControl
    {
        #region Dependency

        /// <summary>
        /// The callback parses only writes made from outside. SetValue's own writes are skipped
        /// through internalSetter.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(String), typeof(BudgetPeriodPaymentParameter), new PropertyMetadata(new PropertyChangedCallback(ValuePropertyUpdated)));

        /// <summary>
        /// Полное значение параметра
        /// </summary>
        public String Value
        {
            get { return (String)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        #endregion

        #region Private properties

        /// <summary>
        /// True only while SetValue assigns Value, so the property callback does not re-parse the
        /// string that was just built from the fields.
        /// </summary>
        private bool internalSetter = false;
        /// <summary>
        /// These fields hold the parsed parts of Value. ParseValue writes them directly, so the
        /// setters, and with them SetValue, are not triggered while parsing.
        /// </summary>
        private BudgetPeriodPaymentPeriodTypes periodType = BudgetPeriodPaymentPeriodTypes.None;
        private DateTime? date = null;
        private Decimal? year = null;
        private String unit = null;
        private List<string> unitList = null;
        private int? customID = null;

        #endregion

        #region Public properties

        /// <summary>
        /// Тип периода
        /// </summary>
        public BudgetPeriodPaymentPeriodTypes PeriodType
        {
            get { return periodType; }
            set
            {
                periodType = value;
                RaisePropertyChanged(() => PeriodType);

                // Dropping the cached list makes UnitList rebuild its numbers for the new type on
                // the next read.
                this.unitList = null;
                RaisePropertyChanged(() => UnitList);

                this.SetValue();
            }
        }

        /// <summary>
        /// Дата
        /// </summary>
        public DateTime? Date
        {
            get { return date; }
            set
            {
                date = value;
                RaisePropertyChanged(() => Date);

                this.SetValue();
            }
        }

        /// <summary>
        /// Год
        /// </summary>
        public Decimal? Year
        {
            get { return year; }
            set
            {
                year = value;
                RaisePropertyChanged(() => Year);

                this.SetValue();
            }
        }

        /// <summary>
        /// Номер из списка (месяц, квартал и т.д.)
        /// </summary>
        public String Unit
        {
            get 
            {
                // A null unit is normalized to empty, so the getter never returns null and
                // SetValue can concatenate it.
                if (String.IsNullOrEmpty(unit))
                {
                    unit = String.Empty;
                }
                
                return unit; 
            }
            set
            {
                unit = value;
                RaisePropertyChanged(() => Unit);

                this.SetValue();
            }
        }

        /// <summary>
        /// Список возможных значений поля Unit
        /// </summary>
        public List<String> UnitList
        {
            get
            {
                // The list is built lazily and cached until a type change or ParseValue clears it.
                // Month gives "01" to "12", Quarter gives "01" to "04", HalfYear gives "01" and
                // "02", and every other type gives an empty list.
                if (unitList == null)
                {
                    unitList = new List<string>();

                    int count = 0;
                    if (PeriodType == BudgetPeriodPaymentPeriodTypes.Month)
                    {
                        count = 12;
                    }
                    else if (PeriodType == BudgetPeriodPaymentPeriodTypes.Quarter)
                    {
                        count = 4;
                    }
                    else if (PeriodType == BudgetPeriodPaymentPeriodTypes.HalfYear)
                    {
                        count = 2;
                    }

                    for (int i = 1; i <= count; i++)
                    {
                        // Two-digit numbers fit the two-character unit slot that ParseValue reads,
                        // so 3 becomes "03".
                        unitList.Add(i.ToString().PadLeft(2, '0'));
                    }
                }

                return unitList;
            }
            set
            {
                unitList = value;
                RaisePropertyChanged(() => UnitList);
            }
        }

        /// <summary>
        /// Список типов периодов
        /// </summary>
        public IDictionary<BudgetPeriodPaymentPeriodTypes, String> PeriodTypeList
        {
            get { return EnumUtility.GetDictionary<BudgetPeriodPaymentPeriodTypes>(false); }
        }

        /// <summary>
        /// Произвольный идентификатор
        /// </summary>
        public int? CustomID
        {
            get { return customID; }
            set
            {
                customID = value;
                RaisePropertyChanged(() => CustomID);

                this.SetValue();
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Парсинг значения параметра
        /// </summary>
        private static void ValuePropertyUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BudgetPeriodPaymentParameter periodParameter = d as BudgetPeriodPaymentParameter;
            if (periodParameter != null && !periodParameter.internalSetter)
            {
                periodParameter.ParseValue();
            }
        }

        /// <summary>
        /// Установка полного значения параметра
        /// </summary>
        private void SetValue()
        {
            internalSetter = true;

            // An incomplete entry, such as a quarter with no year, clears Value instead of
            // publishing a partial string.
            if (this.IsFillValue)
            {
                if (PeriodType == BudgetPeriodPaymentPeriodTypes.Date)
                {
                    // IsFillValue has already required a date for this type. The format is the
                    // same one ParseValue expects.
                    this.Value = Date.Value.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture);
                }
                else if (PeriodType == BudgetPeriodPaymentPeriodTypes.None)
                {
                    this.Value = String.Empty;
                }
                else if (PeriodType == BudgetPeriodPaymentPeriodTypes.CustomID)
                {
                    this.Value = CustomID.ToString();
                }
                else
                {
                    // Month, Quarter and HalfYear write the code, unit and year joined by dots.
                    // Year always writes "00" as its unit. For example, Quarter with Unit "03" and
                    // Year 2020 gives the quarter's two-character code followed by ".03.2020",
                    // which puts each part where ParseValue reads it.
                    this.Value = GetPeriodTypeText(PeriodType) + "." + (PeriodType == BudgetPeriodPaymentPeriodTypes.Year ? "00" : Unit) + "." + this.Year.ToString();
                }
            }
            else
            {
                this.Value = String.Empty;
            }

            internalSetter = false;
        }

        /// <summary>
        /// Заполнено ли полное значение
        /// </summary>
        public Boolean IsFillValue
        {
            get
            {
                bool fillState = false;

                // None counts as filled so that SetValue stores an empty Value for it.
                if (PeriodType == BudgetPeriodPaymentPeriodTypes.None)
                {
                    fillState = true;
                }
                else if (PeriodType == BudgetPeriodPaymentPeriodTypes.Date)
                {
                    if (Date != null)
                    {
                        fillState = true;
                    }
                }
                else if (PeriodType == BudgetPeriodPaymentPeriodTypes.Year)
                {
                    // Year > 0 is false for a null year, so a zero, negative or missing year
                    // leaves the entry unfilled.
                    if (Year > 0 && Year != null)
                    {
                        fillState = true;
                    }
                }
                else if (PeriodType == BudgetPeriodPaymentPeriodTypes.CustomID)
                {
                    if (CustomID != null)
                    {
                        fillState = true;
                    }
                }
                else
                {
                    // Month, Quarter and HalfYear need both a unit and a positive year.
                    if (!String.IsNullOrEmpty(Unit) && Year > 0 && Year != null)
                    {
                        fillState = true;
                    }
                }

                return fillState;
            }
        }

        /// <summary>
        /// Парсинг полного значения
        /// </summary>
        private void ParseValue()
        {
            // Parts are read at fixed positions: characters 0–1 are the type code, 3–4 the unit
            // and 6–9 the year. Each part is taken only when the string is long enough and
            // otherwise stays empty. For a code followed by ".03.2020" the parts are the code,
            // "03" and "2020".
            if (!String.IsNullOrEmpty(Value))
            {
                string periodTypeText = String.Empty;
                string unitText = String.Empty;
                string yearText = String.Empty;

                var valueLength = this.Value.Length;

                if (valueLength >= 1)
                {
                    periodTypeText = this.Value.Substring(0, Math.Min(2, valueLength));
                }
                if (valueLength >= 5)
                {
                    unitText = this.Value.Substring(3, 2);
                }
                if (valueLength >= 10)
                {
                    yearText = this.Value.Substring(6, 4);
                }

                // GetPeriodType also gets the whole string so that a purely numeric value can be
                // recognized as CustomID.
                this.periodType = this.GetPeriodType(periodTypeText, this.Value);

                if (this.PeriodType != BudgetPeriodPaymentPeriodTypes.Date && this.PeriodType != BudgetPeriodPaymentPeriodTypes.CustomID)
                {
                    this.unit = unitText;

                    int yearValue;
                    // A missing or non-numeric year becomes null, which leaves the entry unfilled.
                    if (int.TryParse(yearText, out yearValue))
                    {
                        this.year = yearValue;
                    }
                    else
                    {
                        this.year = null;
                    }

                    this.date = null;
                }
                else if (this.PeriodType == BudgetPeriodPaymentPeriodTypes.Date)
                {
                    this.year = null;
                    this.unit = String.Empty;
                    DateTime dataValue;
                    // A date is parsed from the whole string in the dd.MM.yyyy form that SetValue
                    // writes. On a mismatch the type stays Date with no date.
                    if (DateTime.TryParseExact(this.Value, "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out dataValue))
                    {
                        this.date = dataValue;
                    }
                    else
                    {
                        this.date = null;
                    }
                }
                else
                {
                    int customIDValue;
                    // A custom ID is parsed from the whole string, not from the fixed positions.
                    if (int.TryParse(this.Value, out customIDValue))
                    {
                        this.customID = customIDValue;
                    }
                    else
                    {
                        this.customID = null;
                    }
                }
            }
            else
            {
                // A null or empty Value resets every field to the None state.
                this.periodType = BudgetPeriodPaymentPeriodTypes.None;
                this.date = null;
                this.year = null;
                this.unit = String.Empty;
                this.customID = null;
            }

            // Notifications are raised here by hand because the fields were written directly. The
            // unit list is dropped so that it is rebuilt for the parsed type.
            this.unitList = null;

            RaisePropertyChanged(() => PeriodType);
            RaisePropertyChanged(() => UnitList);
            RaisePropertyChanged(() => Date);
            RaisePropertyChanged(() => Year);
            RaisePropertyChanged(() => Unit);
            RaisePropertyChanged(() => CustomID);
        }

        /// <summary>
        /// Получение типа периода из полного значения
        /// </summary>
        private BudgetPeriodPaymentPeriodTypes GetPeriodType(string text, string fullValue)
        {
            BudgetPeriodPaymentPeriodTypes periodType = BudgetPeriodPaymentPeriodTypes.None;

            // An empty code means None. Any other text is taken as Date unless it matches a code
            // whose display text has "-" in third place.
            if (!String.IsNullOrEmpty(text))
            {
                periodType = BudgetPeriodPaymentPeriodTypes.Date;

                var periodTypeDictionary = EnumUtility.GetDictionary<BudgetPeriodPaymentPeriodTypes>(false);

                foreach (var pair in periodTypeDictionary)
                {
                    string type = pair.Value;
                    if (type.Substring(2, 1) == "-" && type.Substring(0, 2) == text)
                    {
                        periodType = pair.Key;
                        break;
                    }
                }

                int value;
                // A string that matches no code and parses whole as an int becomes CustomID. For
                // example, "123456" becomes CustomID if "12" is not a code.
                if (periodType == BudgetPeriodPaymentPeriodTypes.Date && int.TryParse(fullValue, out value))
                {
                    periodType = BudgetPeriodPaymentPeriodTypes.CustomID;
                }
            }

            return periodType;
        }

        /// <summary>
        /// Получение текстового обозначения типа периода
        /// </summary>
        private string GetPeriodTypeText(BudgetPeriodPaymentPeriodTypes periodType)
        {
            string text = string.Empty;

            // None, Date and CustomID have no code and return empty text.
            if (periodType != BudgetPeriodPaymentPeriodTypes.None && periodType != BudgetPeriodPaymentPeriodTypes.Date && periodType != BudgetPeriodPaymentPeriodTypes.CustomID)
            {
                var periodTypeDictionary = EnumUtility.GetDictionary<BudgetPeriodPaymentPeriodTypes>(false);

                foreach (var pair in periodTypeDictionary)
                {
                    if (pair.Key == periodType)
                    {
                        // The code is the first two characters of the display text, the same part
                        // that GetPeriodType compares.
                        text = pair.Value.Substring(0, 2);
                        break;
                    }
                }
            }

            return text;
        }
        #endregion

        public BudgetPeriodPaymentParameter()
        {
            this.InitializeComponent();
        }
    }
}
