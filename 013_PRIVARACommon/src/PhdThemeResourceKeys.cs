using System.Windows;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace PRIVARA.Common
{
    /// <summary>
    /// Keys of the theme resources shared by the views; the values stand in Themes/Generic.xaml.
    /// </summary>
    public static class PhdThemeResourceKeys
    {
        public static readonly ComponentResourceKey BackgroundBrushKey = new ComponentResourceKey(typeof(PhdThemeResourceKeys), "BackgroundBrushKey");
        public static readonly ComponentResourceKey BaseFontSize = new ComponentResourceKey(typeof(PhdThemeResourceKeys), "BaseFontSize");
    }
}
