/*
 * Runs a phase that generates a report as XML into a stored large string, driven by a filter form.
 * Run builds the report generation from the report name and serialized parameters, wraps it in the
 * page, creates a hidden host form and calls Initialize. Initialize must come before any filter
 * event, because the handlers use the script state, form and clob wrapper it stores. When the
 * filter changes, the filter hides, the host shows and a timer defers generation; success stores
 * the clob id and closes the filter, while failure shows the errors and reopens the filter.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using System.Windows.Forms;

using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Core.OperationEngine;
using QUARATOR.OperationEngine;
using QUARATOR.Controls;

namespace QUARATOR.TypeManager.Report.Forms
{
    /// <summary>
    /// Interaction logic for ReportGeneration2XAML.xaml
    /// </summary>

    public partial class ReportGeneration2XAML : Page
    {
        private RReportGeneration m_ReportGeneration = null;
        private IScriptState m_SS = null;

        private RForm m_Form = null;

        private Controls.Xaml.RFilterForm frmFilter;

        private NumberWrapper m_ClobID = null;

        /// <summary>
        /// A Windows Forms timer whose Tick runs later on the UI thread, after Filter_Changed has
        /// returned and its visibility and cursor changes are applied.
        /// </summary>
        private Timer m_Timer = null;

        /// <summary>
        /// Set only after a successful generation. The filter's closing handler reads it to tell a
        /// normal close from a cancel.
        /// </summary>
        private Boolean m_bGenerated = false;

        public ReportGeneration2XAML()
        {
            
            InitializeComponent();
            
            m_bGenerated = false;

            m_Timer = new Timer();
            m_Timer.Interval = 100;
            m_Timer.Tick += new EventHandler(Timer_Ticked);
        }

        public ReportGeneration2XAML(RReportGeneration reportGeneration)
        {
            InitializeComponent();

            m_Timer = new Timer();
            m_Timer.Interval = 500;
            m_Timer.Tick += new EventHandler(Timer_Ticked);

            ReportGeneration = reportGeneration;
            m_bGenerated = false;

        }

        public RReportGeneration ReportGeneration
        {
            get { return m_ReportGeneration; }
            set { m_ReportGeneration = value; }
        }

        /// <summary>
        /// Stores the state the handlers need and prepares the filter form from the report's filter
        /// XAML and collection.
        /// </summary>
        public void Initialize(IScriptState p_SS, RForm form, NumberWrapper clobID)
        {
            m_SS = p_SS;

            m_Form = form;
            m_ClobID = clobID;

            frmFilter = new Controls.Xaml.RFilterForm();
            frmFilter.Text = "Фильтр отчета " + ReportGeneration.Report.Name;
            frmFilter.isTabStopCheckBox = false;
            frmFilter.FilterChanged += new EventHandler(Filter_Changed);
            frmFilter.FormClosing += new FormClosingEventHandler(frmFilter_FormClosing);

            string xaml = ReportGeneration.Report.AnyFilterXAML;
            lbReportName.Content = ReportGeneration.Report.Name;

            frmFilter.Init(xaml, ReportGeneration.Report, ReportGeneration.Collection);
        }

        private void Timer_Ticked(object sender, EventArgs e)
        {
            m_SS.ErrorCollection.Clear();
            RErrorCollection errors = new RErrorCollection();

            // The timer is stopped first, so each filter change triggers one generation.
            m_Timer.Stop();
            using (IRSaveProvider prov = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                prov.BeginTransaction(null);
                // Generation and commit share one transaction and any exception rolls it back. A
                // RGeneralException keeps its own error collection, and any other exception
                // becomes a single SYS01 error.
                try
                {
                    RLargeStringObject clob = ReportGeneration.GenerateToXML(prov);

                    prov.Commit();

                    m_ClobID.Value = clob.ID;
                    m_bGenerated = true;
                    frmFilter.Close();

                }
                catch (RGeneralException ge)
                {
                    prov.Rollback();
                    errors = ge.ErrorCollection;
                }

                catch (Exception ge)
                {
                    prov.Rollback();
                    errors.Add(new RError("SYS01", ge.Message));
                }

            }

            // The cursor is reset on both the success and failure paths.
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;

            if (errors.Count > 0)
            {
                // On failure the host form hides and the filter comes back for another try.
                m_Form.Visible = false;
                REnvironment.Current.ValidateResultForm.ShowErrors(errors);
                frmFilter.Visible = true;
            }
        }

        private void Filter_Changed(object sender, EventArgs e)
        {
            frmFilter.Visible = false;

            m_Form.Visible = true;

            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            m_Timer.Start();
        }

        private void frmFilter_FormClosing(object sender, FormClosingEventArgs e)
        {
            // This handler also runs after the success path closes the filter, when the flag is
            // already true, so USER_CANCEL is recorded only for a close before any success.
            if (!m_bGenerated)
            {
                m_SS.AddError("USER_CANCEL", "");
            }

            m_Form.Close();
        }
    }
    public class RReportGeneration2XMLPhase : TypicalPhaseRealization
    {

        public override bool IsResizeable
        {
            get
            {
                return false;
            }
        }

        public void Run(IScriptState p_SS,
                        StringWrapper reportName,
                        StringWrapper reportParameters,
                        BoolWrapper showFilter,
                        NumberWrapper clobID)
        {

            CydaLixReport report = CydaLixReport.GetReport(reportName.Value);

            RReportGeneration reportGeneration = new RReportGeneration(report);
            reportGeneration.Parameters.Deserialize(reportParameters.Value);

            ReportGeneration2XAML reportGeneration2 = new ReportGeneration2XAML(reportGeneration);

            RForm form = RElementHost.CreateSuitableForm(reportGeneration2, true);
            form.InitialVisibility = false;
            
            // Initialize reads the report's name and filter XAML through the page's
            // ReportGeneration, which the constructor has already set. SetPhaseWindow then takes
            // the form while it is still hidden.
            reportGeneration2.Initialize(p_SS, form, clobID);


            SetPhaseWindow(form);
        }
    }
}
