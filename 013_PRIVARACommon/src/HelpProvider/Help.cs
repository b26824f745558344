/*
 * Wires F1-style help into every WPF element so that the Help command opens a compiled help file.
 * Three attached properties carry the help file name, a keyword and a topic id, and each is
 * registered as inheritable, so a value set on a container reaches its descendants. The static
 * constructor also registers one class-wide command binding for ApplicationCommands.Help.
 * CanExecute enables the command when a file name can be found. Executed then opens that file at a
 * topic id, at a keyword index entry or at the table of contents.
 */
using System.Windows;
using System.Windows.Input;
using SetDocument = System.Windows.Forms;
using System.Windows.Media;
using System.Globalization;

namespace PRIVARA.Common.HelpProvider
{
    public static class Help
    {
        /// <summary>
        /// Each field is assigned once in the static constructor, so it is ready before any Get or
        /// Set accessor uses it.
        /// </summary>
        public static readonly DependencyProperty FilenameProperty;
        public static readonly DependencyProperty KeywordProperty;
        public static readonly DependencyProperty TopicIdProperty;

        static Help()
        {
            // The default file name is not empty, so any element without an explicit value still
            // resolves to a file and keeps the Help command enabled.
            FilenameProperty = DependencyProperty.RegisterAttached("Filename"
              , typeof(string), typeof(Help)
              , new FrameworkPropertyMetadata("phdwin_v3.chm"
                , FrameworkPropertyMetadataOptions.Inherits));
            KeywordProperty = DependencyProperty.RegisterAttached("Keyword"
                , typeof(string), typeof(Help)
                , new FrameworkPropertyMetadata("1"
                    , FrameworkPropertyMetadataOptions.Inherits));
            TopicIdProperty = DependencyProperty.RegisterAttached("TopicId"
              , typeof(HelpId), typeof(Help)
                , new FrameworkPropertyMetadata(HelpId.Overview_Contact_Info
                    , FrameworkPropertyMetadataOptions.Inherits));
            // The binding is registered here, and a static constructor runs only on first use of
            // the class, so help works only after some code has touched Help (for example a XAML
            // attribute that sets one of these properties).
            CommandManager.RegisterClassCommandBinding(
              typeof(FrameworkElement), new CommandBinding(
                ApplicationCommands.Help, Executed, CanExecute));
        }
        public static string GetFilename(DependencyObject d)
        {
            var value = d.GetValue(FilenameProperty);
            return (string)value;
        }
        public static void SetFilename(DependencyObject d, string value)
        {
            d.SetValue(FilenameProperty, value);
        }
        public static string GetKeyword(DependencyObject d)
        {
            var value = d.GetValue(KeywordProperty);
            return (string)value;
        }
        public static void SetKeyword(DependencyObject d, string value)
        {
            d.SetValue(KeywordProperty, value);
        }
        public static HelpId GetTopicId(DependencyObject d)
        {
            var value = d.GetValue(TopicIdProperty);
            return (HelpId)value;
        }
        public static void SetTopicId(DependencyObject d
          , HelpId value)
        {
            d.SetValue(TopicIdProperty, value);
        }
        public static void ClearTopicId(DependencyObject d)
        {
            d.ClearValue(TopicIdProperty);
        }
       /// <summary>
       /// CanExecute is left at its default of false when the sender is not a FrameworkElement or
       /// when no non-empty file name is found up its visual tree.
       /// </summary>
       private static void CanExecute(object sender
          , CanExecuteRoutedEventArgs args)
        {
            FrameworkElement fe = sender as FrameworkElement;
            if (fe == null) return;
            if (!string.IsNullOrEmpty(FindFilename(fe)))
            {
                args.CanExecute = true;
            }
        }
        private static void Executed(object sender
          , ExecutedRoutedEventArgs args)
        {
            DependencyObject d = args.OriginalSource as DependencyObject;
            // The file name is looked up from the main window upward, not from the element that
            // raised the command, so a file name set on an inner element does not take part here.
            string filename = FindFilename(Application.Current.MainWindow);
            if (string.IsNullOrEmpty(filename)) return;
            string file = filename;
            HelpId topicId = GetTopicId(d);
            string keyword = GetKeyword(d);
            // A positive topic id wins over the keyword and is passed as its invariant-culture
            // digits; an id whose value is 42 is passed as "42". Otherwise a non-empty keyword
            // opens the index, and failing both the table of contents opens.
            if ((int)topicId > 0)
            {
                SetDocument.Help.ShowHelp(null, file
                  , SetDocument.HelpNavigator.TopicId, ((int)topicId).ToString(CultureInfo.InvariantCulture));
            }
            else if (!string.IsNullOrEmpty(keyword))
            {
                SetDocument.Help.ShowHelp(null, file
                  , SetDocument.HelpNavigator.KeywordIndex, keyword);
            }
            else
            {
                SetDocument.Help.ShowHelp(null, file
                  , SetDocument.HelpNavigator.TableOfContents, null);
            }
        }
        /// <summary>
        /// The search climbs VisualTreeHelper parents until it finds a non-empty value or passes
        /// the root, where the parent is null and the search returns null.
        /// </summary>
        private static string FindFilename(DependencyObject sender)
        {
            if (sender == null) return null;
            string filename = GetFilename(sender);
            if (!string.IsNullOrEmpty(filename)) return filename;
            // Recursive call
            return FindFilename(VisualTreeHelper.GetParent(sender));
        }
    }
}
