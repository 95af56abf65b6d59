/*
 * Exception for a collection that exceeds its row limit. The Russian message includes the limit
 * that was passed in.
 */
namespace QUARATOR.Common
{
    public class RCollectionExceedMaxRowsException : RGeneralException
    {
        public RCollectionExceedMaxRowsException(long maxrows)
            : base(string.Format("Для коллекции превышено максимальное количество строк: {0}", maxrows))
        {
        }
    }
}
