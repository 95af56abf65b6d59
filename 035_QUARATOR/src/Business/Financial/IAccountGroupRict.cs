using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;

namespace QUARATOR.Business.Financial
{
    /// <summary>
    /// Представляет ограничение на балансовый счёт, отнесённый к типу &lt;see cref="AccountGroupType"/&gt;
    /// </summary>
    public interface IAccountGroupRict : IStateableObject<AccountGroupRictState>
    {
        /// <summary>
        /// Возвращает тип группы
        /// </summary>
        AccountGroupType Type { get; }
    }
}
