// PRIVARA.Converters.ProtectionLevelToGeometryConverter.cs
#region Imports

using PRIVARA.Common;
using System;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Data;
using PRIVARA.Resources.Properties;
using System.Globalization;

#endregion

namespace PRIVARA.Converters
{

    /// <summary>
    /// Converter that takes a protection level as its input and returns the geometry of its icon
    /// </summary>
    public class ProtectionLevelToGeometryConverter : MarkupExtension, IValueConverter
    {
        #region Fields

        // Setup a private static field to hold our instance
        private static ProtectionLevelToGeometryConverter _converter = null;

        /// <summary>
        /// Path data for the icon shown for public and protection-date levels, and the fallback for
        /// anything else. Parsed once and shared by every binding that uses this converter.
        /// </summary>
        private static readonly Geometry _publicGeometry =  Geometry.Parse("M 5.9285888671875,2.6666259765625 C5.9285888671875,4.139404296875 7.079833984375,5.3333740234375 8.5,5.3333740234375 9.920166015625,5.3333740234375 11.0714111328125,4.139404296875 11.0714111328125,2.6666259765625 11.0714111328125,1.19390869140625 9.920166015625,0 8.5,0 7.079833984375,0 5.9285888671875,1.19390869140625 5.9285888671875,2.6666259765625 zM 5.9285888671875,6 C4.96429443359375,6 4,7 4,8 4,8 4,12 4,12 4,12 13,12 13,12 13,12 13,8 13,8 13,7 12.03570556640625,6 11.0714111328125,6 11.0714111328125,7.4727783203125 9.920166015625,7.33331298828125 8.5,7.33331298828125 7.079833984375,7.33331298828125 5.9285888671875,7.4727783203125 5.9285888671875,6 zM 12.28570556640625,1.77777099609375 C12.28570556640625,2.7596435546875 13.05322265625,3.5555419921875 14,3.5555419921875 14.94677734375,3.5555419921875 15.71429443359375,2.7596435546875 15.71429443359375,1.77777099609375 15.71429443359375,0.7958984375 14.94677734375,0 14,0 13.05322265625,0 12.28570556640625,0.7958984375 12.28570556640625,1.77777099609375 zM 12.28570556640625,4 C11.75079345703125,4 11.214599609375,4.4609375 11.04998779296875,5 12.53271484375,5.03369140625 14,6.51708984375 14,8 14,8 17,8 17,8 17,8 17,5.33331298828125 17,5.33331298828125 17,4.66668701171875 16.357177734375,4 15.71429443359375,4 15.71429443359375,4.98187255859375 14.94677734375,4.888916015625 14,4.888916015625 13.05322265625,4.888916015625 12.28570556640625,4.98187255859375 12.28570556640625,4 zM 0,8 C0,8 3,8 3,8 3,6.51708984375 4.46722412109375,5.03369140625 5.949951171875,5 5.78533935546875,4.4609375 5.24920654296875,4 4.71429443359375,4 4.71429443359375,4.98187255859375 3.94677734375,4.888916015625 3,4.888916015625 2.05322265625,4.888916015625 1.28570556640625,4.98187255859375 1.28570556640625,4 0.642822265625,4 0,4.66668701171875 0,5.33331298828125 0,5.33331298828125 0,8 0,8 zM 1.28570556640625,1.77777099609375 C1.28570556640625,2.7596435546875 2.05322265625,3.5555419921875 3,3.5555419921875 3.94677734375,3.5555419921875 4.71429443359375,2.7596435546875 4.71429443359375,1.77777099609375 4.71429443359375,0.7958984375 3.94677734375,0 3,0 2.05322265625,0 1.28570556640625,0.7958984375 1.28570556640625,1.77777099609375 z");
        
        /// <summary>
        /// Path data for the private-level icon. Like the public geometry, one parsed instance is
        /// returned to every caller.
        /// </summary>
        private static readonly Geometry _privateGeometry = Geometry.Parse("M 2.5714111328125,3.5555419921875 C2.5714111328125,5.519256591796875 4.1064453125,7.111114501953125 6,7.111114501953125 7.8935546875,7.111114501953125 9.4285888671875,5.519256591796875 9.4285888671875,3.5555419921875 9.4285888671875,1.59185791015625 7.8935546875,0 6,0 4.1064453125,0 2.5714111328125,1.59185791015625 2.5714111328125,3.5555419921875 zM 2.5714111328125,8 C1.28570556640625,8 0,9.333343505859375 0,10.666656494140625 0,10.666656494140625 0,16 0,16 0,16 12,16 12,16 12,16 12,10.666656494140625 12,10.666656494140625 12,9.333343505859375 10.71429443359375,8 9.4285888671875,8 9.4285888671875,9.963714599609375 7.8935546875,9.77777099609375 6,9.77777099609375 4.1064453125,9.77777099609375 2.5714111328125,9.963714599609375 2.5714111328125,8 z");

        #endregion

        #region Methods (3)

        // Public Methods (3) 

        /// <summary>
        /// Provide the instance of the converter
        /// </summary>
        /// <param name="serviceProvider">The Service Provider required by the base class</param>
        /// <returns>The instance of the converter</returns>
        public override Object ProvideValue(IServiceProvider serviceProvider)
        {
            // If it does not already exist
            if (_converter == null)
            {
                // Create a new instance
                _converter = new ProtectionLevelToGeometryConverter();
            }

            // Return the instance we want the provider to build
            return _converter;
        }


 
        /// <summary>
        /// Convert the Value
        /// </summary>
        /// <param name="value">The protection level to convert</param>
        /// <param name="targetType">Not used</param>
        /// <param name="parameter">An additional parameter for the converter, not used here.</param>
        /// <param name="culture">Not Used</param>
        /// <returns>Geometry</returns>
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            //
            // Make sure its the correct type
            //
            if (value is ProtectionLevels)
            {
                //
                // Get the value
                //
                ProtectionLevels prter = (ProtectionLevels) value;

                // Protection-date and public map to the public icon, private maps to the private
                // icon, and every other level, including AllProtection, falls through to the
                // public icon.
                return (prter == ProtectionLevels.PRIVARA || prter == ProtectionLevels.Public
                    ? _publicGeometry
                    : prter == ProtectionLevels.Private
                        ? _privateGeometry
                        : _publicGeometry);
            }

            // Null or a value that is not a ProtectionLevels also gets the public icon, so the
            // bound path always has a geometry to draw.
            return _publicGeometry;


        }



        /// <summary>
        /// Not implemented
        /// </summary>
        /// <param name="value">Not implemented</param>
        /// <param name="targetType">Not implemented</param>
        /// <param name="parameter">Not implemented</param>
        /// <param name="culture">Not implemented</param>
        /// <returns>Not implemented</returns>
        public Object ConvertBack(Object value, Type targetType, Object parameter,
            CultureInfo culture)
        {
            // We dont need to convert back in this instance since its just a style setter
            throw new NotImplementedException("The Hidden Visibility converter is just meant to be used one way");
        }

        #endregion
    }
}
