/*
 * A templated WPF control that lets the user pick rows from a named report and keeps each picked
 * row as a collection of column name and value pairs. Clicking the template's select button
 * resolves an IDataGridActivity, configures it from ReportName and ReportParameters for multi-row
 * selection, starts it and sets IsParentFormEnabled to false. When the activity terminates, the
 * handler runs on the UI dispatcher, unhooks itself, rebuilds SelectedObjects from the chosen rows
 * and sets IsParentFormEnabled back to true. The delete button empties SelectedObjects.
 * IsReportAccessibleForMe loads the report at most once per control and records a lookup failure
 * in Error.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Core;
using QUARATOR.Collection;
using System.Threading;
using QUARATOR.Controls.DataGridColumns;
using QUARATOR.Common;
using System.Data;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Unity.Core;
using QUARATOR.Activity.Core;
using QUARATOR.Business.TypeManager.Report.ControlActivities;
using System.Windows.Controls.Primitives;
namespace QUARATOR.View.Core
{
    /// <summary>
    /// Both parts are optional: OnApplyTemplate hooks Click only when the named element exists and
    /// is a Button.
    /// </summary>
    [TemplatePart(Name = "PART_btn", Type = typeof(Button))]
    [TemplatePart(Name = "PART_btnDelete", Type = typeof(Button))]
    
    public class ObjectFromReportSelector : RObservableContentControl
    {
        #region properties

        public static readonly DependencyProperty ButtonObjectSelectStyleProperty = DependencyProperty.Register("ButtonObjectSelectStyle", typeof(Style), typeof(ObjectFromReportSelector), new PropertyMetadata(ButtonObjectSelectStyleUpdated));
        /// <summary>
        /// Relays the dependency property change as a CLR property change notification, so
        /// listeners on the observable base also see new styles.
        /// </summary>
        private static void ButtonObjectSelectStyleUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ObjectFromReportSelector selector = d as ObjectFromReportSelector;
            selector.RaisePropertyChanged(() => selector.ButtonObjectSelectStyle);
        }

        public static readonly DependencyProperty ButtonObjectDeleteStyleProperty = DependencyProperty.Register("ButtonObjectDeleteStyle", typeof(Style), typeof(ObjectFromReportSelector), new PropertyMetadata(ButtonObjectDeleteStyleUpdated));
        private static void ButtonObjectDeleteStyleUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ObjectFromReportSelector selector = d as ObjectFromReportSelector;
            selector.RaisePropertyChanged(() => selector.ButtonObjectDeleteStyle);
        }

        public Style ButtonObjectSelectStyle
        {
            get { return (Style)GetValue(ButtonObjectSelectStyleProperty); }
            set { SetValue(ButtonObjectSelectStyleProperty, value); }
        }

        public Style ButtonObjectDeleteStyle
        {
            get { return (Style)GetValue(ButtonObjectDeleteStyleProperty); }
            set { SetValue(ButtonObjectDeleteStyleProperty, value); }
        }

        /// <summary>
        /// Used both to load the report in IsReportAccessibleForMe and as Report_Name for the
        /// selection activity.
        /// </summary>
        public static readonly DependencyProperty ReportNameProperty = DependencyProperty.Register("ReportName", typeof(string), typeof(ObjectFromReportSelector));
        public string ReportName
        {
            get
            {
                return (string)GetValue(ReportNameProperty);
            }
            set
            {
                SetValue(ReportNameProperty, value);
            }
        }

        public static readonly DependencyProperty ErrorProperty = DependencyProperty.Register("Error", typeof(string), typeof(ObjectFromReportSelector));
        public string Error
        {
            get
            {
                return (string)GetValue(ErrorProperty);
            }
            set
            {
                SetValue(ErrorProperty, value);
            }
        }

        /// <summary>
        /// The value is passed unchanged as Report_Parameters each time the select button is
        /// clicked.
        /// </summary>
        public static readonly DependencyProperty ReportParametersProperty = DependencyProperty.Register("ReportParameters", typeof(string), typeof(ObjectFromReportSelector), new PropertyMetadata(TypicalOperationParametersUpdated));
        public string ReportParameters
        {
            get
            {
                return (string)GetValue(ReportParametersProperty);
            }
            set
            {
                SetValue(ReportParametersProperty, value);
            }
        }

        private static void TypicalOperationParametersUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
        //if report take object and need drop on this object need block top level control
        public static readonly DependencyProperty IsParentFormEnabledProperty = DependencyProperty.Register("IsParentFormEnabled", typeof(bool), typeof(ObjectFromReportSelector));
        /// <summary>
        /// Set to false when a selection activity starts and back to true when it terminates, so a
        /// binding can block the enclosing form meanwhile.
        /// </summary>
        public bool IsParentFormEnabled
        {
            get { return (bool)GetValue(IsParentFormEnabledProperty); }
            set
            {
                SetValue(IsParentFormEnabledProperty, value);
            }
        }

        /// <summary>
        /// The getter stores an empty collection on first read, so it does not return null. There
        /// is no CLR setter, and callers change the selection through the returned collection.
        /// </summary>
        public static readonly DependencyProperty SelectedObjectsProperty = DependencyProperty.Register("SelectedObjects", typeof(IList<NamedValueCollection>), typeof(ObjectFromReportSelector));
        public ObservableCollectionWithViewFactory<NamedValueCollection> SelectedObjects
        {
            get
            {
                if (GetValue(SelectedObjectsProperty) == null)
                {
                    SetValue(SelectedObjectsProperty, new ObservableCollectionWithViewFactory<NamedValueCollection>());
                }
                return (ObservableCollectionWithViewFactory<NamedValueCollection>)GetValue(SelectedObjectsProperty);
            }
        }


        /// <summary>
        /// Report cached by IsReportAccessibleForMe; it stays null until a lookup succeeds.
        /// </summary>
        CydaLixReport _report;
        public bool IsReportAccessibleForMe
        {
            get
            {
                // A lookup runs only when a name is set, nothing is cached and no Error is
                // recorded. If the lookup for a report fails, Error is set and false is returned.
                // Later reads then take the else branch and keep returning false without retrying,
                // because _report is still null.
                if (!string.IsNullOrWhiteSpace(ReportName) && _report == null && string.IsNullOrWhiteSpace(Error))
                {
                    try
                    {
                        _report = CydaLixReport.GetReport(ReportName);
                        return true;
                    }
                    catch (Exception)
                    {
                        // Stores a message naming the report. The nonblank Error is what stops
                        // later retries.
                        Error = string.Format("Не найден отчет {0}", ReportName);
                        return false;

                    }
                }
                else
                {
                    return _report != null;
                }
            }
        }
        #endregion
        #region controls
        static ObjectFromReportSelector()
        {
            // Makes the theme style keyed on this type supply the control's template, which
            // contains the two named parts.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ObjectFromReportSelector), new FrameworkPropertyMetadata(typeof(ObjectFromReportSelector)));
        }

       public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Looks the parts up in the applied template; a missing or differently typed part is
            // skipped silently.
            Button btn = Template.FindName("PART_btn", this) as Button;
            if (btn != null)
                btn.Click += btn_Click;

            Button clear = Template.FindName("PART_btnDelete", this) as Button;
            if (clear != null)
                clear.Click += clear_Click;
        }

        private void btn_Click(object sender, RoutedEventArgs e)
        {
            // Configures the activity to select objects from ReportName with ReportParameters,
            // allowing several rows. Terminated is subscribed before Start so a completion raised
            // during Start is not missed.
            IDataGridActivity dataGridActivity = ServiceLocator.Instance.Resolve<IDataGridActivity>();
            dataGridActivity.Select_Object = true;
            dataGridActivity.Report_Name = ReportName;
            dataGridActivity.Report_Parameters = ReportParameters;
            dataGridActivity.SelectOnlyOneObject = false;
            dataGridActivity.Terminated += new TerminateEventHandler(SelectReportActivity_Terminated);
            dataGridActivity.Start(new ActivityParameters(), this as IVisualActivity, "Выберите ");
            // Disables the parent form only after Start returns; the termination handler
            // re-enables it.
            IsParentFormEnabled = false;
        }

        void SelectReportActivity_Terminated(IActivity sender)
        {
            // Queues the work asynchronously on the application's UI dispatcher, because
            // SelectedObjects and the dependency properties belong to the UI thread.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                new ThreadStart(delegate
                {
                    try
                    {
                        var dataGridActivity = sender as IDataGridActivity;
                        // Unsubscribing here stops handlers from piling up across repeated clicks,
                        // each of which subscribes again.
                        dataGridActivity.Terminated -= SelectReportActivity_Terminated;
                        // The previous selection is dropped first. If a row fails midway, the rows
                        // already added stay in the collection.
                        SelectedObjects.Clear();
                        if (dataGridActivity.SelectedItems != null)
                        {
                            // Each selected item is cast to CYDALIXDataRowWrapper. Any other item
                            // type throws, which the catch below reports.
                            foreach (CYDALIXDataRowWrapper x in dataGridActivity.SelectedItems)
                            {

                                // One collection per row, with one NamedValue per table column in
                                // column order. For example, a table with Id and Name columns
                                // yields two entries for each selected row.
                                NamedValueCollection rowValues = new NamedValueCollection();
                                foreach (DataColumn dataColoumn in x.Row.Table.Columns)
                                {
                                    object val = x[dataColoumn.ColumnName];
                                    rowValues.Add(new NamedValue(val, dataColoumn.ColumnName));
                                }
                                SelectedObjects.Add(rowValues);
                            }
                        }
                        else
                        {
                            SelectedObjects.Clear();
                        }

                    }
                    catch (Exception exception)
                    {
                        // Wraps the failure with a message saying the selected objects could not
                        // be set and shows it to the user instead of letting it escape the
                        // dispatcher callback.
                        REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка установки выделенных объектов", exception));
                    }
                    // Runs after both success and a caught failure, so the parent form is always
                    // re-enabled once the handler runs.
                    IsParentFormEnabled = true;
                }));
        }




        private void clear_Click(object sender, RoutedEventArgs e)
        {
            // Clears in place, so bindings to the same collection instance see the removal.
            SelectedObjects.Clear();
            // Raises a change notification under the name ObjectName after the selection is
            // emptied.
            this.RaisePropertyChanged("ObjectName");
        }
        #endregion
    }
}
