using System;

namespace QUARATOR.Business.Document
{
    /// <summary>
    /// Битовые свойства доверенности
    /// </summary>
    [Flags]
    enum RTrustPropertiesFlags : uint
    {
        /// <summary>
        /// Нет флагов
        /// </summary>
        NoBits = 0,

        /// <summary>
        /// Признак разовой доверенности (устарел - значение игнорируется)
        /// </summary>
        [Obsolete]
        DisposableTrust = 1,
        
        /// <summary>
        /// Признак в пользу третьих лиц
        /// </summary>
        InFavourOfThirdPartyTrust = 2,
        
        /// <summary>
        /// Признак прекращение срока действия одновременно с ДБО
        /// </summary>
        FinishesSimultaneouslyWithTrustedAgree = 4,

        /// <summary>
        /// Полная сумма допустимых значений всех флагов
        /// </summary>
        AllBits = DisposableTrust | InFavourOfThirdPartyTrust | FinishesSimultaneouslyWithTrustedAgree,
    }
}
