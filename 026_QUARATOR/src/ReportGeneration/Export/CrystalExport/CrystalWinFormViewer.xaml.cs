/*
 * A WPF control that loads a Crystal report template, binds it to a collection's result table and
 * then shows it, prints it or saves it to disk, or splits the rows into one exported file per
 * group. There are two entry paths. With the parameterless constructor, assigning ReportCollection
 * subscribes to its CollectionFilled event, and each fill re-runs Init for screen output on the UI
 * thread. The full constructor works out a division column through TreeCardRExport and calls Init
 * directly. Init keeps the progress object so that Progress, fileDivis and Export can post status
 * text while one loaded document is reused.
 */
using System;
using System.Windows;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Controls.Xaml;
using System.IO;
using System.Data;
using System.Collections.Generic;
using QUARATOR.Reports;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using System.Threading;
using QUARATOR.View.Core;

namespace QUARATOR.ReportGeneration.Export.CrystalExport
{
    public partial class CrystalWinFormViewer : RContentControl 
    {

        public CYDALIXCollection ReportCollection
        {
            get { return (CYDALIXCollection)GetValue(ReportCollectionProperty); }
            set { SetValue(ReportCollectionProperty, value); }
        }
        /// <summary>
        /// The change callback moves the CollectionFilled subscription from the old collection to
        /// the new one, so a replaced collection no longer triggers reloads.
        /// </summary>
        public static readonly DependencyProperty ReportCollectionProperty =
            DependencyProperty.Register("ReportCollection", typeof(CYDALIXCollection), typeof(CrystalWinFormViewer), new UIPropertyMetadata(null, new PropertyChangedCallback(onReportCollectionChanged)));
        private static void onReportCollectionChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            CrystalWinFormViewer senderInstance = sender as CrystalWinFormViewer;
            senderInstance.RegEvent(e.OldValue as CYDALIXCollection, e.NewValue as CYDALIXCollection);

           
        }


