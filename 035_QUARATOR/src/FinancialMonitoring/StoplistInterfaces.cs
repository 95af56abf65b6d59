using System;
using System.Collections.Generic;
using QUARATOR.Core;
using QUARATOR.Business.Core;
using QUARATOR.Business.Client;
using QUARATOR.View.Core;
using System.Collections;
using QUARATOR.Common;

namespace QUARATOR.FinancialMonitoring
{
    /// <summary>
    /// Представляет список контроля операций (СКО).
    /// </summary>
    public interface IStoplist : IObject,
                                 IName
    {
        /// <summary>
        /// Тип списка контроля операций.
        /// </summary>
        string StoplistType { get;}
        /// <summary>
        /// Датам последнего изменения списка контроля операций, которая 
        /// была получена от ФСФМ.
        /// </summary>
        DateTime LastModificationDate { get;}
        /// <summary>
        /// Маски поиска субъекта.
        /// </summary>
        IList<IStoplistSearchMaskForRegisteredClient> StoplistSearchMasksForRegisteredClient { get; }
        /// <summary>
        /// Маски поиска субъекта, являющегося юридическим лицом.
        /// </summary>
        IList<IStoplistSearchMaskForLegalClient> StoplistSearchMasksForLegalClient { get; }
        /// <summary>
        /// Отображает наличие право на доступ к данному СКО.
        /// </summary>
        bool HasRight { get; }
        /// <summary>
        /// Список ссылок на КФМ - является ли этот СКО категории КФМ.
        /// </summary>
        bool IsKfm { get; }
        /// <summary>
        /// История версий СКО.
        /// </summary>
        IStoplistVersionCollection VersionHistory { get; }
    }

    /// <summary>
    /// Представляет маску поиска субъекта.
    /// </summary>
    public interface IStoplistSearchMask: IObject,
                                          IName
    {
        /// <summary>
        /// Список контроля операций.
        /// </summary>
        IStoplist Stoplist { get; }
        /// <summary>
        /// Тип субъекта для поиска.
        /// </summary>
        RObjectStandardTypes DestinationObjectType { get; }
        /// <summary>
        /// Битовая маска поиска.
        /// </summary>
        decimal BitMask { get; }
        /// <summary>
        /// Коэффициент нечеткого поиска с учетом транслитерации.
        /// </summary>
        Nullable<int> FuzzyMatchWithTransliterationCoefficient { get; }
        /// <summary>
        /// Коэффициент нечеткого поиска с учетом сравнения одинаковых языковых символов.
        /// </summary>
        Nullable<int> FuzzyMatchSameLanguageCoefficient { get;}
        /// <summary>
        /// Приоритет маски.
        /// </summary>
        Int32 Priority { get; }
    }

    /// <summary>
    /// Представляет маску поиска субъекта, являющегося юридическим лицом.
    /// </summary>
    public interface IStoplistSearchMaskForLegalClient : IStoplistSearchMask
    {
        /// <summary>
        /// Все флаги маски.
        /// </summary>
        StoplistSearchMaskForLegalCientFlags MaskFlags { get;}
        /// <summary>
        /// Имя.
        /// </summary>
        bool IsName { get;}
        /// <summary>
        /// ИНН.
        /// </summary>
        bool IsINN { get;}
        /// <summary>
        /// Нечеткий поиск.
        /// </summary>
        bool IsFuzzyMatch { get;}
        /// <summary>
        /// Транслитерация.
        /// </summary>
        bool IsTransliteration { get;}
    }

    /// <summary>
    /// Предоставляет информацию о принадлежности клиента к стоплисту.
    /// </summary>
    public interface IClientInStoplist
    {
        /// <summary>
        /// Списки, в которых клиент присутствует.
        /// </summary>
        IList<IStoplist> Stoplists { get; }
        /// <summary>
        /// Записи стоплистов, с которыми совпал клиент.
        /// </summary>
        IList<IStoplistEntry> StoplistEntries { get; }
    }
}
