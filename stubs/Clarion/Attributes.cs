// Stands in for the Clarion.NET runtime: the attributes the Clarion.NET compiler puts on the
// classes, fields and parameters it generates, and their enums. They only carry their values.
using System;

namespace Clarion
{
    /// <summary>
    /// Enums and attribute classes whose constructors only store their arguments in public readonly
    /// fields, with no checks. The parameterless ClassTypeAttribute constructor leaves Type at its
    /// default, which is Normal, the first member of EClassType.
    /// </summary>
    public enum EClaType { String, _string, CString, Cstring, cString, ASTRING, PSTRING, UShort, VarText }

    public enum EClassType
    {
        Normal, Class, Group, Queue, CGroup, CQueue, ClaQueueRecord, Dim, Instance, NoSuper, NormalPrototype,
        NotType, NotTypeOnly, Prototype, Top
    }

    public enum EFieldValueType
    {
        Field, Any, AREF, BinaryData, CString, ClaString, ClaVariable, Data, Dim, DirectUse, Element, Explicit,
        FieldValueNonnullable, Fixed, FixedArray, FlushedLeft, Full, Group, GroupField, NoSpace, Reference,
        ReferenceType, SELF, String, StringPtr, Type1, Var, Variables
    }

    public enum EParamType { None, Value, _value, Val, ValOrRes, ByAddress, ByRef, Reference, Dim, Dimension1, NotTracked, ZSTRING, cString }

    [AttributeUsage(AttributeTargets.All)]
    public class ClaOffsetAttribute : Attribute { public readonly int Offset; public ClaOffsetAttribute(int offset) { Offset = offset; } }

    [AttributeUsage(AttributeTargets.All)]
    public class ClaGroupOffsetAttribute : Attribute { public readonly int Offset; public ClaGroupOffsetAttribute(int offset) { Offset = offset; } }

    [AttributeUsage(AttributeTargets.All)]
    public class ClaGroupSizeAttribute : Attribute { public readonly int Size; public ClaGroupSizeAttribute(int size) { Size = size; } }

    [AttributeUsage(AttributeTargets.All)]
    public class ClaTypeAttribute : Attribute { public readonly EClaType Type; public ClaTypeAttribute(EClaType type) { Type = type; } }

    [AttributeUsage(AttributeTargets.All)]
    public class ClassTypeAttribute : Attribute
    {
        public readonly EClassType Type;
        public ClassTypeAttribute() { }
        public ClassTypeAttribute(EClassType type) { Type = type; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class FieldValueTypeAttribute : Attribute { public readonly EFieldValueType Type; public FieldValueTypeAttribute(EFieldValueType type) { Type = type; } }

    [AttributeUsage(AttributeTargets.All)]
    public class ParamTypeAttribute : Attribute
    {
        public readonly EParamType Type;
        public readonly string Name;
        public ParamTypeAttribute(EParamType type) { Type = type; }
        public ParamTypeAttribute(EParamType type, string name) { Type = type; Name = name; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class ArrDimsAttribute : Attribute { public readonly int[] Dims; public ArrDimsAttribute(params int[] dims) { Dims = dims; } }

    [AttributeUsage(AttributeTargets.All)]
    public class PreAttribute : Attribute { public readonly string Prefix; public PreAttribute(string prefix) { Prefix = prefix; } }

    [AttributeUsage(AttributeTargets.All)]
    public class NotTypeOnlyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All)]
    public class NonProcAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All)]
    public class GlobalClassAttribute : Attribute { }
}
