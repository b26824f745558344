namespace PRIVARA.Controls.Windows.Special
{
    #region -   usings    -
    using System.Collections.ObjectModel;
    using System.Reflection;
    using System.Text.RegularExpressions;
    using System.Windows.Media;
    using PRIVARA.ViewModels;
    #endregion    -   usings    -

    /// <summary>
    /// Builds the colour list for pickers once, at construction; later changes to SelectableColors
    /// notify bound views through the observable collection.
    /// </summary>
    internal class CustomColors
    {
        #region Properties and Fields >>

        public ObservableCollection<NamedColor> SelectableColors { get; private set; }

        #endregion Properties and Fields <<
        #region Construction >>

        public CustomColors()
        {
            // Reflection on the public static properties of Colors gives every predefined WPF
            // colour name, so no list of names is kept by hand.
            PropertyInfo[] colorProperties = typeof(Colors).GetProperties();

            // The Transparent color is added first; the loop below skips it.
            SelectableColors = new ObservableCollection<NamedColor>
                {
                    new NamedColor {ColorValue = Colors.Transparent, ColorName = "Transparent"}
                };

            // Here we fill the collection with the colors defined in the color class.
            foreach (var color in colorProperties)
            {
                // Transparent is already first in the collection, so skipping it here prevents a
                // duplicate entry.
                if (color.Name == "Transparent") continue;
                // The property name is parsed back into a colour; the type check below keeps only
                // results that really are Color values.
                var rgbColor = ColorConverter.ConvertFromString(color.Name);
                if (rgbColor is Color)
                    SelectableColors.Add(new NamedColor { ColorValue = (Color)rgbColor, ColorName = RemoveCamelCase(color.Name) });
            }
        }

        #endregion Construction <<
        #region Methods >>

        // Method to remove camel case notation from a string
        private string RemoveCamelCase(string name)
        {
            // A space goes before every capital letter and the leading one is trimmed, so
            // "AliceBlue" becomes "Alice Blue".
            return Regex.Replace(name, "([A-Z])", " $1", RegexOptions.Compiled).Trim();
        }

        #endregion Methods <<
    }

    // Class NamedColor. Implementation of a color as color with name.
    // It is a wrapper for the Color class
    public class NamedColor : NotifiableDataViewModel
    {
        private Color _colorValue;
        private string _colorName;

        /// <summary>
        /// Each setter raises change notification even when the value is unchanged.
        /// </summary>
        public Color ColorValue
        {
            get { return _colorValue; }
            set
            {
                _colorValue = value;
                OnPropertyChanged("ColorValue");
            }
        }

        public string ColorName
        {
            get { return _colorName; }
            set
            {
                _colorName = value;
                OnPropertyChanged("ColorName");
            }
        }
    }
}
