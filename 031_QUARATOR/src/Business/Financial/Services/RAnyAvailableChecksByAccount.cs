using QUARATOR.Common;

namespace QUARATOR.Business.Financial.Services
{
    /// <summary>
    /// есть ли доступные для выдачи чеки по счету
    /// </summary>
    [RServiceNameAttribute("CHECKBOOK_RKO.AnyAvailableChecksByACNC", AutoAddErrorParam = false)]
    public class RAnyAvailableChecksByAccount : RExecServiceAdapter
    {
        public RAnyAvailableChecksByAccount(decimal accountId)
        {
            this.AccountId = accountId;
        }

        /// <summary>
        /// Идентификатор счета
        /// </summary>
        [RServicePropertyAttribute("p_nACNC")]
        private decimal AccountId
        {
            get;
            set;
        }

        /// <summary>
        /// Результат
        /// ЕСЛИ ВОЗВРАТИЛ >0  - значит есть чеки
        /// ЕСЛИ возвратил < ==0 значит нет чеков
        /// </summary>
        [RServicePropertyAttribute("p_REST", Direction = System.Data.ParameterDirection.Output, OutDbType= DbParameterType.Number)]
        public decimal? Result
        {
            get;
            set;
        }
    }
}
