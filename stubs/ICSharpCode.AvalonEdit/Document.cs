// Stand-in for ICSharpCode.AvalonEdit.Document (the AvalonEdit text editor library): the editor's text
// document, its segments and lines, kept as a plain string.
using System;

namespace ICSharpCode.AvalonEdit.Document
{
    /// <summary>A range of the document's text.</summary>
    public interface ISegment
    {
        int Offset { get; }
        int Length { get; }
    }

    /// <summary>One line of a document, without its line break.</summary>
    public class DocumentLine : ISegment
    {
        public int Offset { get; private set; }
        public int Length { get; private set; }
        public int EndOffset { get { return Offset + Length; } }
    }

    /// <summary>The text of an editor.</summary>
    public class TextDocument
    {
        private string _text = string.Empty;

        public string Text
        {
            get { return _text; }
            set
            {
                _text = value ?? string.Empty;
            }
        }

        public int TextLength { get { return _text.Length; } }

        public void Insert(int offset, string text)
        {
            Replace(offset, 0, text);
        }

        public void Replace(ISegment segment, string text)
        {
            Replace(segment.Offset, segment.Length, text);
        }

        public void Replace(int offset, int length, string text)
        {
            if (offset < 0 || length < 0 || offset + length > _text.Length)
                throw new ArgumentOutOfRangeException("offset");
            _text = _text.Substring(0, offset) + (text ?? string.Empty) + _text.Substring(offset + length);
        }
    }
}
