/*
 * Declares external systems and how they are listed. A flags enum selects which systems a manager
 * returns, and a second enum gives the fixed ids of known systems along with their display text.
 * IExternalSystem exposes a system's legal entity, its external name and one boolean for each
 * role. IExternalSystemManager.getSystems takes a combination of flags and returns the matching
 * collection.
 */
using System;
using System.ComponentModel;
using QUARATOR.Business.Core;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Legal;
using QUARATOR.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.ExternalSystem
{
    /// <summary>
    /// [Flags] lets callers combine members with a bitwise OR. Each value is a distinct power of
    /// two from 1 to 65536, so any combination decodes back to its members. For example,
    /// CardFrontProcessor | CardPersonalizationCenter is 17, and 17 &amp; 16 is non-zero.
    /// </summary>
    [Flags]
    public enum ExternalSystemObjectFlags
    {
        /// <summary>
        /// Bits 1 to 64 cover the kinds of system object; the list filters start at bit 128.
        /// </summary>
        CardFrontProcessor = 1,
        CardClearingProcessor = 2,
        CardIssuerAuthorizationCenter = 4,
        CardAcquireAuthorizationCenter = 8,
        CardPersonalizationCenter = 16,
        ExternalSystem = 32,
        ProviderService = 64,

        // Filters of the external systems list (RExternalSystemCollection.GetLoadingFlag)
        AUTHORIZATION_AGENTS = 128,
        CLEARING_AGENTS = 256,
        SETTLEMENT_AGENTS = 512,
        ISSUER_AUTH_AGENTS = 1024,
        REG_AUTH_AGENTS = 2048,
        EXTERNAL_SYSTEM = 4096,
        TELLER_SYSTEM = 8192,
        /// <summary>
        /// Every system, whatever its roles: no filter position is set.
        /// </summary>
        Extended = 16384,
        // The systems of valuable papers; a bit no member uses, as the code gives no filter
        // position for it
        ValuablePapers = 32768,
        // The subscriber systems of the request form's list; a bit no member uses, as the code gives
        // no filter position for it
        IsAbonet = 65536,
    }

    /// <summary>
    /// The ids are not in declaration order: each value from 0 to 24 appears once, and PayServer
    /// takes 100. A stored id therefore has to be cast by value.
    /// </summary>
    public enum ExternalSystemSystemName
    {
        [DisplayString("<Нет>")]
        None = 0,
        /// <summary>
        /// _3CARDF and _3CARDR have a leading underscore because a C# identifier cannot start with
        /// a digit. XML_BUS and Migom_PayServer use an underscore where their display codes have a
        /// space or parentheses.
        /// </summary>
        [DisplayString("3CARDF - Центр Авторизации (ПСиТ)")]
        _3CARDF = 6,
        [DisplayString("3CARDR - Система 3CARD-R")]
        _3CARDR = 24,
        [DisplayString("BSS2_kiosk - Терминал гашения кредитов")]
        BSS2_kiosk = 16,
        [DisplayString("BSSTCP - БСС клиент (BSS)")]
        BSSTCP = 4,
        [DisplayString("Begom - Система денежных переводов 'Бегом'")]
        Begom = 21,
        [DisplayString("CASH - Внешняя касса")]
        CASH = 9,
        [DisplayString("CHSERV - ChServ (ПСиТ)")]
        CHSERV = 5,
        [DisplayString("Contact - Система денежных переводов 'Contact'")]
        Contact = 18,
        [DisplayString("NormeNo - Платежная система NormeNo")]
        NormeNo = 19,
        [DisplayString("ExperianInterfaxBKI - Бюро кредитных историй Экспириан-Интерфакс")]
        ExperianInterfaxBKI = 10,
        [DisplayString("GATE - Шлюз 3Card-R")]
        GATE = 11,
        [DisplayString("GEPROF0 - Банк-Пример Кворум Головы (Филиал 0)")]
        GEPROF0 = 14,
        [DisplayString("IBSBankir - ИБС Банкир")]
        IBSBankir = 13,
        [DisplayString("METHODIX - CRM MethodiX (CSBI)")]
        METHODIX = 3,
        [DisplayString("Migom - Система денежных переводов 'Migom'")]
        Migom = 17,
        [DisplayString("Migom(PayServer) - Система денежных переводов 'Migom' (на базе сервера платежных систем)")]
        Migom_PayServer = 22,
        [DisplayString("NationalBKI - Национальное Бюро Кредитных Историй")]
        NationalBKI = 12,
        [DisplayString("PayServer - Сервер платежной системы")]
        PayServer = 100,
        [DisplayString("RRAM - Центр Авторизации (ПСиТ) RRAM")]
        RRAM = 15,
        [DisplayString("SVFE - Smart Vista Front End")]
        SVFE = 2,
        [DisplayString("Unistream - Система денежных переводов 'Юнистрим'")]
        Unistream = 20,
        [DisplayString("WEB3CARDR - WEB интерфейс 3Card-R (ПСиТ)")]
        WEB3CARDR = 7,
        [DisplayString("XML BUS - Сервисная шина предприятия eXtream (CSBI)")]
        XML_BUS = 8,
        [DisplayString("YANDEX - Яндекс-Деньги")]
        YANDEX = 1,
        [DisplayString("eKassir - Терминальный процессинг eKassir")]
        eKassir = 23,
    }

    /// <summary>
    /// A system's roles come as separate read-only booleans, one per role, rather than as
    /// ExternalSystemObjectFlags, so a system can report several roles at once.
    /// </summary>
    public interface IExternalSystem : IBusinessObject, IObject, IObjectReference, IBDObjectReference,
        IDynamicTypeDescriptor, IBaseObject, IComparableObject, ICloneable, INotifyPropertyChanged,
        IValidateableObject, ICustomTypeDescriptor, IDataErrorInfo, IXmlSerialaze, IName
    {
        ILegal Legal { get; }

        string ExternalName { get; }

        bool IsSettlementObject { get; }

        bool IsCentreOfAuthorization { get; }

        bool IsCentreOfClearing { get; }

        bool IsIssuerAuthorizationCentre { get; }

        bool IsAcquirerAuthorizationCentre { get; }

        bool IsRegionalCentreOfAuthorization { get; }

        bool IsPersonalizationCentre { get; }

        bool IsExternalSystem { get; }

        bool IsProvider { get; }

        bool IsTellersSystem { get; }
    }

    public interface IExternalSystemManager : IObject, IObjectReference, IBDObjectReference,
        IDynamicTypeDescriptor, IBaseObject, IComparableObject, ICloneable, INotifyPropertyChanged,
        IValidateableObject, ICustomTypeDescriptor, IDataErrorInfo, IXmlSerialaze, IName
    {
        /// <summary>
        /// Takes flags that may be combined; which systems match a given combination, and how the
        /// filter bits interact with the role bits, is left to the implementer.
        /// </summary>
        IExternalSystemCollection getSystems(ExternalSystemObjectFlags flag);
    }
}
