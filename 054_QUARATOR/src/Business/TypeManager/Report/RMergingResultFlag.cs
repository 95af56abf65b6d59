/*
 * The members take the implicit values 0 to 3 in declaration order, so reordering them changes the
 * stored numbers.
 */
namespace QUARATOR.Business.TypeManager.Report
{
    public enum RMergingResultFlag
    {
        NoDif, 
        FromBase,
        FromXml,
        Ok,
    }
}
