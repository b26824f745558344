using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Interactivity;
using System.Windows.Controls;
using PRIVARA.ViewModels.Classes;
using PRIVARA.Resources.Properties;

namespace PRIVARA.Controls.Behaviors
{
    public class ApplicationMenuInfoBehavior : Behavior<Panel>
    {
        /// <summary>
        /// Static, so one value serves every panel; a null or empty value makes LicensedTo show the
        /// unregistered label instead.
        /// </summary>
        public static string RegistrationName { get; set; }

        public static string ApplicationName
        {
            get
            {
                return UIResources.PHDProductName;
            }
        }

        public static string ApplicationDescription
        {
            get
            {
                return UIResources.ProgramDescriptionText;
            }
        }

        public static string ApplicationVersion
        {
            get
            {
                var assemblyInfo = typeof(MsConnectData).Assembly.GetName();
                var version = assemblyInfo.Version;
                return string.Format(" Version {0}.{1}, Build {2}.{3}", version.Major, version.Minor, version.Build, version.Revision);
            }
        }

        public static string ApplicationCopyright
        {
            get
            {
                // The resource string is used as a format pattern with one argument, the current
                // year formatted in the current culture, so the year follows the clock.
                return string.Format(UIResources.LoginCopyrightLabel, DateTime.Today.Year.ToString(System.Globalization.CultureInfo.CurrentCulture));
            }
        }

        public static string LicensedTo
        {
            get
            {
                return !string.IsNullOrEmpty(ApplicationMenuInfoBehavior.RegistrationName) ? ApplicationMenuInfoBehavior.RegistrationName : UIResources.LoginUnregisteredUserLabel;
            }
        }

        public static string SystemIdString
        {
            // Returns the same default that SystemId is initialised with whenever SystemId has
            // been set to null or empty, so the panel and the dialog always get text.
            get { return !string.IsNullOrEmpty(ApplicationMenuInfoBehavior.SystemId) ? ApplicationMenuInfoBehavior.SystemId : "00000000"; }
        }

        public static string SystemId { get; set; } = "00000000";

        #region Methods
        public static void OpenRegistrationDialog()
        {
            // The registration control gets the id with the default already applied, and it is
            // stretched to fill whatever area the dialog gives it.
            var uc = new UcRegistration(ApplicationMenuInfoBehavior.SystemIdString) { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch };
            DialogService.Instance.ShowNonPersistant(
                uc,
                UIResources.PHDwinRegistration,
                double.NaN,
                double.NaN,
                false,
                250,
                200,
                null,
                null,
                null
                );
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            // Loaded and Unloaded can fire repeatedly as the panel enters and leaves the visual
            // tree, so the text is refreshed on each Loaded rather than once here.
            this.AssociatedObject.Loaded += OnAssociatedObjectLoaded;
            this.AssociatedObject.Unloaded += OnAssociatedObjectUnloaded;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            // Unhooking here stops the behavior from reacting to the panel after it has been
            // removed from it.
            this.AssociatedObject.Loaded -= OnAssociatedObjectLoaded;
            this.AssociatedObject.Unloaded -= OnAssociatedObjectUnloaded;
        }

        void OnAssociatedObjectLoaded(object sender, RoutedEventArgs e)
        {
            // Each lookup returns null when the panel lacks that part, so every assignment is
            // guarded and a missing part is left untouched.
            var textRun = GetTextRun("PART_ProductNameVersion", "PART_ProductName");
            if (textRun != null)
                textRun.Text = ApplicationMenuInfoBehavior.ApplicationName;

            textRun = GetTextRun("PART_ProductNameVersion", "PART_ProductVersion");
            if (textRun != null)
                textRun.Text = ApplicationMenuInfoBehavior.ApplicationVersion;

            textRun = GetTextRun("PART_ProductNameVersion", "PART_ProductDescription");
            if (textRun != null)
                textRun.Text = ApplicationMenuInfoBehavior.ApplicationDescription;


            var textBlock = GetTextElement("PART_Copyright");
            if (textBlock != null)
                textBlock.Text = ApplicationMenuInfoBehavior.ApplicationCopyright;


            textRun = GetTextRun("PART_LicenseInfo", "PART_LicenseName");
            if (textRun != null)
                textRun.Text = ApplicationMenuInfoBehavior.LicensedTo;

            textRun = GetTextRun("PART_SystemInfo", "PART_SystemId");
            if (textRun != null)
                textRun.Text = ApplicationMenuInfoBehavior.SystemIdString;

            textBlock = GetTextElement("PART_Registration");
            if (textBlock != null)
            {
                // Uses the raw SystemId, not SystemIdString: only a null or empty id disables the
                // link, while the default value still counts as present.
                textBlock.IsEnabled = !string.IsNullOrEmpty(ApplicationMenuInfoBehavior.SystemId);
                if (textBlock.IsEnabled)
                {
                    // A click handler is attached only when a Hyperlink is the first inline; any
                    // other layout leaves the link without one.
                    if (textBlock.Inlines.Count > 0 && textBlock.Inlines.FirstInline is Hyperlink)
                        ((Hyperlink)textBlock.Inlines.FirstInline).Click += OnRegistrationHyperlinkClick;
                }
            }
        }

        void OnAssociatedObjectUnloaded(object sender, RoutedEventArgs e)
        {
            // Repeats the Loaded checks so the handler attached there is removed. Without this,
            // each reload would add another subscription, and one click would open several
            // dialogs.
            var textBlock = GetTextElement("PART_Registration");
            if (textBlock != null)
            {
                textBlock.IsEnabled = !string.IsNullOrEmpty(ApplicationMenuInfoBehavior.SystemId);
                if (textBlock.IsEnabled)
                {
                    if (textBlock.Inlines.Count > 0 && textBlock.Inlines.FirstInline is Hyperlink)
                        ((Hyperlink)textBlock.Inlines.FirstInline).Click -= OnRegistrationHyperlinkClick;
                }
            }
        }

        void OnRegistrationHyperlinkClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // Marking the click handled stops it from bubbling further up the tree once the dialog
            // has been opened.
            e.Handled = true;
            ApplicationMenuInfoBehavior.OpenRegistrationDialog();
        }

        TextBlock GetTextElement(string name)
        {
            // Only direct children of the panel are searched, so a TextBlock nested in another
            // container is not found. The first match by name wins, and the method returns null
            // when nothing matches.
            foreach (var uielement in this.AssociatedObject.Children)
            {
                if (uielement is TextBlock)
                {
                    var textBlock = (TextBlock)uielement;
                    if (textBlock.Name == name)
                    {
                        return textBlock;
                    }
                }
            }
            return null;
        }

        Run GetTextRun(string elementName, string runName)
        {
            foreach (var uielement in this.AssociatedObject.Children)
            {
                if (uielement is TextBlock)
                {
                    var textBlock = (TextBlock)uielement;
                    if (textBlock.Name == elementName)
                    {
                        // Only top-level inlines are checked, so a Run wrapped in a Span or Bold
                        // inside the TextBlock is not found.
                        foreach (var inline in textBlock.Inlines)
                        {
                            if(inline is Run)
                            {
                                var run = (Run)inline;
                                if (run.Name == runName)
                                {
                                    return run;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }
        #endregion
    }
}
