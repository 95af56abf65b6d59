using System.IO;
using System.Windows;
using System.Windows.Markup;
using QUARATOR.Common;

namespace QUARATOR.TypeManager.Report
{
    /// <summary>
    /// Тема оформления из файла настроек: файл "&lt;ThemeName&gt;.xaml" рядом с файлом
    /// конфигурации добавляется к ресурсам приложения.
    /// </summary>
    public static class ThemeHelper
    {
        /// <summary>
        /// Применяет тему, названную в конфигурации; без имени темы, без файла темы или без
        /// приложения WPF ничего не делает.
        /// </summary>
        public static void SetThemeFromConfigFile()
        {
            string themeName = REnvironment.Current.ThemeName;
            if (string.IsNullOrWhiteSpace(themeName) || System.Windows.Application.Current == null || REnvironment.Current.ConfigFile == null)
                return;
            string path = Path.Combine(REnvironment.Current.ConfigFile.DirectoryName, themeName + ".xaml");
            if (!File.Exists(path))
                return;
            ResourceDictionary dictionary = (ResourceDictionary)XamlReader.Parse(File.ReadAllText(path));
            System.Windows.Application.Current.Resources.MergedDictionaries.Add(dictionary);
        }
    }
}
