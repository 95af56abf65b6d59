/*
 * WPF control that previews a Word report. Init either fills the data collection asynchronously
 * and continues in OnCollectionFilled, or goes straight to initWord. initWord builds the Word
 * document from the collection and template, saves it as a temporary XPS file, quits Word and
 * shows the XPS pages in DocumentViewer. Status and errors appear through a lazily created
 * ProgressRefl bound to the progress grid, and Dispose deletes the temporary XPS file.
 */
using System;

using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Windows.Xps.Packaging;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.DataExport;
using QUARATOR.Protocol.Core;
using QUARATOR.Reports;
using Word = Microsoft.Office.Interop.Word;

namespace QUARATOR.ReportGeneration.Export.WordExport
{
    public partial class RDocumentViewer : UserControl, IDisposable
    {
        #region Fields

        private CYDALIXCollection _collection;
        private string _reportPath;
        private string _xpsDocName;
        private bool? _hasWindings;
        private Microsoft.Office.Interop.Word.Application _wordAppl;
        private Microsoft.Office.Interop.Word.Document _finalWordDoc;
        private ProgressRefl _progressRefl;
        private bool _isInit;
        /// <summary>
        /// <para>Информация о состоянии этого отчета</para>
        /// </summary>
        public ProgressRefl ProgressRefl
        {
            get
            {
                // The object is created on first access from the collection's report. The
                // constructor reads this property after _collection is set, so later code may use
                // the _progressRefl field directly.
                if (_progressRefl == null)
                {
                    _progressRefl = new ProgressRefl(_collection.Report, null, null);
                }
                return _progressRefl;
            }
        }

        public bool IsInit
        {
            get
            {
                return _isInit;
            }
        }
        #endregion

        public RDocumentViewer(CYDALIXCollection collection, string reportPath)
        {
            _reportPath = reportPath;
            _collection = collection;
            InitializeComponent();
            // The viewer stays disabled until Init is called.
            DocumentViewer.IsEnabled = false;
            ProgressBarGrid.DataContext = ProgressRefl;
        }

        public void Init(bool fillCollection)
        {
            DocumentViewer.IsEnabled = true;
            // Repeated calls only re-enable the viewer; the build runs at most once per control.
            if (IsInit) return;
            _isInit = true;

            if (fillCollection)
            {
                // Заполнение коллекции данными
                DocumentViewer.IsEnabled = false;
                ProgressRefl.IsIndeterminate = true;
                _progressRefl.ProgressDescr = "Выполнение запроса";
                // The handler unsubscribes itself, so one fill triggers exactly one build.
                _collection.CollectionFilled += OnCollectionFilled;

                _collection.AsyncFill();
            }
            else
            {
                try
                {
                    initWord();
                }
                catch (System.Exception e)
                {
                    _progressRefl.ProgressDescr = e.Message;
                    _progressRefl.Error = true;
                }
            }
        }
        
        private void OnCollectionFilled(object sender, EventArgs e)
        {
            _collection.CollectionFilled -= OnCollectionFilled;

            // After a failed fill the viewer stays disabled and no document is built.
            if (_collection.State == RAsyncCollectionState.ErrorInFill)
            {
                _progressRefl.ProgressDescr = "Ошибка выполнения запроса " + _collection.FillException.Message;
                return;
            }

            DocumentViewer.IsEnabled = true;
            // An empty result enables the viewer but leaves it without a document.
            if (_collection.Count == 0)
            {
                _progressRefl.ProgressDescr = "Запрос не вернул 0 записей";
                return;
            }

            _progressRefl.ProgressDescr = "Запрос вернул " + _collection.Count + " запсей";
            ProgressRefl.IsIndeterminate = false;
            _progressRefl.ProgressDescr = "Выполнение окончено";

            try
            {
                initWord();
            }
            catch (Exception ex)
            {
                _progressRefl.ProgressDescr = ex.Message;
                _progressRefl.Error = true;
            }
        }

        private void initWord()
        {

            try
            {
                // MadeWordFile takes the Word application, the progress object and the Wingdings
                // flag by ref and may replace them. The application it leaves in _wordAppl is the
                // one quit below.
                _finalWordDoc = WordReporting.MadeWordFile(ref _wordAppl, _collection, _reportPath, ref _progressRefl, false, ref _hasWindings);

                REnvironment.Current.Protocol.PutDebugMessage("Создали документ");

                // The XPS copy goes to a new temporary name, which is kept in _xpsDocName so
                // Dispose can delete it.
                string xpsDocName = Path.GetTempFileName() + ".xps";
                _xpsDocName = xpsDocName;

                _finalWordDoc.SaveAs(xpsDocName, Word.WdSaveFormat.wdFormatXPS);

                REnvironment.Current.Protocol.PutDebugMessage("Сохранили документ документ в файл " + xpsDocName);

                WorkingWitchWord.Close(_finalWordDoc);

                REnvironment.Current.Protocol.PutDebugMessage("Закрыли документ");

                // Word is quit once the XPS file exists, because the preview reads only that file.
                _wordAppl.Quit();
                

                XpsDocument xpsDoc = new XpsDocument(xpsDocName, FileAccess.Read);
                _isInit = true;
                // Dispatcher.Invoke runs the UI updates on the application's UI thread at
                // background priority, whichever thread reached this point.
                System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Background,
                                                      new ThreadStart(delegate
                                                                          {
                                                                              DocumentViewer.Document = xpsDoc.GetFixedDocumentSequence();
                                                                              ProgressBarGrid.Visibility = Visibility.Collapsed;
                                                                          }));
            }
            catch (Exception e)
            {
                QUARATOR.Common.REnvironment.Current.Protocol.PutExceptionMessage(e);
                // The exception is logged and rethrown; Init and OnCollectionFilled show its
                // message in the progress area.
                throw;
            }
        }        

        #region IDisposable Members

        public void Dispose()
        {
            // File.Exists returns false for a null path, so disposing a viewer that never built a
            // preview does nothing. Any failure to delete the file is ignored.
            if (File.Exists(_xpsDocName))
            {
                try
                {
                    File.Delete(_xpsDocName);
                }
                catch
                { }
            }
        }

        #endregion
    }
}
