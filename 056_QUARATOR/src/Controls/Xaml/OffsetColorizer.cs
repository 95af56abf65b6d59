/*
 * Paints the background of a fixed span of document offsets in an AvalonEdit view. The editor
 * calls ColorizeLine for each line it renders, and the method clips the StartOffset–EndOffset span
 * to that line before recoloring the overlap with Brush.
 */
using System;
using System.Linq;
using ICSharpCode.AvalonEdit.Rendering;
using ICSharpCode.AvalonEdit.Document;
using System.Windows.Media;

namespace QUARATOR.Controls.Xaml
{
    public class OffsetColorizer : DocumentColorizingTransformer
    {
        public int StartOffset { get; set; }
        public int EndOffset { get; set; }
        public Brush Brush { get; set; }

        protected override void ColorizeLine(DocumentLine line)
        {
            if (StartOffset == EndOffset)
                return;

            if (line.Length == 0)
                return;

            if (line.Offset > EndOffset)
                return;

            // The overlap runs from the later of the two starts to the earlier of the two ends.
            // For example, span 10–25 over a line at 20–40 paints 20–25, while a line ending
            // before StartOffset leaves from above to and is skipped below.
            int from = line.Offset > StartOffset
                ? line.Offset
                : StartOffset;

            int to = EndOffset > line.EndOffset
                ? line.EndOffset
                : EndOffset;

            if (from > to)
                return;

            ChangeLinePart(from, to, element =>
                element.TextRunProperties.SetBackgroundBrush(Brush));
        }

        static Action<VisualLineElement> SetForegroundBrush(Brush foregroundBrush)
        {
            return element =>
                element.TextRunProperties.SetForegroundBrush(foregroundBrush);
        }
    }

}
