using System.Collections.Generic;
using QUARATOR.Business.TypeManager;

namespace QUARATOR.Business.Core
{
    /// <summary>
    /// Интерфейс колецкции срезав исторрии операций
    /// </summary>
    public interface ICutOfHistoryCollection : ICollection<ICutOfHistory>
    {
        /// <summary>
        /// Найти срез по идентификатору
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        ICutOfHistory FindByID(decimal id);

        /// <summary>
        ///  Найти среза по полю PrevOPTP (код реальной операции "предыдущей" опер) среза.
        /// </summary>
        /// <param name="OPTP"></param>
        /// <returns></returns>
        ICutOfHistory FindByPrevOPTP(decimal OPTP);

        /// <summary>
        /// Возвращает самый первый срез по дате проводки (OperDate).
        /// </summary>
        /// <returns></returns>
        ICutOfHistory GetFirstCutOfHistory();
    }
}
