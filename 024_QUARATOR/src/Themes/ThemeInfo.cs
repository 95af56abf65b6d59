using System.Windows;

// The controls' default styles are in this assembly's Themes/Generic.xaml; there are no per-theme dictionaries.
#if WINDOWS
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
#endif
