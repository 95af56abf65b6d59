// Stand-in for ICSharpCode.AvalonEdit.TextEditor (the AvalonEdit text editor library): a control that
// holds a document; it draws nothing of its own.
using System;
using System.Windows;
using System.Windows.Controls;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Highlighting;

namespace ICSharpCode.AvalonEdit
{
    public class TextEditor : Control
    {
        private readonly TextArea _textArea = new TextArea();

        public TextArea TextArea { get { return _textArea; } }

        public static readonly DependencyProperty SyntaxHighlightingProperty =
            DependencyProperty.Register("SyntaxHighlighting", typeof(IHighlightingDefinition), typeof(TextEditor));
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(TextEditor));

        /// <summary>The syntax definition the text is painted by; nothing is painted here.</summary>
        public IHighlightingDefinition SyntaxHighlighting
        {
            get { return (IHighlightingDefinition)GetValue(SyntaxHighlightingProperty); }
            set { SetValue(SyntaxHighlightingProperty, value); }
        }

        /// <summary>Whether the user may change the text; nothing is typed here.</summary>
        public bool IsReadOnly { get { return (bool)GetValue(IsReadOnlyProperty); } set { SetValue(IsReadOnlyProperty, value); } }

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
