using System.Windows;

// Generic.xaml in Themes/ of this assembly holds the default styles of its controls.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
