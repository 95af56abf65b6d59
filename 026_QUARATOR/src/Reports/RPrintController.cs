/*
 * Prints a Crystal Reports document through a Windows Forms print dialog, and holds helpers that
 * map Crystal paper sizes and orientations to WPF printing values and convert between strings and
 * UTF-8 streams. The caller assigns the public _reportDocument field, calls ShowPrintDialog so the
 * user can pick a printer and pages, and then calls Print, which hands the dialog's printer
 * settings to the report. Both methods share m_printDlg. ShowPrintDialog replaces it with a new
 * dialog on every call, so Print uses the dialog shown last, or the one created with the
 * controller if none was shown.
 */
using System.Text;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using System.Printing;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Forms;

using SAPBusinessObjects.WPF.Viewer;
using QUARATOR.Common;
using System.IO;
using QUARATOR.Business.Core;
namespace QUARATOR.Reports
{
    /// <summary>
    /// Класс реализует аонтроллер для печати
    /// </summary>
    public class RPrintController
    {
        /// <summary>
        /// Created with the controller so that Print has printer settings even if ShowPrintDialog
        /// never ran; each ShowPrintDialog call replaces it.
        /// </summary>
        private System.Windows.Forms.PrintDialog m_printDlg = new System.Windows.Forms.PrintDialog();
        /// <summary>
        /// Reached only through CurrentDoc; Print reads _reportDocument, not this field.
        /// </summary>
        private ReportDocumentBase m_doc;

        #region Documents to print

        /// <summary>
        /// Печатает документ
        /// </summary>
        public void Print()
        {
            // Passes the PrinterSettings object that the dialog filled in, which carries the
            // chosen printer and page choice, along with that printer's default page settings.
            // _reportDocument must be assigned first, or this line throws NullReferenceException.
            _reportDocument.PrintToPrinter(m_printDlg.PrinterSettings, m_printDlg.PrinterSettings.DefaultPageSettings, false);
        }
        #endregion Documents to produce

        #region First initialize
        #endregion Initialize

        #region Static utilities
        /// <summary>
        /// The report that Print sends to the printer; the caller sets it before printing.
        /// </summary>
        public ReportDocument _reportDocument;
       
        /// <summary>
        /// Показывает диалоговое окно печати
        /// </summary>
        /// <returns></returns>
        public bool? ShowPrintDialog()
        {
            // A fresh dialog on every call, so an earlier call's choices are not preselected.
            m_printDlg = new System.Windows.Forms.PrintDialog();
            // Lets the user choose a page range or the Selection option; both are stored in the
            // dialog's PrinterSettings, which Print passes on.
            m_printDlg.AllowSomePages = true;
            m_printDlg.AllowSelection = true;
            DialogResult res = m_printDlg.ShowDialog();
            // Any result other than OK, such as Cancel, gives false; the value is never null
            // despite the nullable return type.
            return (bool?)( res == DialogResult.OK );
        }

        /// <summary>
        /// Maps a Crystal paper size to the WPF media name of the same sheet, and several inputs
        /// share one result: PaperLedger and Paper11x17 both give NorthAmerica11x17, and
        /// PaperA4Small gives ISOA4.
        /// </summary>
        public static PageMediaSizeName ToWPFPageMediaSizeName(CrystalDecisions.Shared.PaperSize paperSize)
        {
            switch (paperSize)
            {
                // The report's default size is treated as US Letter, the same as the fallback for
                // unlisted sizes.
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
                    // US fanfold maps to Unknown rather than falling through to the Letter
                    // default.
                    case PaperSize.PaperFanfoldUS:                    
				        return PageMediaSizeName.Unknown;
                case PaperSize.PaperFanfoldStdGerman:
                    return PageMediaSizeName.NorthAmericaGermanStandardFanfold;
                case PaperSize.PaperFanfoldLegalGerman:
                    return PageMediaSizeName.NorthAmericaGermanLegalFanfold;
                // Any size not listed above becomes US Letter.
                default:
                    return PageMediaSizeName.NorthAmericaLetter;
            }
        }

        /// <summary>
        /// Only Landscape gives Landscape; the default orientation and any unlisted value give
        /// Portrait.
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
                m_doc = value;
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
            // Rewinds first so that the whole content is read even if the stream was just written;
            // the stream must therefore be seekable. Disposing the reader also closes the stream,
            // so the caller can't use it afterwards.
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
            // Encodes without a byte-order mark, and a null src throws ArgumentNullException. For
            // "abc" the array holds 3 bytes, and StreamToString turns the returned stream back
            // into "abc".
            byte[] byteArray = System.Text.Encoding.UTF8.GetBytes(src);
            // The MemoryStream starts at position 0, so it can be read at once.
            return new MemoryStream(byteArray);
        }
        #endregion

    }
}
