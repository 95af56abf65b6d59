/*
 * Edits an RDatePeriodDuration as a number of periods plus a period type picked from a standard
 * period-type collection. The displayed list is rebuilt on each read, labels each type for the
 * current number, and keeps only the allowed codes when a list of them is given. Every
 * dependency-property callback and every edit of the number or type ends in CheckProperty, which
 * clears and re-adds the validation errors. Changes to the number, the duration, the empty text or
 * the allowed codes also rebuild the list and reselect the current type by its ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Collection;
using QUARATOR.Core;
using QUARATOR.View.Core;
using QUARATOR.Common;

namespace QUARATOR.XamlControls.SpecialControls
{
    /// <summary>
    /// Interaction logic for DatePeriodDurationView.xaml
    /// </summary>
    public partial class DatePeriodDurationView : RObservableContentControl
    {
        public DatePeriodDurationView()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty PeriodDurationProperty = DependencyProperty.Register(
            "PeriodDuration", typeof(RDatePeriodDuration), typeof(DatePeriodDurationView),
            new PropertyMetadata(new PropertyChangedCallback(PeriodDurationUpdated)));


        public RDatePeriodDuration PeriodDuration
        {
            get => (RDatePeriodDuration)GetValue(PeriodDurationProperty);
            set => SetValue(PeriodDurationProperty, value);
        }

        public static readonly DependencyProperty EmptyPeriodTypeTextProperty = DependencyProperty.Register(
            "EmptyPeriodTypeText", typeof(string), typeof(DatePeriodDurationView),
            new PropertyMetadata(new PropertyChangedCallback(EmptyPeriodTypeTextUpdated)));
        public string EmptyPeriodTypeText
        {
            get => (string)GetValue(EmptyPeriodTypeTextProperty);
            set => SetValue(EmptyPeriodTypeTextProperty, value);
        }

        /// <summary>
        /// Has no change callback, and nothing in this class reads it.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(DatePeriodDurationView));

        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }
        private RStandardCollection periodTypeDurationCollection;
        private RStandardCollection PeriodTypeDurationCollection
        {
            get
            {
                // Cached until EmptyPeriodTypeText or AvailablePeriodTypeDuration changes; the
                // second argument is true only when EmptyPeriodTypeText is non-empty.
                if (periodTypeDurationCollection == null)
                {
                    periodTypeDurationCollection = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.PeriodType, !string.IsNullOrEmpty(this.EmptyPeriodTypeText));
                }
                return periodTypeDurationCollection;
            }

        }
        /// <summary>
        /// Like IsReadOnly, it has no callback and this class never reads it.
        /// </summary>
        public static readonly DependencyProperty HideAdditionDaysProperty =
            DependencyProperty.Register("HideAdditionDays", typeof(bool), typeof(DatePeriodDurationView));
        public bool HideAdditionDays
        {
            get => (bool)GetValue(HideAdditionDaysProperty);
            set => SetValue(HideAdditionDaysProperty, value);
        }

        /// <summary>
        /// Хранит указанные коды периода разрешенные для выбора в коллекции
        /// </summary>
        public static readonly DependencyProperty AvailablePeriodTypeDurationProperty =
            DependencyProperty.Register("AvailablePeriodTypeDuration", typeof(List<RPeriodCode>), typeof(DatePeriodDurationView),
            new PropertyMetadata(new PropertyChangedCallback(AvailablePeriodTypeDurationUpdated)));

        public List<RPeriodCode> AvailablePeriodTypeDuration
        {
            get => (List<RPeriodCode>)GetValue(AvailablePeriodTypeDurationProperty);
            set => SetValue(AvailablePeriodTypeDurationProperty, value);
        }

        public RStandardCollection PeriodTypeDurationCollectionForShow
        {
            get
            {
                // A fresh collection is built on every read, so each read yields new item objects;
                // with no PeriodDuration the collection stays empty.
                var result = new RStandardCollection();
                if (PeriodDuration != null)
                {
                    string np;
                    foreach (var item in PeriodTypeDurationCollection)
                    {
                        // The label comes from the item's code and the current number of periods,
                        // and an empty label falls back to EmptyPeriodTypeText.
                        var code = item.StringID.Symbol2Number();
                        np = RDatePeriodDuration.PeriodTypeToString(code, PeriodDuration.NumberOfPeriods);
                        RStandardCollectionItem vv = new RStandardCollectionItem(item.ID, item.StringID, string.IsNullOrEmpty(np) ? this.EmptyPeriodTypeText : np, item.Name);

                        // A null list allows every type; otherwise an item is kept only if some
                        // code's int value equals its ID, so codes with values 2 and 3 keep just
                        // the items with ID 2 and 3.
                        if (this.AvailablePeriodTypeDuration != null)
                        {
                            if (AvailablePeriodTypeDuration.Where(v => (int)v == item.ID).Count() == 0)
                            {
                                continue;
                            }
                        }
                        result.Add(vv);
                    }

                }
                return result;
            }
        }
        public decimal? NumberOfPeriods
        {
            get => PeriodDuration == null ? (decimal?)null : PeriodDuration.NumberOfPeriods;
            set
            {
                // Requires PeriodDuration to be set; the list is rebuilt afterwards because the
                // labels depend on this number.
                this.PeriodDuration.NumberOfPeriods = value;
                RaisePropertyChanged(() => NumberOfPeriods);
                RefreshPeriodTypeDurationCollection();
                CheckProperty();
            }
        }
        public IStandardCollectionItem SelectedPeriodTypeDuration
        {
            get => PeriodDuration == null ? null : PeriodDuration.PeriodType;
            set
            {
                // Requires PeriodDuration to be set; the list is not rebuilt here, since each
                // label depends on its own item's code, not on the selection.
                this.PeriodDuration.PeriodType = value;
                RaisePropertyChanged(() => SelectedPeriodTypeDuration);
                CheckProperty();
            }
        }

        private void RefreshPeriodTypeDurationCollection()
        {
            if (PeriodDuration != null)
            {
                // Raising the change makes bindings fetch a newly labelled list.
                RaisePropertyChanged(() => PeriodTypeDurationCollectionForShow);
                // Запоминаем, если null велегда запоминается даже значение по умолчанию для null (нею вывод первого в списке)
                var id = PeriodDuration.PeriodType.ID;
                // The selection is cleared first and then set to the item with the same ID from a
                // freshly built list, so it carries the new label; each write raises the change
                // and revalidates.
                SelectedPeriodTypeDuration = null;
                SelectedPeriodTypeDuration = this.PeriodTypeDurationCollectionForShow.FindByID(id);
            }
        }

        private static void PeriodDurationUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var v = d as DatePeriodDurationView;
            if (v != null)
            {
                // NumberOfPeriods is raised because its value is read through the new
                // PeriodDuration.
                v.RefreshPeriodTypeDurationCollection();
                v.RaisePropertyChanged(() => v.NumberOfPeriods);
                v.CheckProperty();
            }
        }

        private static void EmptyPeriodTypeTextUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var v = d as DatePeriodDurationView;
            if (v != null)
            {
                // Dropping the cache makes the next read fetch the collection again, with the flag
                // computed from the new text.
                v.periodTypeDurationCollection = null;
                v.RefreshPeriodTypeDurationCollection();
                v.CheckProperty();
            }
        }

        private static void AvailablePeriodTypeDurationUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var v = d as DatePeriodDurationView;
            if (v != null)
            {
                // The cache is dropped here as well, and the rebuilt list applies the new allowed
                // codes.
                v.periodTypeDurationCollection = null;
                v.RefreshPeriodTypeDurationCollection();
                v.CheckProperty();
            }
        }
        private void CheckProperty()
        {
            // Both errors are removed first so that a corrected field loses its message; with no
            // PeriodDuration nothing is re-added.
            RemoveError("NumberOfPeriods");
            RemoveError("SelectedPeriodTypeDuration");
            if (PeriodDuration != null)
            {
                // For example, a type other than None with no number gives the NumberOfPeriods
                // error, while type None is an error only when EmptyPeriodTypeText is empty, since
                // a set text makes None a valid choice.
                if (PeriodDuration.PeriodTypeCode != RPeriodCode.None && !NumberOfPeriods.HasValue)
                {
                    AddError("NumberOfPeriods", "Не указано число периодов");
                }
                if (PeriodDuration.PeriodTypeCode == RPeriodCode.None && string.IsNullOrEmpty(EmptyPeriodTypeText))
                {
                    AddError("SelectedPeriodTypeDuration", "Не указан тип периода");
                }
            }

        }
    }
}
