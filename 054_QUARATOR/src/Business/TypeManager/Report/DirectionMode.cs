/*
 * A side or direction choice, with None as 0 and the four sides numbered 1 to 4.
 */
namespace QUARATOR.Business.TypeManager.Report
{
    public enum DirectionMode
    {
        None = 0,
        Left = 1,
        Top = 2,
        Right = 3,
        Bottom = 4,
    }
}
