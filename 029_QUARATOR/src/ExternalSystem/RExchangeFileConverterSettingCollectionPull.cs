using System;
using System.Security.Cryptography;
using QUARATOR.Common;
using QUARATOR.Configuration.Core;
using QUARATOR.ExternalSystem.Services;

namespace QUARATOR.ExternalSystem
{
    /// <summary>
    /// Статический класс обеспечивающий доступ к загруженной коллекции
    /// конвертеров архитектурных объектов обмена по типам файлов и формату.
    /// </summary>
    public static class RExchangeFileConverterSettingCollectionPull
    {
        #region Поля
        static RExchangeFileConverterSettingCollection allConverters;
        #endregion

        /// <summary>
        /// Все конвертеры, связанные с видами обмена.
        /// </summary>
        public static RExchangeFileConverterSettingCollection AllConverters
        {
            get
            {
                if (allConverters == null)
                {
                    allConverters = new RExchangeFileConverterSettingCollection();
                    // Loads every converter setting once and keeps them for the life of the
                    // process, with no filter parameters.
                    allConverters.Load();
                }
                return allConverters;
            }
        }

        /// <summary>
        /// Получает настройки конвертеров для приёма и передачи
        /// файлов обмена по формату и типу файла обмена.
        /// </summary>
        /// <param name="eftp">Формат вида обмена.</param>
        /// <param name="fltp">Тип файла обмена.</param>
        /// <returns>
        /// Отыскиваемый профиль или <see langword="null"/>.
        /// </returns> 
        public static RExchangeFileConverterSetting GetConverter(decimal eftp, String fltp)
        {
            // Returns null when no converter is configured for this format and file type pair.
            return AllConverters.GetByFormat(eftp, fltp);
        }
    }
}
