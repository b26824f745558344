using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIVARA.ViewModels.ViewModels
{
    // Static class to provide helpful functions for using enumerations in EF objects
    public static class EnumSupport
    {
        // Generic function to collect and compare the database value for any enum to all known value
        // of the enumeration, so the correct one can be presented to the user
        // NOTE: Normally you will need to call this by doing something like:
        // List<EnumsForBinding<CashAccrualEnum>> cashAccrualSelections =
        //   GetEnumForBinding<CashAccrualEnum>();
        //
        // This is really kind of ugly - ideally you just want to say "right here" but that's apparently
        // not possible to do. READ THIS:
        //
        // http://stackoverflow.com/questions/3021414/generic-inference-using-enum-parameter
        public static List<EnumsForBinding<T>> GetEnumForBinding<T>()
        {
            // Enum.GetValues throws ArgumentException if T is not an enum type. Aliased members
            // (same underlying value) appear once per member.
            var listValues = Enum.GetValues(typeof (T)).Cast<T>()
                .Select(enumValue => new EnumsForBinding<T>(enumValue))
                .ToList();

            return listValues;

        }

    }

    // Need a type-safe enum for binding, as documented
    // http://stackoverflow.com/questions/1668427/custom-enums-that-can-be-bound-from-xaml
    public class EnumsForBinding<T>
    {
        public EnumsForBinding(T enumValue)
        {
            this.ItemType = enumValue;
            // Enum.GetName returns the first name for an aliased value, so aliases show the same
            // text.
            var description = Enum.GetName(typeof (T), enumValue);
            // Underscores in member names become spaces for display, so Net_Revenue shows as "Net
            // Revenue".
            this.Display = description.Replace('_', ' ');
        }

        public T ItemType { get; set; }
        public string Display { get; set; }
        /// <summary>
        /// Value is never set here and stays 0.
        /// </summary>
        public int Value { get; set; }
    }

}
