/*
 * Converts a string such as "ctrl+a,b,c" into a MultiKeyGesture. The first comma-separated part is
 * split on '+' into a modifier and the first key, and each later part adds one more key to the
 * series. Only string sources are accepted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Input;

namespace PRIVARA.Graphics
{
    public class MultiKeyGestureConverter : TypeConverter
    {
        private readonly KeyConverter _keyConverter;
        private readonly ModifierKeysConverter _modifierKeysConverter;

        public MultiKeyGestureConverter()
        {
            _keyConverter = new KeyConverter();
            _modifierKeysConverter = new ModifierKeysConverter();
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // If the value is not a string, the cast yields null and Split throws.
            string[] gestures = (value as string).Split(','); // ex: [ctrl+a,b,c]

            // Split out the modifier keys from the first part of the mutlikey gesture
            string[] modifierKeySplit = gestures[0].Split('+'); // ex: [ctrl,a]

            // Only the token before the first '+' becomes the modifier, so the first part must
            // contain a '+'. If it does not, index 1 is out of range and the conversion throws.
            ModifierKeys modifierKeys = (ModifierKeys)_modifierKeysConverter.ConvertFrom(modifierKeySplit[0]);

            List<Key> keySeries = new List<Key>();
            keySeries.Add((Key)_keyConverter.ConvertFrom(modifierKeySplit[1]));

            // Starts at 1 because the first key came from the '+' split. For example, "ctrl+a,b,c"
            // gives Control with the keys A, B and C.
            for (int i = 1; i < gestures.Length; i++)
                keySeries.Add((Key)_keyConverter.ConvertFrom(gestures[i]));

            return new MultiKeyGesture(keySeries, modifierKeys);
        }
    }
}
