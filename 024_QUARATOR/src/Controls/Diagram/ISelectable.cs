/*
 * Declares a contract for objects whose selected state callers can read and set.
 */
namespace QUARATOR.Controls.Diagram
{
    public interface ISelectable
    {
        bool IsSelected { get; set; }
    }
}
