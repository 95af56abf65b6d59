using System;
using QUARATOR.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.Core;
using QUARATOR.Common;

namespace QUARATOR.Business.Card
{
    /// <summary>
    /// Типы операций с картой
    /// </summary>
    public enum RCardSourceDocOperationTypes : uint
    {
        /// <summary>
        /// Ничего
        /// </summary>
        None = 0,
        /// <summary>
        /// Выпуск карты
        /// </summary>
        NewMain = 1,
        /// <summary>
        /// Выпуск дополнительной карты
        /// </summary>
        NewLink = 2,
        /// <summary>
        /// Изменение карты
        /// </summary>
        Change = 3,
        /// <summary>
        /// Продление срока действия карт
        /// </summary>
        Prolong = 4,
        /// <summary>
        /// Перевыпуск карты
        /// </summary>
        Reissue = 5,
        /// <summary>
        /// Блокировать карту
        /// </summary>
        SetBlock = 6,
        /// <summary>
        /// Аннулировать карту
        /// </summary>
        SetNull = 7,
        /// <summary>
        /// Удалить распоряжения на выпуск и изменение карт
        /// </summary>
        Delete = 8,
        /// <summary>
        /// Перевести карту на счет
        /// </summary>
        ToPerson = 9,
        /// <summary>
        /// Перевести карту с карт.счета
        /// </summary>
        FromPerson = 10,
        /// <summary>
        /// Перевести лимит на карточный счет
        /// </summary>
        LimitToCA = 11,
        /// <summary>
        /// Установка статуса Выдана
        /// </summary>
        Issued = 12,
        /// <summary>
        /// Переводит карту в статус "В работе"
        /// </summary>
        OnLine = 14,
        /// <summary>
        /// Установить произвольный статус
        /// </summary>
        SetStatus = 15,
        /// <summary>
        /// Подключить карту к карточному счету
        /// </summary>
        RegisterCA = 16,
        /// <summary>
        /// Сменить LegalUnit и Owner карты
        /// </summary>
        ChangeCardClid = 17,
        /// <summary>
        /// Аккуратное изменение
        /// </summary>
        ActualForce = 0x60,
        /// <summary>
        /// Изменение типа документа клиента
        /// </summary>
        ChangeClientDCTP = 0x61,
        /// <summary>
        /// Аккуратное изменение без персоналилации
        /// </summary>
        ActualNotPers = 0x62,
        /// <summary>
        /// Изменение дополнительной информации
        /// </summary>
        ChangeAddInfo = 0x63,
        /// <summary>
        /// Card generation for a batch of created cards; its number is not given in the code
        /// </summary>
        GenerateCardForCreateCardBath = unchecked((uint)-24112),
    }

    /// <summary>
    /// Флаги информации с доп. параметрами
    /// </summary>
    [Flags]
    enum RCardSourceDocExtentionFlags : uint
    {
        /// <summary>
        /// Each member holds a single bit, so members can be combined with OR; for example
        /// MainParameters | Blocking = 0x9.
        /// </summary>
        NoBits = 0x0,
        MainParameters = 0x1,
        DebitApplication = 0x2,
        LimitsActivity = 0x4,
        Blocking = 0x8,

        /// <summary>
        /// AllBits sets all 32 bits, including bits that have no named member.
        /// </summary>
        AllBits = 0xFFFFFFFF
    }

    /// <summary>
    /// Флаги информации с дополнительними аналитическими признаками
    /// </summary>
    [Flags]
    enum RCardSourceDocAdditionalAnalyticalSignFlags : uint
    {
        NoBits = 0x0,
        ExpressPersonalization = 0x1,
        DoNotChangePIN = 0x2,
        DoNotUseEnvelopePIN = 0x4,

        AllBits = 0xFFFFFFFF
    }

    /// <summary>
    /// Флаги ограничений к эксплуатации карты
    /// </summary>
    [Flags]
    enum RCardUsabilityRestrictionFlags : uint
    {
        NoBits = 0x0,
        AllowNonCashConversion = 0x1,
        AllowCashConversion = 0x2,
        AllowNonCashOperations = 0x4,
        AllowCashOperations = 0x8,
        AllowOperationalService = 0x10,
        AllowNonOperationalService = 0x20,
        ServicingArea1 = 0x40,
        ServicingArea2 = 0x80,
        MerchandisePayment = 0x100,
        CashOut = 0x200,
        StripeWalletTranslation = 0x400,
        NotAllowOperationWithoutPIN = 0x800,
        /// <summary>
        /// Bits 0x1000 and 0x2000 have no member here; the next one used is 0x4000.
        /// </summary>
        NotAllowInstantReplenishment = 0x4000,

        AllBits = 0xFFFFFFFF
    }

    /// <summary>
    /// Флаги ограничений региональности
    /// </summary>
    [Flags]
    enum RRegionalityRestrictionsFlags : uint
    {
        /// <summary>
        /// The bits are in groups of four, one group per network, with the fourth bit of each group
        /// unused; for example the own-network bits are 0x1 to 0x4 and the affiliate bits are 0x10
        /// to 0x40.
        /// </summary>
        NoBits = 0x00,
        OwnNetworkAllowOperationInCardCurrency = 0x01,
        OwnNetworkAllowOperationInResidentCurrency = 0x02,
        OwnNetworkAllowOperationInAnyCurrency = 0x04,
        AffiliateNetworkAllowOperationInCardCurrency = 0x10,
        AffiliateNetworkAllowOperationInResidentCurrency = 0x20,
        AffiliateNetworkAllowOperationInAnyCurrency = 0x40,
        ForeignNetworkOwnCountryAllowOperationInCardCurrency = 0x100,
        ForeignNetworkOwnCountryAllowOperationInResidentCurrency = 0x200,
        ForeignNetworkOwnCountryAllowOperationInAnyCurrency = 0x400,
        ForeignNetworkForeignCountryAllowOperationInCardCurrency = 0x1000,
        ForeignNetworkForeignCountryAllowOperationInResidentCurrency = 0x2000,
        ForeignNetworkForeignCountryAllowOperationInAnyCurrency = 0x4000,
        
        AllBits = 0xFFFFFFFF
    }
}
