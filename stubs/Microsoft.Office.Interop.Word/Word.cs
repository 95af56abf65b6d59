// Stand-in for Microsoft.Office.Interop.Word, the interop assembly of the Word office program. The
// program can't be had here: documents hold no text and no fields, and saving, printing and
// inserting produce nothing.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Word
{
    public enum WdSaveFormat
    {
        wdFormatDocument = 0,
        wdFormatText = 2,
        wdFormatRTF = 6,
        wdFormatDOSText = 4,
        wdFormatHTML = 8,
        wdFormatPDF = 17,
        wdFormatXPS = 18
    }

    public enum WdSectionStart
    {
        wdSectionContinuous = 0,
        wdSectionNewPage = 2
    }

    public enum WdFontBias
    {
        wdFontBiasDontCare = 255
    }

    public class Application
    {
        private readonly Documents _documents = new Documents();
        private readonly RecentFiles _recentFiles = new RecentFiles();
        private readonly Selection _selection = new Selection();

        public bool Visible { get; set; }
        public Documents Documents { get { return _documents; } }
        public RecentFiles RecentFiles { get { return _recentFiles; } }
        public Selection Selection { get { return _selection; } }

        public void ChangeFileOpenDirectory(string path)
        {
        }

        public void Quit(ref object saveChanges, ref object originalFormat, ref object routeDocument)
        {
            _documents.Items.Clear();
        }

        /// <summary>Quits with the arguments that COM lets a caller leave out.</summary>
        public void Quit()
        {
            _documents.Items.Clear();
        }
    }

    /// <summary>The open documents.</summary>
    public class Documents
    {
        internal readonly List<Document> Items = new List<Document>();

        public int Count { get { return Items.Count; } }

        /// <summary>Opens a new document, empty whatever the template.</summary>
        public Document Add(ref object template, ref object newTemplate, ref object documentType, ref object visible)
        {
            Document document = new Document(this);
            Items.Add(document);
            return document;
        }
    }

    public class Document
    {
        private readonly Documents _owner;
        private readonly Fields _fields = new Fields();

        internal Document(Documents owner)
        {
            _owner = owner;
        }

        public Fields Fields { get { return _fields; } }

        public void Activate()
        {
        }

        /// <summary>
        /// Nothing is written here, unlike Word, which saves the document to fileName in
        /// fileFormat.
        /// </summary>
        public void SaveAs(object fileName, object fileFormat)
        {
        }

        public void SaveAs(ref object fileName, ref object fileFormat, ref object lockComments, ref object password,
            ref object addToRecentFiles, ref object writePassword, ref object readOnlyRecommended,
            ref object embedTrueTypeFonts, ref object saveNativePictureFormat, ref object saveFormsData,
            ref object saveAsAOCELetter, ref object encoding, ref object insertLineBreaks, ref object allowSubstitutions,
            ref object lineEnding, ref object addBiDiMarks)
        {
        }

        public void PrintOut(ref object background, ref object append, ref object range, ref object outputFileName,
            ref object from, ref object to, ref object item, ref object copies, ref object pages, ref object pageType,
            ref object printToFile, ref object collate, ref object activePrinterMacGX, ref object manualDuplexPrint,
            ref object printZoomColumn, ref object printZoomRow, ref object printZoomPaperWidth,
            ref object printZoomPaperHeight)
        {
        }

        public void Close(ref object saveChanges, ref object originalFormat, ref object routeDocument)
        {
            // The document is only removed from the open list and saveChanges is ignored, whereas
            // Word may save it before closing.
            _owner.Items.Remove(this);
        }
    }

    public class Fields : IEnumerable
    {
        internal readonly List<Field> Items = new List<Field>();

        public int Count { get { return Items.Count; } }

        public IEnumerator GetEnumerator()
        {
            return Items.GetEnumerator();
        }
    }

    public class Field
    {
        public Range Code { get; internal set; }

        public void Select()
        {
        }
    }

    public class Range
    {
        public string Text { get; set; }
    }

    public class Selection
    {
        /// <summary>
        /// No text is inserted here, whereas Word types it at the selection.
        /// </summary>
        public void TypeText(string text)
        {
        }

        public void InsertFile(string fileName, ref object range, ref object confirmConversions, ref object link,
            ref object attachment)
        {
        }

        public void InsertBreak(ref object type)
        {
        }
    }

    /// <summary>The recently used files, numbered from 1.</summary>
    public class RecentFiles
    {
        private readonly List<RecentFile> _items = new List<RecentFile>();

        public int Count { get { return _items.Count; } }
        /// <summary>
        /// The list is never filled here, so every index throws, while Word lists the recently
        /// opened files.
        /// </summary>
        public RecentFile this[int index] { get { return _items[index - 1]; } }
    }

    public class RecentFile
    {
        public string Path { get; internal set; }
    }

    public class Window
    {
    }
}
