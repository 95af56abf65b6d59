/*
 * Builds a view model that shows the postponement history of one agreement as two tables of string
 * rows. The constructor reads the agreement id and type from a HistoryPostponeActivity. If either
 * is missing, it shows an error box and terminates the activity; otherwise it calls Initial.
 * Initial loads a HistoryPostponeCollection, splits the records by the sign of Type into day
 * changes and payment postponements, sorts each group and converts every record into a TableData
 * row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Windows.Controls;
using System.Windows;
using System.Linq;
using QUARATOR.Activity.Core;
using QUARATOR.Agree.Agree;
using QUARATOR.Agree.DALDAVEL.Activity;
using QUARATOR.Common;
using QUARATOR.ViewModel.Core;
namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels
{
    class HistoryPostponeViewModel : RBaseViewModel
    {
        /// <summary>
        /// Row type for the grids. The four-argument constructor builds payment-postponement rows,
        /// with an expiry date and an amount in Nros. The three-argument constructor builds
        /// day-change rows, putting the amount in Osum and leaving Expd and Nros null.
        /// </summary>
        public class TableData
        {
            public TableData()
            {
            }

            public TableData(string type, string begd, string expd, string nros)
            {
                Type = type;
                Begd = begd;
                Expd = expd;
                Nros = nros;
            }

            public TableData(string type, string begd, string osum)
            {
                Type = type;
                Begd = begd;
                Osum = osum;
            }
            public string Type { get; set; }
            public string Begd { get; set; }
            public string Expd { get; set; }
            public string Nros { get; set; }
            public string Osum { get; set; }
        }
        /// <summary>
        /// Agid and Mbst stay 0 when the activity supplies no value, and the constructor treats 0
        /// in either field as missing.
        /// </summary>
        protected readonly decimal Agid;
        protected readonly decimal Mbst;
        private List<StreamRepayment> _postponePaymentsData;
        private IList<HistoryPostponeViewModel.TableData> _postponePayments;
        private List<StreamRepayment> _postponeDaysData;
        private IList<HistoryPostponeViewModel.TableData> _postponeDays;
        public HistoryPostponeViewModel(IActivity activity)
            : base(activity)
        {
            // This direct cast throws InvalidCastException if the activity is of any other type.
            var currentActivity = (HistoryPostponeActivity)activity;
            // Casting to object makes the null test a plain reference comparison, bypassing any ==
            // operator the parameter type may overload.
            if ((object)currentActivity.AgreementId != null && currentActivity.AgreementId.Value.HasValue)
            {
                Agid = currentActivity.AgreementId.Value.Value;
            }
            if ((object)currentActivity.TypeAgreement != null && currentActivity.TypeAgreement.Value.HasValue)
            {
                Mbst = currentActivity.TypeAgreement.Value.Value;
            }
            if (Agid == 0 || Mbst == 0)
            {
                MessageBox.Show("Не определены параметры договора для отображения истории отсрочек", "Ошибка!", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                // The constructor returns right after terminating, so Initial is not called and
                // Title stays unset.
                base.Activity.Terminate();
                return;
            }
            Initial();
            base.Title = "История отсрочек платежей и переносов даты платежа по договору " + Agid;
        }
        /// <summary>
        /// The list is created lazily, so Initial can call Add without a null check. The setter
        /// raises notification for PostponePayments, the row list, not for this property.
        /// </summary>
        public List<StreamRepayment> PostponePaymentsData
        {
            get
            {
                if (_postponePaymentsData == null)
                {
                    _postponePaymentsData = new List<StreamRepayment>();
                }
                return _postponePaymentsData;
            }
            set
            {
                _postponePaymentsData = value;
                NotifyPropertyChanged(() => PostponePayments);
            }
        }

        public IList<TableData> PostponePayments
        {
            get
            {
                if (_postponePayments == null)
                {
                    _postponePayments = new List<TableData>();
                }
                return _postponePayments;
            }
            set
            {
                _postponePayments = value;
                NotifyPropertyChanged(() => PostponePayments);
            }
        }
        /// <summary>
        /// Follows the same pattern as PostponePaymentsData, except that the setter notifies
        /// PostponeDays.
        /// </summary>
        public List<StreamRepayment> PostponeDaysData
        {
            get
            {
                if (_postponeDaysData == null)
                {
                    _postponeDaysData = new List<StreamRepayment>();
                }
                return _postponeDaysData;
            }
            set
            {
                _postponeDaysData = value;
                NotifyPropertyChanged(() => PostponeDays);
            }
        }

        public IList<TableData> PostponeDays
        {
            get
            {
                if (_postponeDays == null)
                {
                    _postponeDays = new List<TableData>();
                }
                return _postponeDays;
            }
            set
            {
                _postponeDays = value;
                NotifyPropertyChanged(() => PostponeDays);
            }
        }

        private void Initial()
        {

            var hpc = new HistoryPostponeCollection(Agid, Mbst);
            hpc.Load();
            foreach (var current in hpc)
            {
                // A null Type counts as 0. For example, Type -1 goes to the day changes, while
                // Type null or 2 goes to the payments.
                if ((current.Type ?? 0) < 0)
                {
                    PostponeDaysData.Add(current);
                }
                else
                {
                    PostponePaymentsData.Add(current);
                }
            }
            // Both lists are reassigned through their setters as sorted copies. Payments are
            // ordered by start date and, for equal dates, by Type.
            PostponeDaysData = PostponeDaysData.OrderBy(r => r.StartingDate).ToList();
            PostponePaymentsData = PostponePaymentsData.OrderBy(r => r.StartingDate).ThenBy(r => r.Type).ToList();
            foreach (var current in this.PostponeDaysData)
            {
                // A day-change row shows an empty date when StartingDate is null, and it uses
                // SumDebt as its amount.
                this.PostponeDays.Add(new TableData("День платежа",
                    current.StartingDate != null ? current.StartingDate.Value.ToShortDateString() : string.Empty,
                    current.SumDebt.ToString()));
            }

            foreach (var current in this.PostponePaymentsData)
            {
                string str = String.Empty;
                // Type 1 maps to interest and 2 to commission. Any other value, including 0 and
                // null, maps to the loan label.
                switch (current.Type ?? 0)
                {
                    case 1:
                        {
                            str = "проценты";
                            break;
                        }
                    case 2:
                        {
                            str = "комиссия";
                            break;
                        }
                    default:
                        {
                            str = "ссуда";
                            break;
                        }
                }
                // Adding rows to the list does not call NotifyPropertyChanged by itself.
                this.PostponePayments.Add(new TableData(str,
                current.StartingDate != null ? current.StartingDate.Value.ToShortDateString() : string.Empty,
                current.ExpirationDate != null ? current.ExpirationDate.Value.ToShortDateString() : string.Empty,
                    current.UnpaidSumDebt.ToString()));
            }
        }
    }
}
