/*
 * A WPF control that edits a date as three nullable parts (day, month, year) under a header text.
 * Each part is a dependency property so it can be bound. Month is also offered as a non-nullable
 * MonthInternal in which 0 means no month. MonthList gives the keys 0 to 12 with display names for
 * picking it. Changes to HeaderText and Month are passed on as property-changed notifications.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using QUARATOR.View.Core;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Presentation
{
    /// <summary>
    /// Interaction logic for RStoplistDateTriplet.xaml
    /// </summary>
    public partial class RStoplistDateTriplet : RObservableContentControl
    {
        public RStoplistDateTriplet()
        {
            InitializeComponent();
        }

        #region HeaderText
        /// <summary>
        /// The header defaults to an empty string and reports each change through
        /// OnHeaderTextChanged.
        /// </summary>
        public static readonly DependencyProperty HeaderTextProperty = DependencyProperty.Register("HeaderText", typeof(String), typeof(RStoplistDateTriplet), new UIPropertyMetadata(String.Empty, OnHeaderTextChanged));
        public String HeaderText
        {
            get { return (String)GetValue(HeaderTextProperty); }
            set { SetValue(HeaderTextProperty, value); }
        }
        private static void OnHeaderTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var v = d as RStoplistDateTriplet;
            // Forwards the WPF change to the control's own property-changed notification, so
            // bindings that listen for that see it.
            v.RaisePropertyChanged(() => v.HeaderText);
        }
        #endregion

        #region Day
        /// <summary>
        /// Day defaults to null and has no callback or range check, so any int or null is accepted.
        /// </summary>
        public static readonly DependencyProperty DayProperty = DependencyProperty.Register("Day", typeof(int?), typeof(RStoplistDateTriplet), new UIPropertyMetadata(null));
        public int? Day
        {
            get { return (int?)GetValue(DayProperty); }
            set { SetValue(DayProperty, value); }
        }
        #endregion
        #region Month
        public static readonly DependencyProperty MonthProperty = DependencyProperty.Register("Month", typeof(int?), typeof(RStoplistDateTriplet), new UIPropertyMetadata(null, (PropertyChangedCallback)OnMonthChanged));
        public int? Month
        {
            get { return (int?)GetValue(MonthProperty); }
            set { SetValue(MonthProperty, value); }
        }
        private static void OnMonthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var v = d as RStoplistDateTriplet;
            // The notification is raised for MonthInternal rather than Month, so bindings on the
            // integer wrapper refresh when Month is set directly.
            v.RaisePropertyChanged(() => v.MonthInternal);
        }

        public int MonthInternal
        {
            get
            {
                // A null Month reads as 0, which matches the "not set" key in MonthList.
                return Month.HasValue ? Month.Value : 0;
            }
            set
            {
                // Writing 0 clears Month to null. For example, picking key 0 sets Month to null,
                // and MonthInternal then reads back 0.
                if (value == 0)
                    Month = null;
                else
                    Month = value;
            }
        }

        /// <summary>
        /// Guards the one-time fill. Without it, a second read would Add the same keys again and
        /// throw ArgumentException.
        /// </summary>
        bool m_bFirstMonthListLoad = true;
        string m_sMonthNotSet = "<не задан>";
        /// <summary>
        /// Each control has its own dictionary, filled the first time MonthList is read.
        /// </summary>
        Dictionary<int, String> m_MonthList = new Dictionary<int, string>();
        public Dictionary<int, string> MonthList
        {
            get {
                if (m_bFirstMonthListLoad)
                {
                    m_bFirstMonthListLoad = false;
                    m_MonthList.Add(0, m_sMonthNotSet);
                    m_MonthList.Add(1, "Январь");
                    m_MonthList.Add(2, "Февраль");
                    m_MonthList.Add(3, "Март");
                    m_MonthList.Add(4, "Апрель");
                    m_MonthList.Add(5, "Май");
                    m_MonthList.Add(6, "Июнь");
                    m_MonthList.Add(7, "Июль");
                    m_MonthList.Add(8, "Август");
                    m_MonthList.Add(9, "Сентябрь");
                    m_MonthList.Add(10, "Октябрь");
                    m_MonthList.Add(11, "Ноябрь");
                    m_MonthList.Add(12, "Декабрь");
                }
                return m_MonthList;
            }
        }
        #endregion
        #region Year
        /// <summary>
        /// Year defaults to null and has no change callback or range limits.
        /// </summary>
        public static readonly DependencyProperty YearProperty = DependencyProperty.Register("Year", typeof(int?), typeof(RStoplistDateTriplet), new UIPropertyMetadata(null));
        public int? Year
        {
            get { return (int?)GetValue(YearProperty); }
            set { SetValue(YearProperty, value); }
        }
        #endregion
    }
}
