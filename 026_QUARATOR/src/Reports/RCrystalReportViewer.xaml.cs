/*
 * A WPF user control wraps the Crystal Reports viewer to show a report filled from a
 * CYDALIXCollection, and replaces the viewer's own print and export buttons with handlers defined
 * here. A document reaches the viewer in one of three ways: through Init, which loads the template
 * with RCrystalReportHelper and fills it; through the TemplateFileName property; or when the bound
 * ReportCollection raises CollectionFilled and setReport binds its result table. On the first
 * Loaded event, reflection swaps the commands of the viewer's private print and export buttons for
 * new routed commands. Printing goes through RPrintController, and export shows a save dialog
 * whose filter list is built from the formats that both the viewer and the report allow. Dispose,
 * called by CrystalReportWM when its activity closes, removes a class-level TabItem command
 * binding that points at the viewer's report album, then disposes the viewer and the document.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Threading;
using System.Data;
using System.Reflection;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;
using QUARATOR.Controls.Xaml;
using QUARATOR.ReportGeneration;
using QUARATOR.View.Core.Mdi;
using CrystalDecisions.ReportAppServer.Controllers;
using SAPBusinessObjects.WPF.Viewer;
using QUARATOR.CoreActivities.DataExport.Crystall;
using QUARATOR.Collection;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using _Excel = Microsoft.Office.Interop.Excel;

namespace QUARATOR.Reports
{
    using Commands = SAPBusinessObjects.WPF.Viewer.Commands;

    /// <summary>
    /// Interaction logic for RCrystalReportViewer.xaml
    /// </summary>
    public partial class RCrystalReportViewer : UserControl, IDisposable
    {
        /// <summary>
        /// Class-level command bindings registered for TabItem. Dispose finds them once by
        /// reflection and caches them here, and every instance shares the cached collection.
        /// </summary>
        private static CommandBindingCollection g_CommandBindingCollection;

        /// <summary>
        /// Template path stored by the (collection, reportPath) constructor and read by the
        /// parameterless Init.
        /// </summary>
        private string _reportPath;
        private string _savePath;
        private CrystalDecisions.Shared.ExportFormatType _sharedExportFormatType;

        private int _printCount;

        /// <summary>
        /// Created on the first print request and reused after that. Its document is reassigned on
        /// every print, so it always prints the document shown at that moment.
        /// </summary>
        private RPrintController m_printControl;

        /// <summary>
        /// Set only by the parameterless Init, so repeated calls to that overload load and fill the
        /// report once. The full Init overload neither reads nor sets it.
        /// </summary>
        private bool _isInit;

        /// <summary>
        /// Makes the button rewiring in RCrystalReportViewer_Loaded run once. Without it, a second
        /// pass would look for a binding for the new command, find none, and do nothing, but the
        /// guard keeps this explicit.
        /// </summary>
        private bool _loaded;

        /// <summary>
        /// Kept as fields so that the Unloaded handler removes exactly the instances that
        /// OnApplyTemplate added.
        /// </summary>
        private CommandBinding fp;
        private CommandBinding lp;

        /// <summary>
        /// Свойство, показывающее, проинициализирован ли контрол
        /// </summary>
        public bool IsInit
        {
            get
            {
                return this._isInit;
            }
        }

        /// <summary>
        /// The document used for display, export and print. It may be set by the internal
        /// constructor, by Init through RCrystalReportHelper, or by setTemplate. Dispose disposes
        /// it and sets it to null.
        /// </summary>
        private ReportDocument _reportDocument;

        /// <summary>
        /// The getter casts with "as", so it returns null when the held document is a
        /// ReportDocument of another type, for example one passed to the internal constructor.
        /// setReport then does nothing, because it requires a non-null, loaded ReportDocument.
        /// </summary>
        internal RReportDocument ReportDocument
        {
            get
            {
                return _reportDocument as RReportDocument;
            }
            set { _reportDocument = value; }
        }

        /// <summary>
        /// Optional progress sink. SetDiscr and Init write to it only when it is not null.
        /// </summary>
        private ProgressRefl _progress;

        /// <summary>
        /// Контроллер коллекции данных CyviNix
        /// Идея та, что в CrystalReportViewer можно будет передать PC-коллекцию (SQL-запрос), строку подключения к БД, файл 
        /// с шаблоном отчета и он (CRViewer) сам провернет все операции по заполнению данных и отображению отчета на экран
        /// </summary>
        public CYDALIXCollection ReportCollection
        {
            get { return (CYDALIXCollection)GetValue(ReportCollectionProperty); }
            set { SetValue(ReportCollectionProperty, value); }
        }

        /// <summary>
        /// When this property changes, the callback moves the CollectionFilled subscription from
        /// the old collection to the new one. Assigning null therefore only unsubscribes.
        /// </summary>
        public static readonly DependencyProperty ReportCollectionProperty =
            DependencyProperty.Register("ReportCollection", typeof(CYDALIXCollection), typeof(RCrystalReportViewer),
            new UIPropertyMetadata(null, onReportCollectionChanged));

        /// <summary>
        /// The sender is cast with "as" and used directly, so this callback assumes it is
        /// registered only for RCrystalReportViewer instances.
        /// </summary>
        private static void onReportCollectionChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as RCrystalReportViewer).RegEvent(e.OldValue as CYDALIXCollection, e.NewValue as CYDALIXCollection);
        }

        /// <summary>
        /// Имя файла шаблона
        /// </summary>
        public string TemplateFileName
        {
            get { return (string)GetValue(TemplateFileNameProperty); }
            set { SetValue(TemplateFileNameProperty, value); }
        }

        /// <summary>
        /// Setting this property runs setTemplate, which loads a fresh RReportDocument from the
        /// named file and tries to bind the current collection to it.
        /// </summary>
        public static readonly DependencyProperty TemplateFileNameProperty =
            DependencyProperty.Register("TemplateFileName", typeof(string), typeof(RCrystalReportViewer),
            new UIPropertyMetadata(null, onTemplateFileNameChanged));

        private static void onTemplateFileNameChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as RCrystalReportViewer).setTemplate();
        }

        /// <summary>
        /// If the file is missing, a message is shown and the previous document stays in place. Any
        /// exception while loading is reported and swallowed, so a caller never sees one.
        /// </summary>
        private void setTemplate()
        {
            // A null or empty name does nothing. Clearing the property therefore does not unload
            // the current report.
            if (!string.IsNullOrEmpty(TemplateFileName))
            {
                if (!File.Exists(TemplateFileName))
                {
                    REnvironment.Current.ShowExceptionMessage("Не найден файл шаблона\"" + TemplateFileName + "\".");
                    return;


                }
                try
                {
                    // A failure to construct the document is reported here on its own. Execution
                    // then continues to Load, and any exception that follows is caught by the
                    // outer handler.
                    try { ReportDocument = new RReportDocument(); }
                    catch (Exception ex_init) { REnvironment.Current.ShowExceptionMessage("Ошибка   инициализации  RReportDocument.\n" + ex_init.ToString()); }
                    // The document is loaded before setReport runs. The report becomes visible
                    // only if the collection has already finished filling; otherwise
                    // CollectionFilled calls setReport later.
                    ReportDocument.Load(TemplateFileName);
                    setReport();
                }
                catch (Exception ex)
                {
                    REnvironment.Current.ShowExceptionMessage("Ошибка чтения шаблона \"" + TemplateFileName + "\".\n" + ex.ToString());
                }
            }
        }



        /// <summary>
        /// Static count of live instances. Every constructor increments it through the
        /// parameterless one, Dispose decrements it, and the value only feeds a debug log line.
        /// </summary>
        private static int instansCount = 0;

        /// <summary>
        /// Связывает коллекцию и реакции с ней
        /// </summary>
        /// <param name="OldValue"></param>
        /// <param name="NewValue"></param>
        private void RegEvent(CYDALIXCollection OldValue, CYDALIXCollection NewValue)
        {
            //Если на OldValue подписано событие, то отключаем его
            if (OldValue != null)
                OldValue.CollectionFilled -= NewValue_CollectionFilled;
            //Подписываемся на событие NewValue
            if (NewValue != null)
                NewValue.CollectionFilled += NewValue_CollectionFilled;
        }

        /// <summary>
        /// Заполняем отчет когда наполнится коллекция
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void NewValue_CollectionFilled(object sender, EventArgs e)
        {
            // Invoke runs setReport on the control's own dispatcher thread and blocks the thread
            // that raised the event until it returns. The viewer is therefore touched only from
            // its own thread, whichever thread fills the collection.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(delegate
            {
                setReport();
            }));
        }

        /// <summary>
        /// Присоединяем заполненную коллекцию к отчету
        /// </summary>
        private void setReport()
        {
            // All five conditions must hold: a collection, a loaded RReportDocument, a result
            // table, and the Finished state. If any one is missing, the call is silently a no-op,
            // so calling it early is harmless.
            if ((ReportCollection != null) && (ReportDocument != null) && ReportDocument.IsLoaded && (ReportCollection.ResultTable != null) && (ReportCollection.State == QUARATOR.Collection.RAsyncCollectionState.Finished))
            {

                try
                {

                    // The collection is converted to a DataTable first. A failure here reaches the
                    // outer catch and is shown as a plain message box.
                    DataTable dt = ReportHelper.CYDALIXCollection_ToDataTable(ReportCollection);
                    try
                    {
                        ReportDocument.SetDataSource(dt);
                        // Assigning ReportSource only after SetDataSource has succeeded means the
                        // viewer never shows a document with a half-set data source.
                        crystalReportViewer.ViewerCore.ReportSource = ReportDocument;
                    }
                    catch (Exception s)
                    {
                        // Errors from binding the data or assigning the source are wrapped with a
                        // hint message and sent to the environment's exception display, unlike
                        // conversion errors, which use MessageBox.
                        REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка  (возможно отсутствует секция \"startup\" в конфиг файле) ", s));
                    }


                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.ToString());
                }
            }
        }

        private void SetDiscr(string descr)
        {
            if (_progress != null)
                _progress.ProgressDescr = descr;
        }

        /// <summary>
        /// Every other constructor chains here, so the instance counter, the event hooks and the
        /// hidden owner window are set up once per instance.
        /// </summary>
        public RCrystalReportViewer()
        {
            instansCount++;
            // InitializeComponent must come first, because the following lines use the named
            // crystalReportViewer element that it creates.
            InitializeComponent();
            this.CrystalReportViewer.ShowToggleSidePanelButton = true;
            this.Loaded += new RoutedEventHandler(RCrystalReportViewer_Loaded);
            this.Unloaded += new RoutedEventHandler(RCrystalReportViewer_Unloaded);
            // Gives the viewer a new hidden Window as owner. Init and the Loaded handler clear it
            // again when the report has parameter fields, and Unloaded closes it if it is still
            // set.
            setOwner();
            // The side panel opens on the group tree when a report is shown.
            this.CrystalReportViewer.ViewerCore.ToggleSidePanel = SAPBusinessObjects.WPF.Viewer.Constants.SidePanelKind.GroupTree;

        }

        /// <summary>
        /// Конструктор для переопределения ReportDocument
        /// </summary>
        /// <param name="repDom">Класс должен быть наследован от ReportDocument</param>
        /// <param name="progress"></param>
        internal RCrystalReportViewer(ReportDocument repDom, ProgressRefl progress)
            : this()
        {
            // These fields are assigned after the chained constructor, and Init loads a document
            // only when _reportDocument is null. A document passed here is therefore kept and
            // filled rather than replaced.
            _reportDocument = repDom;
            _progress = progress;
        }

        public RCrystalReportViewer(CydaLixReport report, CYDALIXCollection collection, string reportPath,
            ProgressRefl progress     //индикатор прогресса
            , string savePath,
            ExportFormatType formatType //в зависимости от выбоа Screen or on file этот Format  переопределется
            , ExportDirection direction
            , bool fileDivision, int printCopies, IActivity activity, bool hide)
            : this()
        {
            string fileDivisionColumn = string.Empty;
            if (fileDivision)
            {
                // The division column is resolved only when fileDivision is true, so
                // collection.Columns is read only in that case. If no column can be found,
                // construction fails with an exception instead of reaching Init.
                if (!TreeCardRExport.GetFileNameColumn(report, out fileDivisionColumn, progress, collection.Columns))
                    throw new Exception("не задана колонка для деления на файлы");


            }
            // The activity and hide arguments are not forwarded. Init receives the resolved
            // column, or an empty string when the file is not divided.
            Init(report, fileDivisionColumn, collection, reportPath, progress,
            savePath,
            formatType
            , direction
            , fileDivision, printCopies);
        }

        /// <summary>
        /// Конструктор прямого вывода на печать/предпросмотр, без выполнения операции экспорта
        /// </summary>
        /// <param name="collection"></param>
        /// <param name="reportPath"></param>
        public RCrystalReportViewer(CYDALIXCollection collection, string reportPath)
            : this()
        {
            // Only the path is stored here. The report is loaded later, when the parameterless
            // Init is called.
            _reportPath = reportPath;
            // Setting the dependency property runs onReportCollectionChanged, which subscribes
            // this control to the collection's CollectionFilled event.
            ReportCollection = collection;

        }

        /// <summary>
        /// Расширенный функционал при наличии элемента CrystalReportsViewer
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RCrystalReportViewer_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler removes itself first, and the _loaded flag below covers any call that is
            // already queued.
            Loaded -= new RoutedEventHandler(RCrystalReportViewer_Loaded);
            if (_loaded)
                return;
            _loaded = true;

            // The viewer exposes no public hook for its toolbar buttons, so the private btnPrint
            // and btnExport fields are read by reflection. If a field is not found, that button
            // keeps its built-in behaviour.
            Type t = CrystalReportViewer.GetType();
            FieldInfo btnPrintField = t.GetField("btnPrint", BindingFlags.NonPublic | BindingFlags.Instance);
            if (btnPrintField != null)
            {
                Button btnPrint = (Button)btnPrintField.GetValue(CrystalReportViewer);
                if (btnPrint.Command != null)
                {
                    // The inner viewer's binding for the button's current command is searched for
                    // and removed. Its own handler then no longer runs, and the command can be
                    // replaced.
                    CommandBindingCollection cbc = this.crystalReportViewer.CommandBindings;
                    CommandBinding oldbinding = null;
                    foreach (CommandBinding cb in cbc)
                    {
                        if (cb.Command == btnPrint.Command)
                        {
                            oldbinding = cb;
                            break;

                        }
                    }
                    // The replacement happens only if the old binding was found. The new
                    // RoutedCommand is bound on this control, and a click bubbles up from the
                    // button inside it to reach that binding.
                    if (oldbinding != null)
                    {
                        this.crystalReportViewer.CommandBindings.Remove(oldbinding);
                        RoutedCommand newPrintCommand = new RoutedCommand();
                        // Print uses ExportReport_CanExecute as well, so both buttons are enabled
                        // exactly when the viewer has a report source.
                        this.CommandBindings.Add(new CommandBinding(newPrintCommand, PrintReport, ExportReport_CanExecute));
                        btnPrint.Command = newPrintCommand;
                    }
                }
            }

            FieldInfo btnExportField = t.GetField("btnExport", BindingFlags.NonPublic | BindingFlags.Instance);
            if (btnExportField != null)
            {
                Button btnExport = (Button)btnExportField.GetValue(CrystalReportViewer);
                if (btnExport.Command != null)
                {
                    CommandBindingCollection cbc = this.crystalReportViewer.CommandBindings;
                    CommandBinding oldbinding = null;
                    foreach (CommandBinding cb in cbc)
                    {
                        if (cb.Command == btnExport.Command)
                        {
                            oldbinding = cb;
                            break;

                        }
                    }
                    if (oldbinding != null)
                    {
                        this.crystalReportViewer.CommandBindings.Remove(oldbinding);
                        RoutedCommand newExportCommand = new RoutedCommand();
                        this.CommandBindings.Add(new CommandBinding(newExportCommand, ExportReport_Executed, ExportReport_CanExecute));
                        btnExport.Command = newExportCommand;
                    }
                }
            }

            // The same parameter-field check as in Init is repeated here for documents that were
            // supplied before the control loaded.
            if (_reportDocument != null && _reportDocument.ParameterFields != null &&
                _reportDocument.ParameterFields.Count > 0)
            {
                crystalReportViewer.Owner = null; // double CrystalReportsViewer
            }
            if (_reportDocument != null)
            {
                // The document is re-assigned on load, so a document set before the visual tree
                // existed is shown once the control appears.
                crystalReportViewer.ViewerCore.ReportSource = _reportDocument;
            }
        }

        private static int _storedIndex = 0;


        /// <summary>
        /// Replaces the viewer's own print action. The print dialog and the printing itself go
        /// through RPrintController, which receives both the raw document and the album's main
        /// document.
        /// </summary>
        private void PrintReport(object sender, ExecutedRoutedEventArgs e)
        {

            if (m_printControl == null)
            {
                m_printControl = new RPrintController();
                m_printControl.Owner = this;
            }

            // The document and the main document are refreshed on every call, because the shown
            // report may have changed since the controller was created.
            m_printControl._reportDocument = _reportDocument;
            m_printControl.CurrentDoc = ReportAlbum.MainDoc;

            bool? result = m_printControl.ShowPrintDialog();

            // Printing starts only when the dialog returns true. A null or false result, meaning
            // the dialog was closed or cancelled, does nothing.
            if (result.GetValueOrDefault() && result.HasValue)
            {
                try
                {

                    // WorkingInProgress and WorkingDone bracket the print on the viewer core. The
                    // finally block makes sure WorkingDone is sent even if Print throws.
                    Commands.WorkingInProgress.Execute(null, ViewerCore);

                    m_printControl.Print();

                }
                finally
                {
                    Commands.WorkingDone.Execute(null, ViewerCore);

                }
            }
        }

        /// <summary>
        /// Removes the first-page and last-page bindings added in OnApplyTemplate, and closes the
        /// hidden owner window if one is still attached.
        /// </summary>
        private void RCrystalReportViewer_Unloaded(object sender, RoutedEventArgs e)
        {
            this.Unloaded -= new RoutedEventHandler(RCrystalReportViewer_Unloaded);
            this.CommandBindings.Remove(lp);
            this.CommandBindings.Remove(fp);
            // The owner is null when the report had parameter fields, because Init or the Loaded
            // handler cleared it. In that case there is nothing to close.
            Window w = crystalReportViewer.Owner;
            if (w != null)
                w.Close();

        }

        /// <summary>
        /// Binds the viewer's first-page and last-page commands on this control, so that their
        /// enabled state follows the CanExecute handlers below, which are based on page numbers.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            fp = new CommandBinding(Commands.FirstPageCommand, FirstPage_Executed, FirstPage_CanExecute);
            lp = new CommandBinding(Commands.LastPageCommand, LastPage_Executed, LastPage_CanExecute);
            this.CommandBindings.Add(fp);
            this.CommandBindings.Add(lp);
        }

        /// <summary>
        /// A new owner Window is attached only when the viewer exists and has no owner yet, so
        /// calling this again does not replace an existing owner.
        /// </summary>
        private void setOwner()
        {
            if (crystalReportViewer != null && crystalReportViewer.Owner == null)
            {
                Window w = new Window();
                crystalReportViewer.Owner = w;
            }
        }

        public CrystalReportsViewer CrystalReportViewer
        {
            get
            {
                return crystalReportViewer;
            }
        }

        /// <summary>
        /// A convenience overload for screen display. It uses the bound ReportCollection and the
        /// stored _reportPath, and passes no report description, no progress sink and no file
        /// division.
        /// </summary>
        public void Init()
        {
            if (_isInit)
                return;
            // Direction is Screen and printCopies is 0. Init still loads and fills the document
            // and shows it in the viewer.
            Init(null, string.Empty, ReportCollection, _reportPath, null,
            "",
            null,//в зависимости от выбоа Screen or on file этот Format  переопределется
           new ExportDirection(ExportDirection.DirectionType.Screen),
           false, 0);
            _isInit = true;
        }

        /// <summary>
        /// Checks the template file, loads the document unless one is already held, fills it from
        /// sqlCollection through RCrystalReportHelper.setDataSet, and hands it to the viewer.
        /// savePath is used only in the progress text.
        /// </summary>
        public void Init(CydaLixReport report, string reportFileNameColumn, CYDALIXCollection sqlCollection, string reportPath,
            ProgressRefl progress,     //индикатор прогресса
            string savePath,
            ExportFormatType formatType //в зависимости от выбоа Screen or on file этот Format  переопределется
            , ExportDirection direction
            , bool fileDivision, int printCopies
            )
        {
            _progress = progress;
            // A missing template is reported both as an exception message and, when a progress
            // sink is present, as an error flag with text. Nothing is loaded in that case.
            if (!File.Exists(reportPath))
            {
                REnvironment.Current.ShowExceptionMessage(new Exception("Не найден шаблон отчета\n" + reportPath));
                if (progress != null)
                {
                    progress.Error = true;
                    progress.ProgressDescr = "Не найден шаблон отчета\n" + reportPath;
                }
                return;
            }
            try
            {
                // The document is loaded only when none is held, so a document given to the
                // internal constructor is not overwritten.
                if (_reportDocument == null)
                {
                    _reportDocument = RCrystalReportHelper.ReportDocumentLoad(reportPath, progress);
                }
                if (_reportDocument != null && _reportDocument.ParameterFields != null &&
                    _reportDocument.ParameterFields.Count > 0)
                {
                    crystalReportViewer.Owner = null; // double CrystalReportsViewer
                }

                // Filling happens before ReportSource is set, so the viewer shows the document
                // with its data already bound.
                RCrystalReportHelper.setDataSet(_reportDocument, report, sqlCollection, progress);
                crystalReportViewer.ViewerCore.ReportSource = _reportDocument;
                // Progress text is written only when a progress sink exists, because SetDiscr
                // checks for null.
                SetDiscr("Документ выведен на экран" + savePath);
            }
            catch (Exception ex)
            {
                // Failures are logged to the protocol and also shown to the user. The method then
                // returns normally, so callers cannot tell from the call itself that it failed.
                REnvironment.Current.Protocol.PutExceptionMessage(ex);
                REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка  ", ex));

            }
        }

        public bool EnableToolTips
        {
            get
            {
                return this.crystalReportViewer.EnableToolTips;
            }
            set
            {
                this.crystalReportViewer.EnableToolTips = value;
            }
        }

        public bool ShowLogo
        {
            get
            {
                return this.CrystalReportViewer.ShowLogo;
            }
            set
            {
                this.CrystalReportViewer.ShowLogo = value;
            }
        }

        public ViewerCore ViewerCore
        {
            get
            {
                return this.CrystalReportViewer.ViewerCore;
            }
        }
        /// <summary>
        /// Enabled only when a report is shown and the current page is after the first. For
        /// example, on page 1 the command is disabled, and on page 2 it is enabled.
        /// </summary>
        private void FirstPage_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewerCore != null && ViewerCore.ReportSource != null)
            {
                e.CanExecute = ViewerCore.CurrentPageNumber > 1;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        private void FirstPage_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ViewerCore.ShowFirstPage();
        }

        /// <summary>
        /// Enabled only while the current page is before the last one. For example, on page 3 of 5
        /// it is enabled, and on page 5 of 5 it is disabled.
        /// </summary>
        private void LastPage_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewerCore != null && ViewerCore.ReportSource != null)
            {
                e.CanExecute = ViewerCore.CurrentPageNumber < ViewerCore.TotalPageNumber;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        private void LastPage_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ViewerCore.ShowLastPage();
        }

        /// <summary>
        /// Shared by the replaced print and export commands. Both are enabled whenever the viewer
        /// has any report source.
        /// </summary>
        private void ExportReport_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewerCore != null && ViewerCore.ReportSource != null)
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        private void ExportReport_Executed(object sender, ExecutedRoutedEventArgs e)
        {


            ExportReport(this);
        }

        /// <summary>
        /// Builds a save dialog from the allowed formats, maps the chosen filter back to an export
        /// format and its options, and exports the album's main document to the chosen file.
        /// Cancelling the dialog or a sub-dialog returns without exporting.
        /// </summary>
        private static void ExportReport(RCrystalReportViewer rCrystalReportViewer)
        {

            // The album comes from a private field read by reflection. It is used without a null
            // check, so this path relies on that field existing on the viewer core.
            ReportAlbum rpa = rCrystalReportViewer.ReportAlbum;

            Microsoft.Win32.SaveFileDialog dialog;

            MainReportDocument mainDoc = rpa.MainDoc;

            ExportOptions exportOpts = null;
            string extension = string.Empty;

            if (mainDoc != null)
            {
                dialog = new Microsoft.Win32.SaveFileDialog();
                dialog.RestoreDirectory = true;

                int num;
                // formatNames is filled with empty strings, so an unfilled slot maps to the
                // default case of the switch below.
                string[] formatNames = new string[13];
                for (num = 0; num < 13; num++)
                {
                    formatNames[num] = string.Empty;
                }
                int index = 0;
                // filter out unlicensed export formats
                int mask = rCrystalReportViewer.crystalReportViewer.ViewerCore.AllowedExportFormats &
                           mainDoc.ReportAvailableExportFormats;

                if (mainDoc != null && mask != 0)
                {
                    dialog.FileName = mainDoc.ReportInfo.ReportTitle;
                    // MadeDialog fills the filter and the name table in the same order and returns
                    // how many entries it added.
                    index = MadeDialog(dialog, formatNames, index, mask);

                    bool? dialogResult;
                    // If ShowDialog throws InvalidOperationException, the dialog is shown a second
                    // time with an empty file name, so a report title that the dialog rejects does
                    // not block the export. An exception on the retry propagates.
                    try
                    {
                        dialogResult = dialog.ShowDialog();
                    }
                    catch (System.InvalidOperationException)
                    {
                        dialog.FileName = string.Empty;
                        dialogResult = dialog.ShowDialog();
                    }
                    if (!dialogResult.GetValueOrDefault())
                    {
                        return;
                    }

                    // The chosen filter is stored statically, so the next export dialog, in any
                    // viewer instance, opens on the same position.
                    _storedIndex = dialog.FilterIndex;
                    exportOpts = new ExportOptions();
                    // The format type is set to a default before the switch, and every matched
                    // case overwrites it.
                    exportOpts.ExportFormatType = CrystalDecisions.Shared.ExportFormatType.CrystalReport;
                    // FilterIndex is 1-based while formatNames is 0-based; for example, picking the
                    // third filter gives filterIndex = 2.
                    int filterIndex = dialog.FilterIndex - 1;
                    string formatName = string.Empty;

                    // An index past the filled entries leaves formatName empty, which falls to the
                    // default case and cancels the export.
                    if (filterIndex < index)
                    {
                        formatName = formatNames[filterIndex];
                    }

                    extension = string.Empty;
                    // Each case sets the Crystal export type and the extension that is appended to
                    // the file name later. TXT, ExcelRecord and ExcelWorkbook also open their own
                    // options dialog first.
                    switch (formatName)
                    {
                        case "PDF":
                            exportOpts.ExportFormatType = CrystalDecisions.Shared.ExportFormatType.PortableDocFormat;
                            extension = ".pdf";
                            break;

                        case "CSV":
                            exportOpts.ExportFormatType = CrystalDecisions.Shared.ExportFormatType.CharacterSeparatedValues;
                            extension = ".csv";
                            break;

                        case "Excel":
                            exportOpts.ExportFormatType = CrystalDecisions.Shared.ExportFormatType.Excel;
                            // Excel (97-2003) export uses fixed options: columns are not given a
                            // constant width, and the whole report is exported.
                            CrystalDecisions.Shared.ExcelFormatOptions converts = new ExcelFormatOptions();
                            converts.ExcelUseConstantColumnWidth = false;
                            converts.ExcelAreaType = AreaSectionKind.WholeReport;
                            exportOpts.FormatOptions = converts;
                            extension = ".xls";
                            break;

                        case "ExcelRecord":
                            exportOpts.ExportFormatType = CrystalDecisions.Shared.ExportFormatType.ExcelRecord;
                            // Both data-only Excel formats take their options from the shared
                            // Excel options dialog.
                            SetExcelOptions(exportOpts);
                            extension = ".xls";
                            break;

                        case "Word":
                            exportOpts.ExportFormatType = CrystalDecisions.Shared.ExportFormatType.WordForWindows;
                            extension = ".doc";
                            break;

                        case "RTF":
                            exportOpts.ExportFormatType = CrystalDecisions.Shared.ExportFormatType.RichText;
                            extension = ".rtf";
                            break;

                        case "RPT":
                            exportOpts.ExportFormatType = CrystalDecisions.Shared.ExportFormatType.CrystalReport;
                            extension = ".rpt";
                            break;

                        case "ERTF":
                            exportOpts.ExportFormatType = CrystalDecisions.Shared.ExportFormatType.EditableRTF;
                            extension = ".rtf";
                            break;

                        case "XML":
                            exportOpts.ExportFormatType = CrystalDecisions.Shared.ExportFormatType.Xml;
                            extension = ".xml";
                            break;

                        case "TXT":
                            exportOpts.ExportFormatType = CrystalDecisions.Shared.ExportFormatType.Text;
                            // The text options dialog is modal. If it reports Cansel, the export
                            // stops; otherwise its TextFormatOptions become the format options.
                            RTextExportDialog exp = new RTextExportDialog();
                            exp.ShowDialog();
                            if (exp.Model.Cansel)
                                return;
                            exportOpts.FormatOptions = exp.Model.TextFormatOptions;
                            extension = ".txt";
                            break;
                        case "RPTR":
                            exportOpts.ExportFormatType = CrystalDecisions.Shared.ExportFormatType.RPTR;
                            extension = ".rptr";
                            break;

                        case "ExcelWorkbook":
                            exportOpts.ExportFormatType = CrystalDecisions.Shared.ExportFormatType.ExcelWorkbook;
                            SetExcelOptions(exportOpts);
                            extension = ".xlsx";
                            break;

                        default:
                            return;
                    }
                }
                ExportRequestContext reportExportInfo = new ExportRequestContext();
                reportExportInfo.ExportInfo = exportOpts;
                // The export goes ahead only when the main document accepts the request context
                // built from the chosen options.
                if (mainDoc.GetRequestContext(reportExportInfo))
                {
                    string fileName = dialog.FileName;
                    // The extension is appended when the typed name does not already end with it.
                    // For example, "Report" exported as PDF becomes "Report.pdf", while
                    // "Report.pdf" stays as it is.
                    if (System.IO.Path.GetExtension(fileName) != extension)
                    {
                        fileName = fileName + extension;
                    }

                    // The current override cursor is saved so that the finally block can restore
                    // it after the wait cursor, even if the export throws.
                    System.Windows.Input.Cursor cursor = System.Windows.Input.Mouse.OverrideCursor;

                    // The export proceeds when the file does not exist yet, or when it exists and
                    // FileHelper reports that it is not locked. A locked file gets a message and
                    // no export.
                    if (!File.Exists(fileName) || !FileHelper.IsFileLocked(fileName))
                    {
                        try
                        {
                            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                            mainDoc.Export(reportExportInfo, fileName);
                        }
                        catch (Exception exception)
                        {
                            System.Windows.MessageBox.Show(exception.Message);
                        }
                        finally
                        {
                            System.Windows.Input.Mouse.OverrideCursor = cursor;
                        }
                    }
                    else
                    {
                        System.Windows.MessageBox.Show("Файл \"" + fileName + "\" занят другим приложением. ");
                    }



                }
            }
        }

        /// <summary>
        /// Shows the Excel options dialog modally. The ExcelDataOnlyFormatOptions it holds when it
        /// closes become the export's format options.
        /// </summary>
        private static void SetExcelOptions(ExportOptions exportOpts)
        {
            ExcelExportDialogView excV = new ExcelExportDialogView();
            excV.ShowDialog();

            ExcelDataOnlyFormatOptions converts = excV.ExcelFormatOptions;
            exportOpts.FormatOptions = converts;
        }

        /// <summary>
        /// Appends a "label|pattern" pair to the filter for each allowed format and records the
        /// matching name in formatNames at the same position. The dialog's 1-based FilterIndex
        /// therefore maps to formatNames[FilterIndex - 1].
        /// </summary>
        private static int MadeDialog(Microsoft.Win32.SaveFileDialog dialog, string[] formatNames, int index, int mask)
        {
            dialog.Title = "Экспорт отчета";
            string separator = "|";
            string filter = string.Empty;
            // Text is always offered, whatever bits the mask holds; every other entry needs its
            // own bit in the mask.
            if (index < 13)
            {
                // Text is always entry 0, so FilterIndex 1 always selects TXT, and the filter is
                // never empty even when the mask is 0.
                filter = filter + "Текст (*.txt)|*.txt" + separator;
                formatNames[index] = "TXT";
                index++;
            }
            // Worked example: with a mask of 0x1 | 0x2, the list is TXT, PDF, Excel, and 3 is
            // returned. Choosing the second filter then selects formatNames[1], which is "PDF".
            if ((index < 13) && ((mask & 0x10) != 0))
            {
                filter = filter + "Crystal Reports (*.rpt)|*.rpt" + separator;
                formatNames[index] = "RPT";
                index++;
            }
            if ((index < 13) && ((mask & 0x100) != 0))
            {
                filter = filter + "Crystal Reports Read-Only (*.rptr)|*.rptr" + separator;
                formatNames[index] = "RPTR";
                index++;
            }
            if ((index < 13) && ((mask & 1) != 0))
            {
                filter = filter + "PDF (*.pdf)|*.pdf" + separator;
                formatNames[index] = "PDF";
                index++;
            }
            if ((index < 13) && ((mask & 0x400) != 0))
            {
                filter = filter + "Character Separated Values (CSV) (*.csv)|*.csv" + separator;
                formatNames[index] = "CSV";
                index++;
            }
            if ((index < 13) && ((mask & 2) != 0))
            {
                filter = filter + "Microsoft Excel (97-2003) (*.xls)|*.xls" + separator;
                formatNames[index] = "Excel";
                index++;
            }
            if ((index < 13) && ((mask & 0x20) != 0))
            {
                filter = filter + "Microsoft Excel (97-2003) - только данные (*.xls)|*.xls" + separator;
                formatNames[index] = "ExcelRecord";
                index++;
            }
            if ((index < 13) && ((mask & 0x200) != 0))
            {
                filter = filter + "Книга Microsoft Excel - только данные (*.xlsx)|*.xlsx" + separator;
                formatNames[index] = "ExcelWorkbook";
                index++;
            }
            if ((index < 13) && ((mask & 4) != 0))
            {
                filter = filter + "Microsoft Word (97-2003) (*.doc)|*.doc" + separator;
                formatNames[index] = "Word";
                index++;
            }
            if ((index < 13) && ((mask & 0x40) != 0))
            {
                filter = filter + "Microsoft Word (97-2003) - с редактированием (*.rtf)|*.rtf" + separator;
                formatNames[index] = "ERTF";
                index++;
            }
            if ((index < 13) && ((mask & 8) != 0))
            {
                filter = filter + "Текст в формате RTF (*.rtf)|*.rtf" + separator;
                formatNames[index] = "RTF";
                index++;
            }
            if ((index < 13) && ((mask & 0x80) != 0))
            {
                // This last entry adds no trailing separator. Earlier entries do, and the trim
                // below removes the trailing one when XML is not offered.
                filter = filter + "XML (*.xml)|*.xml";
                formatNames[index] = "XML";
                index++;
            }

            // Removes the trailing "|" left by the last pair that was added. A dangling separator
            // would make the Filter string invalid for the dialog.
            if (filter.EndsWith(separator))
            {
                filter = filter.Substring(0, filter.Length - separator.Length);
            }

            dialog.Filter = filter;
            // The stored index is restored only when it is positive, so the first export opens on
            // the dialog's default filter.
            if (RCrystalReportViewer._storedIndex > 0)
            {
                dialog.FilterIndex = RCrystalReportViewer._storedIndex;
            }
            // Returns how many entries were added; the caller uses it to bound lookups into
            // formatNames.
            return index;
        }

        /// <summary>
        /// Reads the viewer core's private reportAlbum field by reflection. It returns null when
        /// that field is not found, and Dispose checks for that case.
        /// </summary>
        protected ReportAlbum ReportAlbum
        {
            get
            {
                ReportAlbum album = null;
                Type t = crystalReportViewer.ViewerCore.GetType();
                FieldInfo f = t.GetField("reportAlbum", BindingFlags.NonPublic | BindingFlags.Instance);
                if (f != null)
                {
                    album = (ReportAlbum)f.GetValue(crystalReportViewer.ViewerCore);

                }
                return album;
            }
        }

        /// <summary>
        /// Вызывается при закрытии окна. Убирает обрабочик события  <code>  Executed = Executed </code>  у CommandBinding
        /// для определенных типов элементов (по умолчанию - TabItem)
        /// 
        /// в методе вызывем д-з на задние элементы _classCommandBindings и удаляем нужнык
        /// </summary>
        public void Dispose()
        {
            // The counter is decremented and logged before any cleanup, so the debug log shows how
            // many instances remain.
            instansCount--;
            REnvironment.Current.Protocol.PutDebugMessage("вызван метод RCrystalReportViewer.Dispose() осталось в памяти " + instansCount);
            ReportAlbum rpa = this.ReportAlbum;
            if (rpa != null)
            {
                Type type = null;
                FieldInfo f = null;

                // The lookup runs only while the cache is empty. Later calls, from any instance,
                // reuse the collection found the first time.
                if (g_CommandBindingCollection == null)
                {
                    type = typeof(CommandManager);
                    f = type.GetField("_classCommandBindings", BindingFlags.NonPublic | BindingFlags.Static);
                    if (f != null)
                    {
                        // CommandManager keeps class-level bindings in a private static
                        // HybridDictionary keyed by element type. Only the TabItem entry is taken.
                        HybridDictionary hd = (HybridDictionary)f.GetValue(null);
                        g_CommandBindingCollection = hd[typeof(TabItem)] as CommandBindingCollection;
                    }
                }
                CommandBindingCollection cbc = g_CommandBindingCollection;

                //найдем command binding, ссылающийся на обработчик Executed объекта rpa
                if (cbc != null)
                {
                    // Each binding's private Executed delegate is read, and its invocation list is
                    // searched for a handler whose target is this viewer's report album. Such a
                    // static binding would otherwise keep the album reachable after the viewer
                    // closes.
                    type = typeof(CommandBinding);
                    f = type.GetField("Executed", BindingFlags.NonPublic | BindingFlags.Instance);
                    CommandBinding cbToDelete = null;
                    foreach (CommandBinding cb in cbc)
                    {
                        ExecutedRoutedEventHandler handler = (ExecutedRoutedEventHandler)f.GetValue(cb);
                        if (handler != null)
                        {
                            foreach (Delegate d in handler.GetInvocationList())
                            {
                                if (d.Target == rpa)
                                {
                                    cbToDelete = cb;
                                    break;
                                }
                            }
                        }
                        if (cbToDelete != null)
                            break;
                    }
                    // At most one matching binding is removed per Dispose call, namely the first
                    // one found.
                    if (cbToDelete != null)
                        cbc.Remove(cbToDelete);
                }
                REnvironment.Current.Protocol.PutDebugMessage("RCrystalReportViewer.Dispose() завершен ");

            }
            // The viewer control and then the document are disposed. The document field is set to
            // null, so later code sees that no document is held.
            IDisposable d1 = this.CrystalReportViewer;
            if (d1 != null)
            {
                d1.Dispose();

            }
            if (_reportDocument != null)
            {
                _reportDocument.Dispose();
                _reportDocument = null;
            }
        }
    }

    /// <summary>
    /// View model for the phase that shows the Crystal report. When the phase closes, it disposes
    /// the viewer held by its activity.
    /// </summary>
    public class CrystalReportWM : RBasePhaseViewModel
    {
        public CrystalReportWM(IActivity activity)
            : base(activity)
        {
        }

        protected override void OnClose()
        {
            // Disposal happens only when the activity is a ReportCrystalActivity with a viewer.
            // The base close logic always runs afterwards.
            ReportCrystalActivity activity = Activity as ReportCrystalActivity;
            if (activity != null)
            {
                if (activity.CrystalReportViewer != null)
                {
                    activity.CrystalReportViewer.Dispose();
                }
            }
            base.OnClose();
        }
    }
}
