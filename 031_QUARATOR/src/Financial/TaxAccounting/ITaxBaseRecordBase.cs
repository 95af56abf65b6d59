namespace QUARATOR.Financial.TaxAccounting
{
    /// <summary>
    /// Запись налоговой базы: the common contract of the tax base records (RTaxBaseRecordBase).
    /// </summary>
    public interface ITaxBaseRecordBase
    {
    }
}
