/*
 * Turns a StreamRepayment schedule record into a grid row. The copy constructor copies its fields,
 * remembers the original expiration date and colours the row blue when the status code is
 * non-negative. Short-named properties (DateEnd, Perd, Sum, Scde, Agid) read and write the
 * inherited fields and raise change notifications so bound views refresh. GetShortNameStatus maps
 * a type and status code to a short label, which Status exposes and DebtTableRow extends.
 */
using System;
using QUARATOR.Common;
using System.Windows.Media;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels
{
    using QUARATOR.Agree.Agree;

    public class PercentTableRow : StreamRepayment
    {
        #region Constructors

        public PercentTableRow()
        {
            Color = Brushes.Black;
        }

        /// <summary>
        /// Chains to the default constructor so the colour starts black before the blue check below
        /// may replace it.
        /// </summary>
        public PercentTableRow(StreamRepayment sr)
            : this()
        {
            New = sr.New;
            AgreementId = sr.AgreementId;
            Type = sr.Type;
            ExpirationDate = sr.ExpirationDate;
            StartingDate = sr.StartingDate;
            AccountNumber = sr.AccountNumber;
            SumDebt = sr.SumDebt;
            PermissionDate = sr.PermissionDate;
            LastRepaymentDate = sr.LastRepaymentDate;
            UnpaidSumDebt = sr.UnpaidSumDebt;
            StatusCode = sr.StatusCode;
            FixationDate = sr.FixationDate;
            FixedSumDebt = sr.FixedSumDebt;
            IdOperationDocument = sr.IdOperationDocument;
            SourceId = sr.SourceId;
            FileId = sr.FileId;
            Rate = sr.Rate;

            // Holds the loaded expiration date so an edited DateEnd can be compared with it; it
            // raises no change notification.
            OldDateEnd = sr.ExpirationDate;

            // Codes 0, 1 and 2 turn the row blue; -1 or a null code leave it black.
            if (sr.StatusCode >= 0 && sr.StatusCode != null )
            {
                Color = Brushes.Blue;
            }
           
        }
        #endregion

        #region Свойства

        /// <summary>
        /// Дата окончания
        /// </summary>
        public DateTime? DateEnd
        {
            get { return ExpirationDate; }
            set
            {
                this.ExpirationDate = value;
                NotifyPropertyChanged(() => DateEnd);
            }
        }
        /// <summary>
        /// Предыдущая дата окончания
        /// </summary>
        public DateTime? OldDateEnd
        {
            get;
            set;
        }

        /// <summary>
        /// Дата разрешения
        /// </summary>
        public DateTime? Perd
        {
            get { return PermissionDate; }
            set
            {
                this.PermissionDate = value;
                NotifyPropertyChanged(() => Perd);
            }
        }

        /// <summary>
        /// Сумма
        /// </summary>
        public decimal? Sum
        {
            get { return SumDebt; }
            set
            {
                this.SumDebt = value;
                NotifyPropertyChanged(() => Sum);
            }
        }

        /// <summary>
        /// Статус (короткое название на понятном языке)
        /// </summary>
        public virtual string Status
        {
            get
            {
                // Computed on every read from Type and the status code; having no setter, it
                // relies on Scde's setter to raise its notification.
                return PercentTableRow.GetShortNameStatus(Type, Scde);
            }
           
        }

        /// <summary>
        /// Кодовое значение статуса
        /// </summary>
        public int? Scde
        {
            get { return StatusCode; }
            set
            {
                this.StatusCode = value;
                NotifyPropertyChanged(() => Scde);
                // Status is derived from Scde, so it is notified as well; otherwise a bound label
                // would keep showing the old text.
                NotifyPropertyChanged(() => Status);
            }
        }

        /// <summary>
        /// Цвет строки
        /// </summary>
        public Brush Color
        {
            // Falls back to black when null was assigned, so readers never get a null brush.
            get { return _color ?? Brushes.Black; }
            set
            {
                _color = value;
                NotifyPropertyChanged(() => Color);
            }
        }
        private Brush _color;

        #endregion
        
        #region Методы

        /// <summary>
        /// Alias for AgreementId that raises a change notification when set.
        /// </summary>
        public  decimal Agid
        {
            get
            {
                return AgreementId;
            }
            set
            {
                AgreementId = value;
                NotifyPropertyChanged(() => Agid);
            }
        }

        /// <summary>
        /// Получить на понятном языке статус записи графика
        /// </summary>
        /// <param name="type">Тип (комиссия, проценты долг) операции в графике</param>
        /// <param name="scde">Кодовое значение статуса</param>
        /// <returns></returns>
        public static  string GetShortNameStatus(int? type, int? scde)
        {
            // Starts empty so any pair not matched below yields an empty string, e.g. type 1 with
            // code 1, type 3, or a null type.
            string status = string.Empty;
            switch (type)
            {   //Долг
                case 0:
                    // Debt rows (type 0) are the only ones with four codes: 2 overdue, 1 repaid, 0
                    // not repaid, -1 preliminary.
                    switch (scde)   
                    {
                        case 2: status = "Просрочена"; break;
                        case 1: status = "Погашена"; break;
                        case 0: status = "Не погашена"; break;
                        case -1: status = "Предварит."; break;
                    }
                    break;
                //Проценты
                case 1:
                    // Interest and commission rows know only 0 (fixed) and -1 (not fixed); any
                    // other code gives an empty label.
                    switch (scde)
                    {
                        case 0: status = "% фиксир."; break;
                        case -1: status = "% нефиксир."; break;
                    }
                    break;
                //Комиссии
                case 2:
                    switch (scde)
                    {
                        case 0: status = "Ком. фиксир."; break;
                        case -1: status = "Ком. нефиксир."; break;
                    }
                    break;
            }
            return status;
        }   

        #endregion Методы
    }
}
