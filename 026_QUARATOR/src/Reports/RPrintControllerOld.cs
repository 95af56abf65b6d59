/*
 * Prints a Crystal Reports viewer document through a WPF print dialog, fitting the printer's paper
 * size and orientation to the report's. The caller assigns CurrentDoc, which also bounds the
 * dialog's page range, and then calls ShowPrintDialog. That method picks a print queue, presets
 * media size and orientation from page 1 and shows the dialog. Print then paginates the document
 * with ReportPaginator and sends it to the chosen queue; if that fails, Print logs the error and
 * falls back to printing _reportDocument with Crystal's PrintToPrinter. m_printDlg lasts as long
 * as the controller, so settings written by one call are seen by the next.
 */
using System;
using System.Text;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using System.Printing;
using System.Windows.Controls;
using System.Windows;
using System.Linq;

using SAPBusinessObjects.WPF.Viewer;
using QUARATOR.Common;
using System.IO;
using QUARATOR.Business.Core;
namespace QUARATOR.Reports
{
    /// <summary>
    /// Класс реализует аонтроллер для печати
    /// </summary>
    class RPrintControllerOld
    {
        /// <summary>
        /// A single WPF dialog reused by every call; its PrintQueue and PrintTicket carry the
        /// choices made in ShowPrintDialog into Print.
        /// </summary>
        private System.Windows.Controls.PrintDialog m_printDlg = new System.Windows.Controls.PrintDialog();
        private ReportDocumentBase m_doc;

        #region Documents to print

        /// <summary>
        /// Печатает документ
        /// </summary>
        public void Print()
        {
            // Picks the page whose orientation decides the whole job: page 1, unless the user
            // chose a range, in which case it is the range's first page. For pages 3 to 5 it is
            // page 3.
            int page_not_print = 1;
            if (m_printDlg.PageRangeSelection == PageRangeSelection.UserPages)
            {
                page_not_print = m_printDlg.PageRange.PageFrom;               
            }


            try
            {
                // Reads what the selected queue supports, so that the page's orientation is put on
                // the ticket only if the printer offers it.
                PrintCapabilities capabilities = this.m_printDlg.PrintQueue.GetPrintCapabilities();
                PageOrientation paperOrientation = ToWPFPageOrientation(this.m_doc.GetPage(page_not_print).PageOrientation);

                // If no supported orientation equals the page's, the ticket keeps the orientation
                // it already had.
                foreach (PageOrientation paperOrientation2 in capabilities.PageOrientationCapability)
                {
                    if (paperOrientation2 != paperOrientation)
                    {
                        continue;
                    }
                    this.m_printDlg.PrintTicket.PageOrientation = new PageOrientation?(paperOrientation2);
                    break;
                }
                // ReportPaginator gets the dialog and the document and supplies the pages to
                // PrintDocument; the string is the job description passed to the queue.
                ReportPaginator documentPaginator = new ReportPaginator(this.m_printDlg, this.m_doc);
                this.m_printDlg.PrintDocument(documentPaginator, "WPFCRViewerReport");
            }
            catch (Exception exeption)
            {
                // The message is shown only for user ID 0 or in debug mode; other users see
                // nothing, but the error is logged in both cases.
                if (REnvironment.Current.User.ID == 0 || REnvironment.Current.IsDebug)
                {
                    REnvironment.Current.ShowExceptionMessage("2-Ошибка печати будет вызвана печать  по умолчанию. Под пользователем  эта ошибка игнорируется! Подробности в логе.");
                }

                REnvironment.Current.Protocol.PutExceptionMessage(new Exception("Ошибка печати будет вызвана печать  по умолчанию", exeption));
                // The fallback needs _reportDocument to be assigned by the caller; if it is null,
                // the failed job ends after logging and nothing is printed.
                if (_reportDocument != null)
                {
                    try
                    {
                        // Asks Crystal for one uncollated copy with start and end page 0; this
                        // overload takes no printer settings, so the dialog's queue and ticket are
                        // not used.
                        _reportDocument.PrintToPrinter(1, false, 0, 0);
                    }
                    catch (Exception ex)
                    {
                        // A failure of the fallback is shown to every user, unlike the first
                        // error, and is logged too.
                        REnvironment.Current.ShowExceptionMessage("ошибка печати " + ex.Message);
                        REnvironment.Current.Protocol.PutExceptionMessage(ex);
                      }
                }
            }
         }
        #endregion Documents to produce

