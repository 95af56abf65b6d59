// Stand-in for ICSharpCode.AvalonEdit.TextEditor (the AvalonEdit text editor library): a control that
// holds a document; it draws nothing of its own.
using System;
using System.Windows.Controls;
using ICSharpCode.AvalonEdit.Editing;

namespace ICSharpCode.AvalonEdit
{
    public class TextEditor : Control
    {
        private readonly TextArea _textArea = new TextArea();

        public TextArea TextArea { get { return _textArea; } }

        /// <summary>Raised when the text changes.</summary>
        public event EventHandler TextChanged;

        public string Text
        {
            get { return _textArea.Document.Text; }
            set { _textArea.Document.Text = value; OnTextChanged(); }
        }

        /// <summary>The selected text; nothing is selected here.</summary>
        public string SelectedText
        {
            get { return string.Empty; }
        }

        public void AppendText(string text)
        {
            _textArea.Document.Insert(_textArea.Document.TextLength, text);
            OnTextChanged();
        }

        private void OnTextChanged()
        {
            if (TextChanged != null)
                TextChanged(this, EventArgs.Empty);
        }
    }
}
