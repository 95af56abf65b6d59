/*
 * Direction for listing a department hierarchy: whole, upward or downward.
 */
namespace QUARATOR.Business.BankTopology
{
    public enum DepartmentHierarchyDirection
    {
        EntireList = 0,
        ListUp = -1,
        ListDown = 1
    }
}
