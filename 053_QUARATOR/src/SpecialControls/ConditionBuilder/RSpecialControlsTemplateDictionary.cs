/*
 * Holds one shared ResourceDictionary. The first time the class is used, the static constructor
 * merges the Templates.xaml dictionary of the QUARATOR.Core assembly into it, and template
 * selectors later look up DataTemplates by key there.
 */
using System;
using System.Windows;

namespace QUARATOR.SpecialControls.ConditionBuilder
{
    /// <summary>
    /// Класс для загрузки и кэширования ресурсов
    /// </summary>
    public static class RSpecialControlsTemplateDictionary
    {
        /// <summary>
        /// Словарь для загруженных шаблонов
        /// </summary>
		public static ResourceDictionary Dictionary = new ResourceDictionary();

        /// <summary>
        /// Конструктор
        /// </summary>
        static RSpecialControlsTemplateDictionary()
        {
            try
            {
                // The "Assembly;component/path" form names a XAML resource compiled into the
                // QUARATOR.Core assembly.
                Uri dictUri = new Uri("QUARATOR.Core;component/Themes/Templates.xaml", UriKind.Relative);
                Dictionary.MergedDictionaries.Add(System.Windows.Application.LoadComponent(dictUri) as ResourceDictionary);
            }
            catch (System.Exception e)
            {
                // A load failure is shown in a message box and then swallowed, so Dictionary stays
                // empty and later key lookups on it return null.
                System.Windows.MessageBox.Show(e.ToString());
            }
        }
    }
}
