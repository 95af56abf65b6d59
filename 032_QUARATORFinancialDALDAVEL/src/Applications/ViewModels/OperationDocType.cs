/*
 * Fixed codes, not declaration order, set each value; 0 names no member.
 */
namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
	public enum OperationDocType
	{
        IncassoOrder = 50,
        TreasureOrder = 34,
        ExchangeOrder = 42
    }
}
