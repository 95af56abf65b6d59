// Stand-in for ICSharpCode.AvalonEdit.TextEditor (the AvalonEdit text editor library): a control that
// holds a document and its syntax definition; it draws nothing of its own.
using System.Windows;
using System.Windows.Controls;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Highlighting;

namespace ICSharpCode.AvalonEdit
{
    public class TextEditor : Control
    {
        public static readonly DependencyProperty SyntaxHighlightingProperty =
            DependencyProperty.Register("SyntaxHighlighting", typeof(IHighlightingDefinition), typeof(TextEditor));

        private readonly TextArea _textArea = new TextArea();

        public TextArea TextArea { get { return _textArea; } }

        public Document.TextDocument Document
        {
            get { return _textArea.Document; }
            set { _textArea.Document = value; }
        }

        public string Text
        {
            get { return Document.Text; }
            set { Document.Text = value; }
        }

        public IHighlightingDefinition SyntaxHighlighting
        {
            get { return (IHighlightingDefinition)GetValue(SyntaxHighlightingProperty); }
            set { SetValue(SyntaxHighlightingProperty, value); }
        }

        public void AppendText(string text)
        {
            Document.Insert(Document.TextLength, text);
        }
    }
}
