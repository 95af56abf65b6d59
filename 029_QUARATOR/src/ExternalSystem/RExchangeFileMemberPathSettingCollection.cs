using System;
using System.Collections.Generic;
using QUARATOR.Common;

namespace QUARATOR.ExternalSystem
{
    /// <summary>
    /// Класс описывает коллекцию профилей обработки файлов в разрезе участника
    /// </summary>
    [RReadCollection("FILE_SEND.GetMemberDirectoryPaths_CRS", RReadMethod.ReadFromServiceByPaging)]
    public class RExchangeFileMemberPathSettingCollection : RBaseObjectCollection<RExchangeFileMemberPathSetting>
    {
        #region Поля
        /// <summary>
        /// Process-wide instance, loaded once on first access.
        /// </summary>
        private static RExchangeFileMemberPathSettingCollection memberPathSetting;
        private Dictionary<String, RExchangeFileMemberPathSetting> dic;
        #endregion

        /// <summary>
        /// Инициализация экземпляра класса <see cref="RExchangeFileMemberPathSettingCollection"/>.
        /// </summary>
        public RExchangeFileMemberPathSettingCollection()
        {
        }

        /// <summary>
        /// Коллекция профилей обработки файлов в разрезе участника
        /// </summary>
        public static RExchangeFileMemberPathSettingCollection MemberPathSetting
        {
            get
            {
                if (memberPathSetting == null)
                {
                    memberPathSetting = new RExchangeFileMemberPathSettingCollection();
                    memberPathSetting.Load();
                }
                return memberPathSetting;
            }
        }

        /// <summary>
        /// Получает профиль для обработки файлов в разрезе участника.
        /// </summary>
        /// <param name="fileSetting">Профиль вида обмена.</param>
        /// <param name="wdir">Подкаталог обработки файлов.</param>
        /// <param name="memberID">ОБъект-получатель.</param>
        /// <returns>Искомый <see cref="RExchangeFileMemberPathSetting"/>.</returns>
        public RExchangeFileMemberPathSetting GetMemberPathSetting(RExchangeFileTypeSetting fileSetting, string wdir, decimal memberID)
        {
            RExchangeFileMemberPathSetting result = null;
            // The lookup dictionary is built once from the loaded items and is not rebuilt if the
            // collection changes later.
            if (dic == null)
            {
                if (!IsLoad)
                {
                    this.Load();
                }
                //Составляем справочник
                dic = new Dictionary<string, RExchangeFileMemberPathSetting>();
                foreach (var v in this)
                {
                    // Add throws if two loaded rows produce the same KeyIndex.
                    dic.Add(v.KeyIndex, v);
                }

            }
            // Lookups go from most to least specific: the full key, then without the file type,
            // then without the format, then without the member. The first match wins.
            String k = RExchangeFileMemberPathSetting.GetKeyIndex(wdir,
                memberID,
                fileSetting.FileFormatID,
                fileSetting.FileType);

            // Ищем с типом файла
            RExchangeFileMemberPathSetting found = null;
            if (dic.TryGetValue(k, out found))
            {
                result = found;
            }

            // Ищем без типа файла
            if (result == null)
            {
                k = RExchangeFileMemberPathSetting.GetKeyIndex(wdir,
                    memberID,
                    fileSetting.FileFormatID,
                    String.Empty);

                if (dic.TryGetValue(k, out found))
                {
                    result = found;
                }
            }
            // Ищем без формата файла и типа файла
            if (result == null)
            {
                k = RExchangeFileMemberPathSetting.GetKeyIndex(wdir,
                    memberID,
                    null,
                    String.Empty);

                if (dic.TryGetValue(k, out found))
                {
                    result = found;
                }
            }
            // Ищем без участника, формата файла и типа файла
            if (result == null)
            {
                k = RExchangeFileMemberPathSetting.GetKeyIndex(wdir,
                    null,
                    null,
                    String.Empty);

                if (dic.TryGetValue(k, out found))
                {
                    result = found;
                }
            }
            // Null when not even the generic row for this wdir exists.
            return result;
        }
    }
}
