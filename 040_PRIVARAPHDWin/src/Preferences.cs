using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;
using System.Xml.Serialization;
using Infragistics.Windows.Ribbon;
using PRIVARA.Constants;
using PRIVARA.Graphics;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels.Preferences;

namespace PRIVARA.Controls
{
    /// <summary>
    /// The user's window, theme, ribbon and dialog settings, kept between runs in an XML file in
    /// the user's application data folder.
    /// </summary>
    public class Preferences
    {
        private static readonly string FilePath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "PRIVARA Consultants", "PHDwin", "Preferences.xml");

        public static Preferences Instance { get; private set; } = new Preferences();

        /// <summary>
        /// True once the settings were read from the file.
        /// </summary>
        public static bool Loaded { get; private set; }

        public int WindowState { get; set; }
        public int WindowLeft { get; set; }
        public int WindowTop { get; set; }
        public int WindowWidth { get; set; }
        public int WindowHeight { get; set; }
        public int RelativeLeft { get; set; }
        public int RelativeTop { get; set; }
        public int CurrentTheme { get; set; }
        public bool ShowGraphTitles { get; set; } = true;
        public bool? GraphsMultiSegmentEditorViewState { get; set; }
        public string ReportDefinitionCustomizations { get; set; }
        public double PrefStreamWidth { get; set; }
        public double PrefStreamHeight { get; set; }
        public bool RibbonMinimized { get; set; }
        public List<string> KeyTipOverrides { get; set; } = new List<string>();
        public List<string> HotKeyOverrides { get; set; } = new List<string>();

        /// <summary>
        /// Reads the settings file; a missing or unreadable file leaves the defaults in place.
        /// </summary>
        public static void Load()
        {
            if (!File.Exists(FilePath)) return;
            try
            {
                using (var stream = File.OpenRead(FilePath))
                {
                    Instance = (Preferences)new XmlSerializer(typeof(Preferences)).Deserialize(stream);
                }
                Loaded = true;
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex);
            }
        }

        public static void Save()
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                using (var stream = File.Create(FilePath))
                {
                    new XmlSerializer(typeof(Preferences)).Serialize(stream, Instance);
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex);
            }
        }

        /// <summary>
        /// Applies the saved ribbon state and the user's key tip and hot key overrides.
        /// </summary>
        public static void LoadRibbonPreferences(XamRibbon ribbon, Action updateRibbonAction)
        {
            if (ribbon == null) return;
            ribbon.IsMinimized = Instance.RibbonMinimized;
            CustomizeKeysViewModel.Instance.Load(ribbon, Instance.KeyTipOverrides, Instance.HotKeyOverrides, updateRibbonAction,
                (title, items, selectedItem, displayMemberPath, separators, boldItems) => KeyItemsSelector.ShowDialog(title, items, selectedItem, displayMemberPath));
        }

        /// <summary>
        /// Takes the ribbon state and the key overrides the key options dialog kept, ready for Save.
        /// </summary>
        public static void SaveRibbonPreferences(XamRibbon ribbon)
        {
            if (ribbon != null) Instance.RibbonMinimized = ribbon.IsMinimized;
            Instance.KeyTipOverrides = new List<string>(CustomizeKeysViewModel.KeyTipOverrides);
            Instance.HotKeyOverrides = new List<string>(CustomizeKeysViewModel.HotKeyOverrides);
        }

        /// <summary>
        /// Adds an entry that opens the key options dialog on its key tips page, once per menu.
        /// </summary>
        public static void AddCustomizeKeyTipsMenu(ItemsControl menu)
        {
            const string name = "CustomizeKeyTipsMenuItem";
            foreach (var item in menu.Items)
            {
                if (item is MenuItem existing && existing.Name == name) return;
            }
            var menuItem = new MenuItem { Name = name, Header = "Customize Key Tips..." };
            menuItem.Click += (s, e) => CustomizeKeysViewModel.ShowDialog(CustomizeKeysViewModel.KeyTipsView);
            menu.Items.Add(menuItem);
        }
    }
}
