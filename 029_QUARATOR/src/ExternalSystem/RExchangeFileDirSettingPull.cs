/*
 * Builds once, on first access, a dictionary of named file-exchange directories. Each of a fixed
 * list of keys takes its path from the application directories configuration section. A non-empty
 * name in the user directories collection with the same ID overrides that path. GetDirectory looks
 * keys up in this dictionary and yields an empty string for unknown keys.
 * GetDirectoryForDirectionType maps a direction type to one of five of the keys.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Configuration.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Data.Core;

namespace QUARATOR.ExternalSystem
{
    /// <summary>
    /// Статический класс доступа к справочнику
    /// </summary>
    public static class RExchangeFileDirSettingPull
    {
        /// <summary>
        /// Static cache shared by all callers; once built it is reused and never refreshed.
        /// </summary>
        private static Dictionary<string, string> allDirs;
        
        /// <summary>
        /// Справочник (параметры конфигурации настроек) каталогов
        /// файлов обмена
        /// </summary>
        public static Dictionary<string, string> AllDirs
        {
            get 
            {
                if (allDirs == null)
                {
                    allDirs = new Dictionary<string, string>();

                    // Only these keys are ever stored, so GetDirectory returns an empty string for
                    // any other name. The keys are distinct, so each Add below succeeds once.
                    string[] ups = new string[]
                                        {
                                            "DirMAIL_SOURCE",
                                            "DirMAIL_IN",
                                            "DirMAIL_OUT",
                                            "DirCORRECT_MAIL",
                                            "DirINCORRECT_MAIL",
                                            "DirMAIL",
                                            "DirPAY_OUT",
                                            "DirMAILBANK",
                                            "DirPAY_IN",
                                            "DirEXTSYS",
                                            "DirJPID",
                                        };
                    // The user directories collection is fetched once, before the loop, and
                    // searched by key for each entry.
                    IStandardCollection src = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.Directories);

                    foreach (string v in ups)
                    {
                        string value;
                        RDirectoryConfigurationElement el = RConfigurationManager.Instance.GetApplicationDirectoriesSection().Directories[v];

                        // With no configuration element for the key, the default is an empty
                        // string.
                        if (el != null)
                        {
                            value = el.Path;
                        }
                        else
                        {
                            value = String.Empty;
                        }
                        // A user entry overrides the configured path only when its Name is
                        // non-empty. Config path X with user Name Y gives Y; an empty user Name
                        // gives X; neither gives an empty string.
                        IStandardCollectionItem userDirectory = src.FindByID(v);
                        if (userDirectory != null && !String.IsNullOrEmpty(userDirectory.Name))
                        {
                            value = userDirectory.Name;
                        }
                        // Every key in the list is stored, even when its value is empty, so
                        // lookups for these keys always succeed.
                        allDirs.Add(v, value);
                    }
                }
                return allDirs;
            }
        }

        /// <summary>
        /// Возвращает каталог по заданной ключевой строке
        /// </summary>
        /// <param name="sectionName">Ключевая строка запрашиваемого каталога</param>
        /// <returns>Каталог файловой системы, если он найден в справочнике, или пустая строка, если нет</returns>
        public static string GetDirectory(string sectionName)
        {
            string dir = String.Empty;
            // On a miss TryGetValue sets dir to null, so it is reset to an empty string to keep
            // the documented result.
            if (!RExchangeFileDirSettingPull.AllDirs.TryGetValue(sectionName, out dir))
            {
                dir = String.Empty;
            }

            return dir;
        }

        /// <summary>
        /// Возвращает каталог по заданному типу направления для вида обмена
        /// </summary>
        /// <param name="directoryType">Тип направления при обработке файлов обмена.</param>
        /// <returns>Каталог файловой системы</returns>
        public static string GetDirectoryForDirectionType(RExchangeFileDirectoryTypes directoryType)
        {
            // A direction type other than the five handled leaves key empty, and the method
            // returns an empty string without reading AllDirs.
            string key = String.Empty;
            if (directoryType == RExchangeFileDirectoryTypes.In)
            {
                key = "DirMAIL_IN";
            }
            else if (directoryType == RExchangeFileDirectoryTypes.Out)
            {
                key = "DirMAIL_OUT";
            }
            else if (directoryType == RExchangeFileDirectoryTypes.Correct)
            {
                key = "DirCORRECT_MAIL";
            }
            else if (directoryType == RExchangeFileDirectoryTypes.InCorrect)
            {
                key = "DirINCORRECT_MAIL";
            }
            else if (directoryType == RExchangeFileDirectoryTypes.Source)
            {
                key = "DirMAIL_SOURCE";
            }

            string dir = String.Empty;
            // The direction types map to DirMAIL_IN, DirMAIL_OUT, DirCORRECT_MAIL,
            // DirINCORRECT_MAIL and DirMAIL_SOURCE; the lookup then follows GetDirectory's rules.
            if (!String.IsNullOrEmpty(key))
            {
                dir = RExchangeFileDirSettingPull.GetDirectory(key);
            }
            return dir;
        }
    }
}
