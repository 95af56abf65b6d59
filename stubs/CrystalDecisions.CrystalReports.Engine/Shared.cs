// Stand-in for CrystalDecisions.Shared, the Crystal Reports renderer's export, print and field
// settings: plain settings objects that nothing here renders with.
using System.Collections.Generic;

namespace CrystalDecisions.Shared
{
    public enum ExportFormatType
    {
        CrystalReport = 1,
        RichText = 2,
        WordForWindows = 3,
        Excel = 4,
        PortableDocFormat = 5,
        ExcelRecord = 8,
        Text = 9,
        CharacterSeparatedValues = 10,
        EditableRTF = 12,
        Xml = 13,
        RPTR = 14,
        ExcelWorkbook = 15
    }

    public enum ExportDestinationType
    {
        DiskFile = 1
    }

    public enum FieldValueType
    {
        DateField = 4
    }

    public enum AreaSectionKind
    {
        WholeReport,
        ReportHeader,
        PageHeader,
        Detail,
        PageFooter,
        ReportFooter
    }

    public enum PaperOrientation
    {
        DefaultPaperOrientation,
        Portrait,
        Landscape
    }

    public enum PaperSize
    {
        DefaultPaperSize,
        PaperLetter, PaperLetterSmall, PaperTabloid, PaperLedger, PaperLegal, PaperStatement,
        PaperExecutive, PaperA3, PaperA4, PaperA4Small, PaperA5, PaperB4, PaperB5, PaperFolio,
        PaperQuarto, Paper10x14, Paper11x17, PaperNote, PaperEnvelope9, PaperEnvelope10,
        PaperEnvelope11, PaperEnvelope12, PaperEnvelope14, PaperCsheet, PaperDsheet, PaperEsheet,
        PaperEnvelopeDL, PaperEnvelopeC5, PaperEnvelopeC3, PaperEnvelopeC4, PaperEnvelopeC6,
        PaperEnvelopeC65, PaperEnvelopeB4, PaperEnvelopeB5, PaperEnvelopeB6, PaperEnvelopeItaly,
        PaperEnvelopeMonarch, PaperEnvelopePersonal, PaperFanfoldUS, PaperFanfoldStdGerman,
        PaperFanfoldLegalGerman
    }

    public class ExportOptions
    {
        public ExportFormatType ExportFormatType { get; set; }
        public ExportDestinationType ExportDestinationType { get; set; }
        public object FormatOptions { get; set; }
        public object DestinationOptions { get; set; }

        public static TextFormatOptions CreateTextFormatOptions()
        {
            return new TextFormatOptions();
        }
    }

    /// <summary>What a report export is asked for: the format and its options.</summary>
    public class ExportRequestContext
    {
        public ExportOptions ExportInfo { get; set; }
    }

    public class DiskFileDestinationOptions
    {
        public string DiskFileName { get; set; }
    }

    public class TextFormatOptions
    {
        public long LinesPerPage { get; set; }
        public float CharactersPerInch { get; set; }
    }

    public class ExcelFormatOptions
    {
        public bool ExcelUseConstantColumnWidth { get; set; }
        public double ExcelConstantColumnWidth { get; set; }
        public AreaSectionKind ExcelAreaType { get; set; }
        public int ExcelAreaGroupNumber { get; set; }
        public bool ExportImages { get; set; }
        public bool ExportObjectFormatting { get; set; }
        public bool UseWorksheetFunctionsForSummaries { get; set; }
        public bool MaintainRelativeObjectPosition { get; set; }
        public bool MaintainColumnAlignment { get; set; }
        public bool ExportPageHeaderAndPageFooter { get; set; }
        public bool SimplifyPageHeaders { get; set; }
        public bool ShowGroupOutlines { get; set; }
    }

    public class ExcelDataOnlyFormatOptions : ExcelFormatOptions
    {
        public object Clone()
        {
            return MemberwiseClone();
        }
    }

    /// <summary>
    /// This holds any object, whereas the Crystal Reports ParameterFields collection holds
    /// ParameterField items.
    /// </summary>
    public class ParameterFields : List<object>
    {
    }
}
