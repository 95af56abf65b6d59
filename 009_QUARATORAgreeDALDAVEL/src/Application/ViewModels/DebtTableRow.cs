/*
 * Wraps a StreamRepayment debt-schedule record as an editable grid row built on PercentTableRow.
 * It adds short-named properties (Begd, Fixd, Nros, Lrpd, Seid) that read and write the inherited
 * fields and raise change notifications. The copy constructor copies the record's fields and also
 * snapshots its last repayment date and status code into OldLrpd and OldScde, so later edits can
 * be compared with what was loaded. Status appends a fixed marker when the row has a positive
 * operation document id.
 */
using System;
using QUARATOR.Common;
using QUARATOR.Agree.Agree;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels
{
    public class DebtTableRow : PercentTableRow
    {
        #region Constructors

        public DebtTableRow()
        {
            Color = System.Windows.Media.Brushes.Black;
        }

        /// <summary>
        /// Calls this() rather than the PercentTableRow copy constructor, so the row stays black
        /// whatever its status code, and OldDateEnd is left null.
        /// </summary>
        public DebtTableRow(StreamRepayment sr)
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

            // The snapshot is read from sr, not from the properties, so it keeps the loaded values
            // after any setter runs; OldLrpd and OldScde raise no notification.
            OldLrpd = sr.LastRepaymentDate;
            OldScde = sr.StatusCode;
        }

        #endregion
        
        #region Свойства

        /// <summary>
        /// Дата начала
        /// </summary>
        public DateTime? Begd
        {
            get { return StartingDate; }
            set
            {
                this.StartingDate = value;
                NotifyPropertyChanged(() => Begd);
            }
        }

        public DateTime? Fixd
        {
            get { return FixationDate; }
            set
            {
                this.FixationDate = value;
                NotifyPropertyChanged(() => Fixd);
            }
        }
        
        public decimal? Nros
        {
            get { return UnpaidSumDebt; }
            set
            {
                this.UnpaidSumDebt = value;
                NotifyPropertyChanged(() => Nros);
            }
        }

        /// <summary>
        /// An independent auto-property, not backed by UnpaidSumDebt like Nros; the copy
        /// constructor leaves it null.
        /// </summary>
        public decimal? _Nros { get; set; }

        /// <summary>
        /// Overdue and OverdueNeedToPay are plain auto-properties with no change notification, left
        /// null by the copy constructor.
        /// </summary>
        public decimal? Overdue { get; set; }

        public decimal? OverdueNeedToPay { get; set; }

        /// <summary>
        /// Дата последнего гашения
        /// </summary>
        public DateTime? Lrpd
        {
            get { return LastRepaymentDate; }
            set
            {
                this.LastRepaymentDate = value;
                NotifyPropertyChanged(() => Lrpd);
            }
        }
        /// <summary>
        /// Дата последнего платежа (предыдущая, для сравнения)
        /// </summary>
        public DateTime? OldLrpd
        {
            get;
            set;
        }

        /// <summary>
        /// Статус (короткое название на понятном языке)
        /// </summary>
        public override string Status
        {
            get 
            {
                // A null document id counts as 0, so only a positive id adds the suffix; e.g. id
                // 15 gives the base short name followed by the marker, while null, 0 or a negative
                // id gives just the base name.
                if ((IdOperationDocument ?? 0) > 0)
                {
                    return base.Status + "(зафиксирована)";
                }
                else
                {
                    return base.Status;
                }
            }

        }

        /// <summary>
        /// Предыдущее кодовое значение статуса (для сравнения)
        /// </summary>
        public int? OldScde
        {
            get;
            set;
        }      

        /// <summary>
        /// Операция, создавшая график
        /// </summary>
        public decimal? Seid
        {
            get { return IdOperationDocument; }
            set
            {
                // Only Seid is notified here, not Status, even though Status reads this value.
                IdOperationDocument = value;
                NotifyPropertyChanged(() => Seid);
            }
        }

        #endregion
    }
}
