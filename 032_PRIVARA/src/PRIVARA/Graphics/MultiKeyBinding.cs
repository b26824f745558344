/*
 * An InputBinding that accepts only MultiKeyGesture values, so a key sequence can be bound from
 * XAML as a string that MultiKeyGestureConverter parses.
 */
using System.ComponentModel;
using System.Windows.Input;

namespace PRIVARA.Graphics
{
    public class MultiKeyBinding : InputBinding
    {
        [TypeConverter(typeof(MultiKeyGestureConverter))]
        public override InputGesture Gesture
        {
            get
            {
                // Returns null if the base holds a gesture of another type.
                return base.Gesture as MultiKeyGesture;
            }
            set
            {
                // Mimic the behavior of KeyBinding
                if (!(value is MultiKeyGesture))
                    throw new System.ArgumentException();

                // Reached only for MultiKeyGesture values.
                base.Gesture = value;
            }
        }
    }
}
