/*
 * Lists three context menu modes with the explicit values 0, 1 and 2.
 */
namespace QUARATOR.Agree.DALDAVEL.Activity
{
    public enum RContextMenuMode
    {
        TblAgreeMode = 0,
        TblSelAgreeMode = 1,
        TblAgreeMiniMode = 2,
    }
}
