// Stand-in for ICSharpCode.AvalonEdit.TextEditor (the AvalonEdit text editor library): a control that
// holds a document; it draws nothing of its own.
using System.Windows.Controls;
using ICSharpCode.AvalonEdit.Editing;

namespace ICSharpCode.AvalonEdit
{
    public class TextEditor : Control
    {
        private readonly TextArea _textArea = new TextArea();

        public TextArea TextArea { get { return _textArea; } }

        public string Text
        {
            get { return _textArea.Document.Text; }
            set { _textArea.Document.Text = value; }
        }

        public void AppendText(string text)
        {
            _textArea.Document.Insert(_textArea.Document.TextLength, text);
        }
    }
}
