using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Common;

namespace QUARATOR.ExternalSystem
{
    /// <summary>
    /// Класс представляет собой коллекцию параметров
    /// настроек конвертера для приёма и передачи файлов обмена.
    /// </summary>
    [RReadCollection("FILE_RECEIVE.GetT94_SRC", RReadMethod.ReadFromServiceByPaging)]
    public class RExchangeFileConverterSettingCollection : RBaseObjectCollection<RExchangeFileConverterSetting>
    {
        /// <summary>
        /// Инициализация экземпляра класса <see cref="RExchangeFileConverterSettingCollection"/>.
        /// </summary>
        public RExchangeFileConverterSettingCollection()
        {
        }

        /// <summary>
        /// Инициализация экземпляра класса <see cref="RExchangeFileConverterSettingCollection"/>.
        /// </summary>
        /// <param name="coll">Коллекция конвертеров.</param>
        public RExchangeFileConverterSettingCollection(IEnumerable<RExchangeFileConverterSetting> coll)
            : base(coll)
        {
        }

        /// <summary>
        /// Получает профиль параметров конвертера для приёма и передачи 
        /// файлов обмена по формату и типу файла обмена.
        /// </summary>
        /// <param name="eftp">Формат вида обмена.</param>
        /// <param name="fltp">Тип файла обмена.</param>
        /// <returns>
        /// Отыскиваемый профиль или <see langword="null"/>.
        /// </returns>
        public RExchangeFileConverterSetting GetByFormat(decimal eftp, String fltp)
        {
            // Uses the same exact match as the profile collection; returns null when there is no
            // match and the first item when there are duplicates.
            return this.Where(v => v.FileFormatID == eftp && v.FileType == fltp).FirstOrDefault();
        }
    }
}
