using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using QUARATOR.Common;
using QUARATOR.Configuration.Core;
using QUARATOR.ExternalSystem.Services;

namespace QUARATOR.ExternalSystem
{
    /// <summary>
    /// Статический класс доступа к коллекции загруженных объектов.
    /// </summary>
    public static class RExchangeFileTypeSettingCollectionPull
    {
        #region Поля
        /// <summary>
        /// Once this full collection is loaded, GetExchangeFileType reads from it and stops using
        /// the per-format cache.
        /// </summary>
        static volatile RExchangeFileTypeSettingCollection allExchangeFileType;
        static readonly object allExchangeFileTypeLock = new object();
        static readonly object eftpFileTypesLock = new object();
        /// <summary>
        /// Cache of profiles loaded per format, used only while the full collection has not been
        /// loaded.
        /// </summary>
        static Dictionary<decimal, RExchangeFileTypeSettingCollection> eftpFileTypes;
        #endregion
        /// <summary>
        /// Колекция профилей видов обмена
        /// </summary>
        public static RExchangeFileTypeSettingCollection AllExchangeFileType
        {
            get 
            {
                if (allExchangeFileType == null)
                {
                    lock (allExchangeFileTypeLock)
                    {
                        if (allExchangeFileType == null)
                        {
                            RExchangeFileTypeSettingCollection loaded = new RExchangeFileTypeSettingCollection();
                            loaded.Load();
                            allExchangeFileType = loaded;
                        }
                    }
                }
                return allExchangeFileType; 
            }
        }

        /// <summary>
        /// Справочник профилей видов обмена в разрезе форматов
        /// </summary>
        private static Dictionary<decimal, RExchangeFileTypeSettingCollection> EftpFileTypes
        {
            get
            {
                lock (eftpFileTypesLock)
                {
                    if (eftpFileTypes == null)
                    {
                        eftpFileTypes = new Dictionary<decimal, RExchangeFileTypeSettingCollection>();
                    }
                }
               
                return eftpFileTypes;
            }
        }

        /// <summary>
        /// Метод загружает профиль вида обмена из БД, 
        /// если его ещё нет в глобальной коллекции.
        /// </summary>
        /// <param name="eftp">Формат вида обмена</param>
        /// <param name="fltp">Тип файла обмена</param>
        /// <returns>Профиль вида обмена из глобальной коллекции</returns>
        public static RExchangeFileTypeSetting GetExchangeFileType(decimal eftp, String fltp)
        {
            RExchangeFileTypeSetting result = null;
            // Reads the field, not the property, so this path never triggers a load of every
            // profile.
            if (allExchangeFileType != null)
            {
                result = allExchangeFileType.GetByFormat(eftp, fltp);
            }
            else
            {
                RExchangeFileTypeSettingCollection fileTypes;
                Dictionary<decimal, RExchangeFileTypeSettingCollection> v;
                // The lock covers lookup, load and insert, so two threads cannot load the same
                // format twice or add the same key twice.
                lock (v = EftpFileTypes)
                {
                    fileTypes = null;
                    bool deb = EftpFileTypes.TryGetValue(eftp, out fileTypes);
                    if (!deb)
                    {
                        fileTypes = new RExchangeFileTypeSettingCollection(eftp);
                        // Loads only profiles for this format, because the eftp constructor sets
                        // the p_nEFTP filter.
                        fileTypes.Load();
                        EftpFileTypes.Add(eftp, fileTypes);
                    }
                    // May return null when the format loads but has no profile of this file type;
                    // that result is not cached separately.
                    result = fileTypes.GetByFormat(eftp, fltp);
                }
            }
            return result;
        }

        /// <summary>
        /// Получает профиль вида обмена по формату и типу файла обмена.
        /// </summary>
        /// <param name="toft">Формат кода вида обмена.</param>
        /// <param name="fltp">Тип файла обмена.</param>
        /// <returns>
        /// Отыскиваемый профиль или <see langword="null"/>.
        /// </returns> 
        public static RExchangeFileTypeSetting GetByFormatCode(String toft, String fltp)
        {
            // Forces the full collection to load. Equals throws if a profile has a null
            // FileFormatCode.
            return AllExchangeFileType.Where(v => v.FileFormatCode.Equals(toft) && v.FileType.Equals(fltp)).FirstOrDefault();
        }
    }
}
