using System.Windows;

// The default styles of RTAControl, AnalogClock and FormatButton are in Themes/Generic.xaml.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
