/*
 * Holds one constructor parameter's constructor id, type, name and value, with storage delegated
 * to the ViewModelMember base.
 */
using System.Windows;
using PRIVARA.Core;

namespace PRIVARA.Controls
{
    public class ConstructorParameters : ViewModelMember
    {
        /// <summary>
        /// Each property reads and writes through the inherited GetValue and SetValue, keyed by a
        /// lambda naming that property.
        /// </summary>
        public int ConstructorId { get { return GetValue(() => ConstructorId); } set { SetValue(() => ConstructorId, value); } }
        public System.Type Type { get { return GetValue(() => Type); } set { SetValue(() => Type, value); } }
        public string Name { get { return GetValue(() => Name); } set { SetValue(() => Name, value); } }
        public object ParameterValue { get { return GetValue(() => ParameterValue); } set { SetValue(() => ParameterValue, value); } }
    }
}
