/*
 * Contract for items holding an initial order number, a current order number and a deletion flag.
 */
namespace QUARATOR.Business.TypeManager.Report
{
    public interface IOrderedObject
    {
        int InitialOrderNumber { get; set; }

        int OrderNumber { get; set; }

        bool Deleted { get; set; }
    }
}
