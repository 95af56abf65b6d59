/*
 * Enumerates the card actions Create, Present, Edit and EditInAgree, numbered zero to three.
 */
namespace QUARATOR.Business.Card
{
    public enum cardActionType
    {
        Create = 0,
        Present = 1,
        Edit = 2,
        EditInAgree = 3,
    }
}
