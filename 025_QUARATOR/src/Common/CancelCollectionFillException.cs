/*
 * The exception message is the count passed in, so 42 gives the message "42". Only code in this
 * assembly can create it.
 */
namespace QUARATOR.Common
{
    public class CancelCollectionFillException : RGeneralException
    {
        internal CancelCollectionFillException(long cnt)
            : base(cnt.ToString())
        {
        }
    }
}