        #region First initialize
        #endregion Initialize

        #region Static utilities
        /// <summary>
        /// The Crystal report used only by Print's fallback path.
        /// </summary>
        public ReportDocument _reportDocument;
       
        /// <summary>
        /// Показывает диалоговое окно печати
        /// </summary>
        /// <returns></returns>
        public bool? ShowPrintDialog()
        {
            try
            {
                // If the local print server has no queues, the user is told and false is returned,
                // so the caller is not expected to call Print.
                LocalPrintServer printServer = new LocalPrintServer();
                if (printServer.GetPrintQueues().Count() == 0)
                {
                    System.Windows.MessageBox.Show("Не найдено ни одного принтера", "Печать невозможна", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
                PrintQueue printerSettings = null;
                // Saves the current page number and restores it right after GetPage(1), so the
                // document ends on the page it showed before.
                int pageNumber = m_doc.CurrentPageNumber;
                // Page 1 supplies the printer name, paper size and orientation that preset the
                // dialog for the whole report.
                CrystalDecisions.CrystalReports.ViewerObjectModel.PageObject page = m_doc.GetPage(1);
                string nameprinter = page.PrinterName;
                nameprinter = null;
                m_doc.CurrentPageNumber = pageNumber;
                // Uses the first local queue whose FullName equals nameprinter; if none matches,
                // the default queue is used.
                foreach (PrintQueue pq in printServer.GetPrintQueues())
                {
                    if (pq.FullName == nameprinter)
                    {
                        printerSettings = pq;
                        break;
                    }
                }
                if (printerSettings != null)
                {
                    m_printDlg.PrintQueue = printerSettings;
                }
                else
                {
                    m_printDlg.PrintQueue = LocalPrintServer.GetDefaultPrintQueue();
                }
                // A page in PaperA4, for example, gives ISOA4, which is then looked up among the
                // printer's media sizes.
                PageMediaSizeName? pageSize = ToWPFPageMediaSizeName(page.PaperSize);
                PageOrientation wpfPageOrientation;


                    PrintCapabilities capabilities;
                    try
                    {
                        capabilities = m_printDlg.PrintQueue.GetPrintCapabilities();
                        // A media size goes on the ticket only if the printer reports one with the
                        // same name; otherwise the ticket keeps its previous size.
                        foreach (PageMediaSize pms in capabilities.PageMediaSizeCapability)
                        {
                            if (pms.PageMediaSizeName != null && pms.PageMediaSizeName == pageSize)
                            {
                                m_printDlg.PrintTicket.PageMediaSize = pms;
                                break;
                            }
                        }
                        wpfPageOrientation = ToWPFPageOrientation(page.PageOrientation);
                        // Orientation is set the same way, only when the printer offers the page's
                        // orientation.
                        foreach (PageOrientation po in capabilities.PageOrientationCapability)
                        {
                            if (po == wpfPageOrientation)
                            {
                                m_printDlg.PrintTicket.PageOrientation = po;
                                break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // If reading capabilities fails, the error is logged and the dialog is
                        // still shown with the ticket as it stood. IsXpsDevice is logged for
                        // diagnosis, inside its own try because reading it can also throw.
                        REnvironment.Current.Protocol.PutExceptionMessage(new Exception("--------------------ошибка в методе GetPrintCapabilities()-------    --------"  ));
                        try
                        {
                            REnvironment.Current.Protocol.PutDebugMessage("IsXpsDevice=" + m_printDlg.PrintQueue.IsXpsDevice);
                        }
                        catch (Exception xpsDeviceException)
                        {
                            REnvironment.Current.Protocol.PutDebugMessage("IsXpsDevice=Fall" + Environment.NewLine + xpsDeviceException);
                        }
                    }

                // Every show starts with all pages selected, so an earlier range is not
                // preselected; the user can still choose a range within the bounds set by
                // CurrentDoc.
                m_printDlg.PageRangeSelection = PageRangeSelection.AllPages;
                // Gives true when the user confirms and false on cancel.
                return m_printDlg.ShowDialog();
            }
            catch (Exception ex)
            {
                // Any failure before the dialog appears is logged and shown only for user ID 0 or
                // in debug mode. The method then returns true, so the caller carries on as if the
                // user had confirmed.
                if (REnvironment.Current.User.ID == 0 || REnvironment.Current.IsDebug)
                {
                    REnvironment.Current.ShowExceptionMessage("--------------Ошибка печати будет вызвана печать  по умолчанию. Под пользователем  эта ошибка игнорируется! Подробности в логе.");
                }
                REnvironment.Current.Protocol.PutExceptionMessage(ex);
            }
            return true;
        }

        /// <summary>
        /// Maps a Crystal paper size to the WPF media name of the same sheet. PaperLedger and
        /// Paper11x17 both give NorthAmerica11x17, US fanfold gives Unknown, and unlisted sizes
        /// give US Letter.
        /// </summary>
        public static PageMediaSizeName ToWPFPageMediaSizeName(CrystalDecisions.Shared.PaperSize paperSize)
        {
            switch (paperSize)
            {
                case PaperSize.DefaultPaperSize:
                    return PageMediaSizeName.NorthAmericaLetter;
                case PaperSize.PaperLetter:
                    return PageMediaSizeName.NorthAmericaLetter;
                case PaperSize.PaperLetterSmall:
                    return PageMediaSizeName.NorthAmericaLetter;
                case PaperSize.PaperTabloid:
                    return PageMediaSizeName.NorthAmericaTabloid;
                case PaperSize.PaperLedger:
                    return PageMediaSizeName.NorthAmerica11x17;
                case PaperSize.PaperLegal:
                    return PageMediaSizeName.NorthAmericaLegal;
                case PaperSize.PaperStatement:
                    return PageMediaSizeName.NorthAmericaStatement;
                case PaperSize.PaperExecutive:
                    return PageMediaSizeName.NorthAmericaExecutive;
                case PaperSize.PaperA3:
                    return PageMediaSizeName.ISOA3;
                case PaperSize.PaperA4:
                    return PageMediaSizeName.ISOA4;
                case PaperSize.PaperA4Small:
                    return PageMediaSizeName.ISOA4;
                case PaperSize.PaperA5:
                    return PageMediaSizeName.ISOA5;
                case PaperSize.PaperB4:
                    return PageMediaSizeName.ISOB4;
                case PaperSize.PaperB5:
                    return PageMediaSizeName.JISB5;
                case PaperSize.PaperFolio:
                    return PageMediaSizeName.OtherMetricFolio;
                case PaperSize.PaperQuarto:
                    return PageMediaSizeName.NorthAmericaQuarto;
                case PaperSize.Paper10x14:
                    return PageMediaSizeName.NorthAmerica10x14;
                case PaperSize.Paper11x17:
                    return PageMediaSizeName.NorthAmerica11x17;
                case PaperSize.PaperNote:
                    return PageMediaSizeName.NorthAmericaNote;
                case PaperSize.PaperEnvelope9:
                    return PageMediaSizeName.NorthAmericaNumber9Envelope;
                case PaperSize.PaperEnvelope10:
                    return PageMediaSizeName.NorthAmericaNumber10Envelope;
                case PaperSize.PaperEnvelope11:
                    return PageMediaSizeName.NorthAmericaNumber11Envelope;
                case PaperSize.PaperEnvelope12:
                    return PageMediaSizeName.NorthAmericaNumber12Envelope;
                case PaperSize.PaperEnvelope14:
                    return PageMediaSizeName.NorthAmericaNumber14Envelope;
                case PaperSize.PaperCsheet:
                    return PageMediaSizeName.NorthAmericaCSheet;
                case PaperSize.PaperDsheet:
                    return PageMediaSizeName.NorthAmericaDSheet;
                case PaperSize.PaperEsheet:
                    return PageMediaSizeName.NorthAmericaESheet;
                case PaperSize.PaperEnvelopeDL:
                    return PageMediaSizeName.ISODLEnvelope;
                case PaperSize.PaperEnvelopeC5:
                    return PageMediaSizeName.ISOC5Envelope;
                case PaperSize.PaperEnvelopeC3:
                    return PageMediaSizeName.ISOC3Envelope;
                case PaperSize.PaperEnvelopeC4:
                    return PageMediaSizeName.ISOC4Envelope;
                case PaperSize.PaperEnvelopeC6:
                    return PageMediaSizeName.ISOC6Envelope;
                case PaperSize.PaperEnvelopeC65:
                    return PageMediaSizeName.ISOC6C5Envelope;
                case PaperSize.PaperEnvelopeB4:
                    return PageMediaSizeName.ISOB4Envelope;
                case PaperSize.PaperEnvelopeB5:
                    return PageMediaSizeName.ISOB5Envelope;
                case PaperSize.PaperEnvelopeB6:
                    return PageMediaSizeName.JISB6;
                case PaperSize.PaperEnvelopeItaly:
                    return PageMediaSizeName.OtherMetricItalianEnvelope;
                case PaperSize.PaperEnvelopeMonarch:
                    return PageMediaSizeName.NorthAmericaMonarchEnvelope;
                case PaperSize.PaperEnvelopePersonal:
                    return PageMediaSizeName.NorthAmericaPersonalEnvelope;
                    case PaperSize.PaperFanfoldUS:                    
				        return PageMediaSizeName.Unknown;
                case PaperSize.PaperFanfoldStdGerman:
                    return PageMediaSizeName.NorthAmericaGermanStandardFanfold;
                case PaperSize.PaperFanfoldLegalGerman:
                    return PageMediaSizeName.NorthAmericaGermanLegalFanfold;
                default:
                    return PageMediaSizeName.NorthAmericaLetter;
            }
        }

        /// <summary>
        /// Only Landscape gives Landscape; the default and any other value give Portrait.
        /// </summary>
        public static PageOrientation ToWPFPageOrientation(CrystalDecisions.Shared.PaperOrientation pageOrientation)
        {            
            switch (pageOrientation)
            {
                case PaperOrientation.DefaultPaperOrientation:
                    return PageOrientation.Portrait;
                case PaperOrientation.Portrait:
                    return PageOrientation.Portrait;
                case PaperOrientation.Landscape:
                    return PageOrientation.Landscape;
                default:
                    return PageOrientation.Portrait;
            }
        }

        #endregion
        #region Public members

        /// <summary>
        /// Текущий документ
        /// </summary>
        public ReportDocumentBase CurrentDoc
        {
            get { return m_doc; }
            set
            {
                // value must not be null, since GetLastPageNumber is called on it just below.
                m_doc = value;
                // Enables a custom page range limited to page 1 through the document's last page;
                // a 12-page report gives MaxPage 12.
                m_printDlg.UserPageRangeEnabled = true;

                m_printDlg.MinPage = 1;
                m_printDlg.MaxPage = (uint)m_doc.GetLastPageNumber();
            }
        }

        /// <summary>
        /// Владелец данного контроллера
        /// </summary>
        public DependencyObject Owner { get; set; }
        #endregion

        #region Working methods
        /// <summary>
        /// Конвертирует поток данных в строку
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        static public string StreamToString(Stream stream)
        {
            // Rewinds so the whole content is read; the stream must be seekable. Disposing the
            // reader also closes the stream.
            stream.Position = 0;
            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
        /// <summary>
        /// Конвертирует строку в поток данных
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        static public Stream StringToStream(string src)
        {
            // Encodes without a byte-order mark, and a null src throws ArgumentNullException.
            // "abc" gives 3 bytes in a stream at position 0, ready for StreamToString.
            byte[] byteArray = System.Text.Encoding.UTF8.GetBytes(src);
            return new MemoryStream(byteArray);
        }
        #endregion

    }
}
