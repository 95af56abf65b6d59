using QUARATOR.Business.Core;

namespace QUARATOR.ABS.Interfaces
{
    /// <summary>
    /// Корреспонденция счетов, по которой строится строка описания отчета; read through the
    /// business object factory by its ID.
    /// </summary>
    public interface IRCorrespondence : IBaseObject, IBDObjectReference
    {
    }
}
