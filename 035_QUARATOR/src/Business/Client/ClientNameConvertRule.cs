/*
 * Names three client-name conversion rules; NoConvert is zero, so it is the default.
 */
namespace QUARATOR.Business.Client
{
    public enum ClientNameConvertRule
    {
        NoConvert = 0,
        UpperCaseOnly = 1,
        FirstLetterUpperCaseOnly = 2,
    }
}
