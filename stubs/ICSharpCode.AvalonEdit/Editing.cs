// Stand-in for ICSharpCode.AvalonEdit.Editing (the AvalonEdit text editor library): the editing area,
// here only the holder of its document.
using ICSharpCode.AvalonEdit.Document;

namespace ICSharpCode.AvalonEdit.Editing
{
    public class TextArea : System.Windows.Controls.Control
    {
        public TextArea()
        {
            Document = new TextDocument();
        }

        public TextDocument Document { get; set; }

        /// <summary>Raised when the selection changes; nothing is selected here.</summary>
        public event System.EventHandler SelectionChanged;
    }
}
