using System.Windows;

namespace QUARATOR.Controls.Xaml
{
    /// <summary>
    /// The templates of the menu and toolbar items, by key; loaded once, on first use.
    /// </summary>
    public static class RTemplateDictionary
    {
        private static ResourceDictionary s_Dictionary;

        public static ResourceDictionary Dictionary
        {
            get
            {
                if (s_Dictionary == null)
                    s_Dictionary = new RTemplateResources();
                return s_Dictionary;
            }
        }
    }
}
