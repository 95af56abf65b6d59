using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using QUARATOR.Activity.Core;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Collection;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Controls.Xaml
{
    /// <summary>
    /// Activity of a report's filter form. It holds the report and its collection; the parameter
    /// view model it is given works on that collection, and Ok or closing the form ends the activity.
    /// </summary>
    public class FilterActivity : RBaseEditableVisualActivity
    {
        private ParameterViewModelBase m_ParameterViewModel;

        public FilterActivity(CydaLixReport report, string filterForm, CYDALIXCollection sqlCollection, string reportParameters)
        {
            Report = report;
            FilterForm = filterForm;
            SqlCollection = sqlCollection;
            ReportParameters = reportParameters;
        }

        /// <summary>
        /// Report whose parameters the form edits.
        /// </summary>
        public CydaLixReport Report { get; private set; }

        /// <summary>
        /// XAML of the filter form, if the report's own form is replaced.
        /// </summary>
        public string FilterForm { get; private set; }

        /// <summary>
        /// Report parameters as a string, in the form the grid activity takes them.
        /// </summary>
        public string ReportParameters { get; private set; }

        /// <summary>
        /// The report's filter form element the screen hands in, shown where no XAML is given.
        /// </summary>
        public FrameworkElement FilterElement { get; set; }

        /// <summary>
        /// Collection whose parameters the form edits.
        /// </summary>
        public CYDALIXCollection SqlCollection { get; set; }

        /// <summary>
        /// View model of the form's parameters. It gets this activity and, if it has none, the
        /// activity's collection.
        /// </summary>
        public ParameterViewModelBase ParameterViewModel
        {
            get { return m_ParameterViewModel; }
            set
            {
                if (m_ParameterViewModel != null)
                {
                    m_ParameterViewModel.NextEvent -= ParameterViewModel_NextEvent;
                    m_ParameterViewModel.CloseEvent -= ParameterViewModel_CloseEvent;
                }
                m_ParameterViewModel = value;
                if (m_ParameterViewModel != null)
                {
                    m_ParameterViewModel.Activity = this;
                    if (m_ParameterViewModel.SqlCollection == null)
                    {
                        m_ParameterViewModel.SqlCollection = SqlCollection;
                    }
                    m_ParameterViewModel.NextEvent += ParameterViewModel_NextEvent;
                    m_ParameterViewModel.CloseEvent += ParameterViewModel_CloseEvent;
                }
            }
        }

        /// <summary>
        /// The filter form, taken from the view of a filter shown before, over the parameter view model,
        /// put in the filter box (OK, cancel, settings) as the report step puts a form without «Next»;
        /// closing its window ends the filter as its cancel does.
        /// </summary>
        protected override IView OnGetView()
        {
            ContentControl previous = FilterElement == null ? null : FilterElement.Parent as ContentControl;
            if (previous != null)
                previous.Content = null;
            FrameworkElement form = string.IsNullOrEmpty(FilterForm) ? FilterElement : XamlReader.Parse(FilterForm) as FrameworkElement;
            RContentControl view = form == null ? new RContentControl() : (RContentControl)ReportHelper.InsertForm(true, form);
            view.Closed += (s, e) => { if (State == ActivityState.Started) ParameterViewModel_CloseEvent(s, e); };
            return view;
        }

        protected override IViewModel OnGetViewModel()
        {
            return ParameterViewModel;
        }

        /// <summary>
        /// A filter that ends lets go of its model's events, so the next filter of the grid takes the model;
        /// the model stays its view model, which the model's settings adapter reads.
        /// </summary>
        protected override void OnTerminating()
        {
            if (m_ParameterViewModel != null)
            {
                m_ParameterViewModel.NextEvent -= ParameterViewModel_NextEvent;
                m_ParameterViewModel.CloseEvent -= ParameterViewModel_CloseEvent;
            }
            base.OnTerminating();
        }

        private void ParameterViewModel_NextEvent(object sender, EventArgs e)
        {
            SetResult(new RActivityResult(ActivityResultStatus.Ok));
            Terminate();
        }

        private void ParameterViewModel_CloseEvent(object sender, EventArgs e)
        {
            SetResult(new RActivityResult(ActivityResultStatus.Cancel));
            Terminate();
        }
    }
}
