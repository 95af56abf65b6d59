/*
 * Horizontal alignment of a report column, numbered implicitly as Left 0, Center 1 and Right 2.
 */
namespace QUARATOR.Business.TypeManager.Report
{
    public enum RReportColumnAlignment
    {
        Left,
        Center,
        Right
    }
}
