/*
 * Enumerates smartcard reader states: None, Inserted and Ejected, numbered zero to two.
 */
namespace QUARATOR.Business.Card
{
    public enum ReaderSmartcardState
    {
        None = 0,
        Inserted = 1,
        Ejected = 2,
    }
}
