using QUARATOR.Core;
using QUARATOR.Common;

namespace QUARATOR.Business.Agree
{
    public class RClientCreditAgree : RCreditAgreeBase
    {
        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="isNew">Признак того, что договор новый</param>
        public RClientCreditAgree(bool isNew = true)
            :base(isNew)
        {
            // Loading by ID leaves the type ID to come from the database instead.
            SetTypeID(RObjectStandardTypes.ClientCreditAgree);
        }

        /// <summary>
        /// Конструктор класса договора по его уникальному идентификатору в БД
        /// </summary>
        /// <param name="id">Уникальный идентификатор договора в БД</param>
        public RClientCreditAgree(decimal id) : base(id) { }
    }
}
