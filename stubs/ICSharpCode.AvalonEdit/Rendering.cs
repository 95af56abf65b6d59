// Stand-in for ICSharpCode.AvalonEdit.Rendering (the AvalonEdit text editor library): the colorizer
// base class that the editor's renderer calls line by line. Nothing renders here, so no line is
// colorized and ChangeLinePart finds no visual element.
using System;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;

namespace ICSharpCode.AvalonEdit.Rendering
{
    public class VisualLineElementTextRunProperties
    {
        public void SetBackgroundBrush(Brush brush)
        {
        }

        public void SetForegroundBrush(Brush brush)
        {
        }
    }

    public class VisualLineElement
    {
        public VisualLineElementTextRunProperties TextRunProperties { get; private set; }
    }

    public abstract class DocumentColorizingTransformer
    {
        /// <summary>Called by the renderer for each line that it shows.</summary>
        protected abstract void ColorizeLine(DocumentLine line);

        /// <summary>Applies action to the rendered elements between the two offsets.</summary>
        protected void ChangeLinePart(int startOffset, int endOffset, Action<VisualLineElement> action)
        {
        }
    }
}
