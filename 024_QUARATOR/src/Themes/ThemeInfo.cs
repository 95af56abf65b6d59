using System.Windows;

// The controls' default styles are in this assembly's Themes/Generic.xaml; there are no per-theme dictionaries.
// The attribute is WPF's, so it is given only where WPF runs (Windows): a runtime without WPF can't read an assembly
// whose attributes name one of WPF's types.
#if WINDOWS
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
#endif
