using QUARATOR.Common;

namespace QUARATOR.Business.Financial
{
    /// <summary>
    /// Корреспондентский счет
    /// </summary>
    [RReadCollectionAttribute("ACC_CLEARING.CorrAccounts_Get", Method = RReadMethod.CommonMethod, ColID = "n67acnc", AutoAddErrorParam = false)]
    public class RCorrespondentAccountCollection : RObjectCollection<RCorrespondentAccount>
    {
    }
}
