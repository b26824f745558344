/*
 * Holds a byte, a 64-bit integer, a double and a variable-size string as one Clarion group and
 * moves them to and from a CGroupBuffer. Every constructor runs __CLA___ClaInit, so the fields are
 * zeroed and the string exists before any store or copy. Store, Retrieve and __CLA___GetSize walk
 * the fields in the same order with the same widths, so all three must change together.
 */
using Clarion;

namespace loadDataReader
{
[ClassType(EClassType.Group)][ClaGroupOffset(0)][ClaGroupSize(38)]
internal class MscValuesType : CGroup, IClaClass
{
  public static string[] __CLA____FldNames;
  public static System.Collections.Hashtable __CLA____FldExtNames;
  [ClaGroupOffset(0)][ClaOffset(1)]public byte ByteValue;
  [ClaOffset(2)][ClaGroupOffset(0)]public long LongValue;
  [ClaGroupOffset(0)][ClaOffset(3)]public double RealValue;
  [ClaGroupOffset(0)][ClaType(EClaType.VarText)][FieldValueType(EFieldValueType.FlushedLeft)][ClaOffset(4)]public ClaString StringValue;
  /// <summary>
  /// The names are listed in field declaration order, and the extended-name table starts empty.
  /// </summary>
  static MscValuesType()
  {
    string[] f= {
    "ByteValue",
    "LongValue",
    "RealValue",
    "StringValue"
    };
    __CLA____FldNames= f;
    __CLA____FldExtNames= new System.Collections.Hashtable();
  }
  public MscValuesType(string pre):base(pre)
  {
     __CLA___ClaInit();
  }
  public MscValuesType(string pre,ref uint offset,int sz):base(pre,ref offset,sz)
  {
     __CLA___ClaInit();
  }
  public MscValuesType()
  {
     __CLA___ClaInit();
  }

  private void __CLA___ClaInit()
  {
    ByteValue= 0;
    LongValue= 0;
    RealValue= 0;
    // The string's buffer size is added into the offsets and the size total below.
    StringValue= new ClaString(20,ClaString.EStringKind.VarSize);
  }
  public override CGroup __CLA____Clone()
  {
    var f = (MscValuesType)base.__CLA____Clone();
    // StringValue is reassigned from StringValue.Clone() instead of being left as the base clone
    // set it.
    f.StringValue= (ClaString)StringValue.Clone();
    return f;
  }
  public override void  ___CLA_CopyFrom( object grpFrom)
  {
	MscValuesType f = (MscValuesType)grpFrom;
    base.___CLA_CopyFrom(grpFrom);
	ByteValue = f.ByteValue;
	LongValue = f.LongValue;
	RealValue = f.RealValue;
    // AssignString fills this group's existing ClaString, so the string object itself is kept.
    StringValue.AssignString(f.StringValue);
  }
  /// <summary>
  /// Returns the offset just past the string; starting at 0, the string is written at 17 (1 + 8 +
  /// 8).
  /// </summary>
  public int  __CLA____Store(CGroupBuffer __buf, int __CLA___offset)
  {
    __buf.SetSystem_Byte(ByteValue, __CLA___offset);
    __CLA___offset += 1;
    __buf.SetSystem_Int64(LongValue, __CLA___offset);
    __CLA___offset += 8;
    __buf.SetSystem_Double(RealValue, __CLA___offset);
    __CLA___offset += 8;
    __buf.SetClarion_ClaString(StringValue, __CLA___offset);
    __CLA___offset += StringValue.GetBufferSize();
    return __CLA___offset;
  }
  public int  __CLA____Retrieve(CGroupBuffer __buf, int __CLA___offset)
  {
    __buf.GetSystem_Byte(ref ByteValue, __CLA___offset);
    __CLA___offset += 1;
    __buf.GetSystem_Int64(ref LongValue, __CLA___offset);
    __CLA___offset += 8;
    __buf.GetSystem_Double(ref RealValue, __CLA___offset);
    __CLA___offset += 8;
    __buf.GetClarion_ClaString(StringValue, __CLA___offset);
    __CLA___offset += StringValue.GetBufferSize();
    // Listeners are notified once, only after all four fields have been read.
    OnPropertyChanged();
    return __CLA___offset;
  }
  public override int  __CLA___GetSize()
  {
    int ret = 0;
    ret += 1;
    ret += 8;
    ret += 8;
    ret += StringValue.GetBufferSize();
    return ret;
  }
  public override void  __CLA___Store( CGroupBuffer __buf)
  {
    // The whole group is stored from the start of the buffer.
    __CLA____Store(__buf,0);
  }
  public override void  __CLA___Retrieve( CGroupBuffer __buf)
  {
    __CLA____Retrieve(__buf,0);
  }

  void IClaClass.__CLA_CopyFrom(object f)
  {
	base.__CLA_CopyFrom(f);
  }
}
}
