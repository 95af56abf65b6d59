/*
 * Runs a Crystal report as one phase of a script. OnGetViewModel loads the report file at
 * ReportPath and fills it with data from Report and Collection. OnGetView then passes that loaded
 * document to a new viewer. The document travels between the two methods only through
 * _reportDocument, so the view model must be built before the view.
 */
using System;
using System.Windows;
using QUARATOR.Controls.Xaml;
using QUARATOR.CoreActivities.DataExport.Crystall;
using QUARATOR.Reports;

namespace QUARATOR.ReportGeneration
{
	/// <summary>
	/// Операция для вывода отчета CrystalReport
	/// </summary>
	public class ReportCrystalActivity : QUARATOR.Activity.Core.RBasePhaseActivity
	{
		#region Поля
		private QUARATOR.Business.TypeManager.Report.CydaLixReport report;
		private QUARATOR.Collection.CYDALIXCollection collection;
		private string reportPath;
		private ProgressRefl progress;
		private string savePath;
		private ExportFormatType formatType;
		private ExportDirection direction;
		private bool fileDivision;
		private int printCopies;
		private RCrystalReportViewer _crystalViewer;
		/// <summary>
		/// Holds the loaded report from OnGetViewModel until OnGetView passes it to the viewer. It
		/// is null at every other time.
		/// </summary>
		private RReportDocument _reportDocument;
		#endregion

		#region Свойства
		public QUARATOR.Business.TypeManager.Report.CydaLixReport Report
		{
			get { return report; }
			set { report = value; }
		}

		public QUARATOR.Collection.CYDALIXCollection Collection
		{
			get { return collection; }
			set { collection = value; }
		}

		public string ReportPath
		{
			get { return reportPath; }
			set { reportPath = value; }
		}

		public ProgressRefl Progress
		{
			get { return progress; }
			set { progress = value; }
		}

		public string SavePath
		{
			get { return savePath; }
			set { savePath = value; }
		}

		public ExportFormatType FormatType
		{
			get { return formatType; }
			set { formatType = value; }
		}

		public ExportDirection Direction
		{
			get { return direction; }
			set { direction = value; }
		}

		public bool FileDivision
		{
			get { return fileDivision; }
			set { fileDivision = value; }
		}

		public int PrintCopies
		{
			get { return printCopies; }
			set { printCopies = value; }
		}

		/// <summary>
		/// Returns null until OnGetView has created the viewer.
		/// </summary>
		internal RCrystalReportViewer CrystalReportViewer
		{
			get { return _crystalViewer; }
		}
		#endregion

		#region Конструкторы
		public ReportCrystalActivity(QUARATOR.Core.OperationEngine.IScriptState scriptState)
			: base(scriptState)
		{
		}
		#endregion

		#region Методы
		/// <summary>
		/// Uses the document left by OnGetViewModel; if that has not run, the viewer receives null.
		/// The field is cleared right away, so the viewer keeps the only reference held here, and a
		/// second call passes null unless OnGetViewModel runs again.
		/// </summary>
		protected override QUARATOR.View.Core.IView OnGetView()
		{
			_crystalViewer = new RCrystalReportViewer(_reportDocument, Progress);
			_reportDocument = null;
			return ReportHelper.SetIViewAsRoot(_crystalViewer);
		}

		/// <summary>
		/// Drops a document that was loaded but never handed to a viewer, so it is not held after
		/// the phase ends.
		/// </summary>
		protected override void OnTerminating()
		{
			base.OnTerminating();
			_reportDocument = null;
		}

		/// <summary>
		/// Loads and fills the document before any view exists; OnGetView depends on this order.
		/// </summary>
		protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
		{
			_reportDocument = RCrystalReportHelper.ReportDocumentLoad(ReportPath, null);
			_reportDocument.Load(ReportPath);
			// Binds Report and Collection into the loaded document, reporting through Progress,
			// before the view model wraps this activity.
			RCrystalReportHelper.setDataSet(_reportDocument, Report, this.Collection, Progress);
			return new CrystalReportWM(this);
		}
		#endregion
	}
}