        public string TemplateFileName
        {
            get { return (string)GetValue(TemplateFileNameProperty); }
            set {  SetValue(TemplateFileNameProperty, value); }
        }
        public static readonly DependencyProperty TemplateFileNameProperty =
            DependencyProperty.Register("TemplateFileName", typeof(string), typeof(CrystalWinFormViewer), new UIPropertyMetadata(null, new PropertyChangedCallback(onTemplateFileNameChanged)));
        
        
        /// <summary>
        /// This callback is empty, so changing the template alone does not reload anything. The new
        /// name is read only on the next CollectionFilled.
        /// </summary>
        private static void onTemplateFileNameChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
           
        }
        

        /// <summary>
        /// Detaching from the old collection before attaching to the new one keeps exactly one
        /// handler per assigned collection. WPF skips the callback when the same instance is
        /// assigned again.
        /// </summary>
        private void RegEvent(CYDALIXCollection OldValue, CYDALIXCollection NewValue)
        {
            if (OldValue != null)
                OldValue.CollectionFilled -= NewValue_CollectionFilled;
            if (NewValue != null)
                NewValue.CollectionFilled += NewValue_CollectionFilled;
            
        }
        /// <summary>
        /// The event may arrive on a worker thread. Dispatcher.Invoke runs setReport synchronously
        /// on the control's thread, so the raiser waits until the report is bound.
        /// </summary>
        void NewValue_CollectionFilled(object sender, EventArgs e)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(delegate
            {
                setReport();
            }));
           
        }
        private void setReport()
        {
           
            // Screen output with no division. The null division name, save path and format are
            // never read on this path.
            this.Init(null, this.ReportCollection, this.TemplateFileName, null, null, null, new ExportDirection(ExportDirection.DirectionType.Screen), false);
        }

        public CrystalWinFormViewer()
        {

            InitializeComponent();
        }

        /// <summary>
        /// collection must be non-null because its Columns are read here. GetFileNameColumn
        /// supplies divName for file division.
        /// </summary>
        public CrystalWinFormViewer(CydaLixReport report, CYDALIXCollection collection, string templateFileName, ProgressRefl progress, string savePath, ExportFormatType FormatType, ExportDirection Direction, bool FileDivision)
		{
			this.InitializeComponent();
			string divName;
			TreeCardRExport.GetFileNameColumn(report, out divName, progress, collection.Columns);
			this.Init(divName, collection, templateFileName, progress, savePath, FormatType, Direction, FileDivision);
		}

        private void Init(string divName, CYDALIXCollection collection, string templateFileName, ProgressRefl progress, string savePath, ExportFormatType formatType, ExportDirection direction, bool fileDivision)
        {
            // The progress object is stored first so the load messages below already reach it.
            _progressRefl = progress;
            RReportDocument reportDocument = new RReportDocument();
            // A missing template only shows an error and returns, leaving the viewer without a
            // report source.
            if (!File.Exists(templateFileName))
            {
         
                REnvironment.Current.ShowExceptionMessage(new Exception("Не найден шаблон отчета\n" + templateFileName));
                return;
            }

            try
            {
                Progress("Стартуем Crystal");
                reportDocument.Load(templateFileName);
            }
            catch (Exception e)
            {
               
                REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка   reportDocument.Load(" + templateFileName + ")", e));
                return;
            }
            // The division path exports files and returns before the viewer is touched, so nothing
            // is displayed.
            if (fileDivision)
            {
                fileDivis(reportDocument, divName, collection, progress, formatType);
                return;
            }
            Progress("Загружаем отчет");

            reportDocument.SetDataSource(collection.ResultTable);
            // When the viewer field is still null, OnApplyTemplate is called before ReportSource
            // is assigned.
            if (crystalReportViewer == null)
            {
                this.OnApplyTemplate();
            }
            crystalReportViewer.ReportSource = reportDocument;
            switch (direction.TypeName)
            {

                case ExportDirection.DirectionType.Printer:
                    Progress("Посылаю на печать");

                    crystalReportViewer.PrintReport();
                    Progress("Документ послан на печать");
                    break;
                // The file case requires savePath and throws otherwise. At that point the document
                // is already set as the viewer's source. The project format is mapped to Crystal's
                // enum through CrystalExportFormatTypes.
                case ExportDirection.DirectionType.File:
                    if (string.IsNullOrEmpty(savePath))
                        throw new Exception("При сохранении в файл инструменту  Сrystal  не задано имя файла");
                    Progress("Сохраняю документ " + savePath);
                    CrystalDecisions.Shared.ExportFormatType exportFormatType = CrystalExportFormatTypes.GetFormat(formatType.Value);
                    reportDocument.ExportToDisk(exportFormatType, savePath);
                    Progress("Документ сохранен " + savePath);
                    break;
                case ExportDirection.DirectionType.Screen:
                    Progress("Документ выведен на экран ");
                    break;
                // Any other direction, for example one added later to DirectionType, throws here.
                default:
                    throw new Exception("Инструмент  Сrystal не работает в режиме " + direction.TypeName);
            }
        }
        private void fileDivis(RReportDocument reportDocument, string divName, CYDALIXCollection collection, ProgressRefl progress, ExportFormatType exportFormatType)
        {
            // Without a division column, the method only reports and logs the problem, and no file
            // is written.
            if (string.IsNullOrEmpty(divName))
            {
                Progress("Не определено имя колонки для деления на файлы\n");
                REnvironment.Current.Protocol.PutDebugMessage("Не определено имя колонки для деления на файлы\n");
                return;
            }
            List<string> divNames = new List<string>();
            // DivCollection returns the row groups and fills divNames in parallel, so index j
            // pairs each group with its name. That name is used directly as the output path.
            List<ObservableCollection<CYDALIXDataRowWrapper>> divCollections = TreeCardRExport.DivCollection(collection, divName, ref divNames);
         
           
            // The progress maximum is the file count. For example, with 3 groups it runs to 1, 2
            // and 3, then resets to 0, and the final message reports j = 3.
            if ( progress!=null)
                progress.ProgressMax = divNames.Count;
            int j;
            for (j = 0; j < divNames.Count; j++)
            {
                Export(reportDocument, divCollections[j], divNames[j], exportFormatType);
                
                if (progress != null)
                    progress.Progress += 1;

                Progress(" Файл " + divNames[j] + " сохранен!");

            }
            if (progress != null)
                progress.Progress = 0;
            Progress("Сохранено файлов " + j);
        }
        /// <summary>
        /// Each call rebinds the same document to one group's rows converted to a DataTable, so
        /// every file holds only its own group.
        /// </summary>
        private void Export(RReportDocument reportDocument, ObservableCollection<CYDALIXDataRowWrapper> collection, string savePath, ExportFormatType exportFormatType)
        {
            System.Data.DataTable dataTable = ReportHelper.CYDALIXCollection_ToDataTable(collection, null);
            reportDocument.SetDataSource(dataTable);
            CrystalDecisions.Shared.ExportFormatType exportType = CrystalExportFormatTypes.GetFormat(exportFormatType.Value);
            reportDocument.ExportToDisk(exportType, savePath);
        }

        private QUARATOR.Reports.ProgressRefl _progressRefl;
        /// <summary>
        /// Only the description text is updated, and nothing happens when no progress object was
        /// given.
        /// </summary>
        private void Progress( string message)
        {
            if (_progressRefl != null)
                _progressRefl.ProgressDescr = message;
        }
    }
}
