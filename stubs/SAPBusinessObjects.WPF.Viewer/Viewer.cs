// Stand-in for SAPBusinessObjects.WPF.Viewer, the WPF viewer of the Crystal Reports renderer. The
// renderer can't be had here: the viewer keeps the report source it is given and shows nothing; it
// has no pages and allows no export format.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using CrystalDecisions.CrystalReports.ViewerObjectModel;

namespace SAPBusinessObjects.WPF.Viewer
{
    public class CrystalReportsViewer : UserControl, IDisposable
    {
        private readonly ViewerCore _viewerCore = new ViewerCore();

        public ViewerCore ViewerCore { get { return _viewerCore; } }

        /// <summary>The window that owns the viewer's dialogs.</summary>
        public Window Owner { get; set; }

        public bool ShowToggleSidePanelButton { get; set; }
        public bool ShowLogo { get; set; }
        public bool EnableToolTips { get; set; }

        public void Dispose()
        {
            _viewerCore.ReportSource = null;
        }
    }

    public class ViewerCore : Control
    {
        // The viewer's album of open documents, which callers read by reflection under this name;
        // nothing is rendered, so it holds no main document.
        private ReportAlbum reportAlbum = new ReportAlbum();

        public object ReportSource { get; set; }
        public Constants.SidePanelKind ToggleSidePanel { get; set; }

        public int CurrentPageNumber { get; private set; }
        public int TotalPageNumber { get; private set; }

        /// <summary>A bit mask of the export formats that the viewer allows.</summary>
        public int AllowedExportFormats { get { return 0; } }

        public void ShowFirstPage()
        {
        }

        public void ShowLastPage()
        {
        }
    }

    public class ReportAlbum
    {
        public MainReportDocument MainDoc { get; internal set; }
    }

    public class ReportDocumentBase
    {
        public int CurrentPageNumber { get; set; }

        /// <summary>The number of the last rendered page; nothing is rendered, so 0.</summary>
        public int GetLastPageNumber()
        {
            return 0;
        }

        /// <summary>The settings of a page, all left at the report's defaults.</summary>
        public PageObject GetPage(int pageNumber)
        {
            return new PageObject();
        }
    }

    /// <summary>Pages of a report for printing; nothing is rendered, so there are none.</summary>
    public class ReportPaginator : DocumentPaginator
    {
        private Size _pageSize;

        public ReportPaginator(PrintDialog printDialog, ReportDocumentBase document)
        {
            _pageSize = new Size(printDialog.PrintableAreaWidth, printDialog.PrintableAreaHeight);
        }

        public override bool IsPageCountValid { get { return true; } }
        public override int PageCount { get { return 0; } }
        public override IDocumentPaginatorSource Source { get { return null; } }

        public override Size PageSize
        {
            get { return _pageSize; }
            set { _pageSize = value; }
        }

        public override DocumentPage GetPage(int pageNumber)
        {
            return DocumentPage.Missing;
        }
    }

    public class MainReportDocument : ReportDocumentBase
    {
        /// <summary>A bit mask of the export formats that the report offers.</summary>
        public int ReportAvailableExportFormats { get { return 0; } }
        public ReportInfo ReportInfo { get; internal set; }

        /// <summary>Whether the report can be exported as asked; the report offers no export format.</summary>
        public bool GetRequestContext(CrystalDecisions.Shared.ExportRequestContext context)
        {
            return false;
        }

        /// <summary>Exports the report to the file; nothing is rendered, so nothing is written.</summary>
        public void Export(CrystalDecisions.Shared.ExportRequestContext context, string fileName)
        {
        }
    }

    public class ReportInfo
    {
        public string ReportTitle { get; internal set; }
    }

    /// <summary>The viewer's commands: paging, and the busy state around long work.</summary>
    public static class Commands
    {
        public static readonly RoutedCommand WorkingInProgress = new RoutedCommand("WorkingInProgress", typeof(Commands));
        public static readonly RoutedCommand WorkingDone = new RoutedCommand("WorkingDone", typeof(Commands));
        public static readonly RoutedCommand FirstPageCommand = new RoutedCommand("FirstPageCommand", typeof(Commands));
        public static readonly RoutedCommand LastPageCommand = new RoutedCommand("LastPageCommand", typeof(Commands));
    }

    public static class Constants
    {
        public enum SidePanelKind
        {
            GroupTree = 1
        }
    }
}

namespace CrystalDecisions.CrystalReports.ViewerObjectModel
{
    public class PageObject
    {
        public string PrinterName { get; internal set; }
        public CrystalDecisions.Shared.PaperSize PaperSize { get; internal set; }
        public CrystalDecisions.Shared.PaperOrientation PageOrientation { get; internal set; }
    }
}
