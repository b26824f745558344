using System;
using Clarion;
namespace loadDataReader
{
public partial class ImportPhdTpsBaseCl
{
private partial class __CLA_pq__CLA_ID_102
{
public partial class __CLA_QGrp_pq : Clarion.CGroup, IClaClass, IQRecord
{
/// <summary>
/// Store the record into a group buffer.
/// </summary>
/// <param name="__buf"> - the buffer to store into
/// </param>
public override void __CLA___Store(CGroupBuffer __buf)
{
// Offset 0 stores the record at the start of the buffer; Retrieve must read back from the same
// offset.
__CLA____Store(__buf, 0);
}
/// <summary>
/// Retrieve the record from a group buffer.
/// </summary>
/// <param name="__buf"> - the buffer to retrieve from
/// </param>
public override void __CLA___Retrieve(CGroupBuffer __buf)
{
__CLA____Retrieve(__buf, 0);
}
/// <summary>
/// Compare function used for sorts
/// </summary>
/// <param name="grp">the group to compare against
/// </param>
/// <param name="idx">index of the field to compare
/// </param>
/// <returns>0 if equal, 1 if greater, -1 if less than
/// </returns>
public int __CLA___Compare(IQRecord grp, int idx)
{
// The cast throws InvalidCastException if grp is a record from a different queue type.
__CLA_QGrp_pq f = (__CLA_QGrp_pq) grp;
switch (idx)
{
case 0:
// prodid is the only sortable field; its ordering is whatever its own IComparable gives, and any
// other index throws.
return ((System.IComparable) (object) prodid).CompareTo((object) f.prodid);
default:
// Only index 0 is valid; a sort on any other field index fails instead of leaving the order
// unchanged.
throw new System.ArgumentOutOfRangeException();
}
}
/// <summary>
/// For table-driven sorts.
/// </summary>
/// <param name="auxKey">
/// </param>
public void __CLA___SetAuxKey(int auxKey)
{
__CLA___AuxKey = (int) auxKey;
}
/// <summary>
/// Get aux key.
/// </summary>
public int __CLA___GetAuxKey()
{
return (int) __CLA___AuxKey;
}
/// <summary>
/// IQUeueRecord Clone(clone of CGroup).
/// </summary>
public IQRecord __CLA___Clone()
{
return (IQRecord) __CLA____Clone();
}
/// <summary>
/// IQueueRecord Copy(var CGroup).
/// </summary>
/// <param name="grp"> - a object to copy from
/// </param>
public void __CLA___CopyFrom(IQRecord grp)
{
__CLA_CopyFrom((CGroup) grp);
}
/// <summary>
/// Interface implementation of IClaClass
/// </summary>
void IClaClass.__CLA_CopyFrom(object f)
{
__CLA_CopyFrom(f);
}
}
}

/// <summary>
/// Entities data structure.
/// </summary>
[Clarion.ClassType(EClassType.Queue),
Clarion.NotTypeOnly]
public class TimerQ : CQueue, System.Collections.Generic.IEnumerable<TimerQ.__CLA_QGrp_TimerQ>
{
public static string[] __CLA____FldNames = new string[] {
};
public static System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();
public TimerQ()
{
__CLA___ClaInit();
}
/// <summary>
/// Record implicit reference.
/// </summary>
public __CLA_QGrp_TimerQ __CLA_RECORD {
get { return (__CLA_QGrp_TimerQ) m_rec; } }
/// <summary>
/// Clarion class initialization procedure.
/// </summary>
private void __CLA___ClaInit()
{
// The queue's working record is built without a prefix, so its fields are addressed by their bare
// names.
m_rec = new __CLA_QGrp_TimerQ(null);
}
/// <summary>
/// CQueue Copy.
/// </summary>
/// <param name="grpFrom"> - a CGroup object to copy from
/// </param>
public override void __CLA_CopyFrom(object grpFrom)
{
TimerQ f = (TimerQ) grpFrom;
// The base copy runs first, then the working record is copied, so after this call both the queue
// contents and the current record match the source.
base.__CLA_CopyFrom(grpFrom);
((IClaClass) (object) m_rec).__CLA_CopyFrom(f.m_rec);
}
/// <summary>
/// Property descriptor collection for this object's type.
/// </summary>
public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(System.Type tp){
return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
}
/// <summary>
/// typed enumerator
/// </summary>
public virtual System.Collections.Generic.IEnumerator<__CLA_QGrp_TimerQ> GetEnumerator() {
// Wraps the untyped queue enumerator so a foreach loop gets TimerQ records without casting.
return RTLSupport.GetTypedEnumerator<__CLA_QGrp_TimerQ>(base.GetEnumerator());
}
[Clarion.ClassType()]
public class __CLA_QGrp_TimerQ : Clarion.CGroup, IClaClass, IQRecord
{
public static string[] __CLA____FldNames = new string[]
{"timestr", "timespan"};
public static System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();
[Clarion.ClaOffset(1),
Clarion.ClaType(Clarion.EClaType.String),
Clarion.ClaGroupOffset(0),
Clarion.FieldValueType(Clarion.EFieldValueType.String)]
    public ClaString timestr = default(ClaString);
[Clarion.ClaOffset(2),
Clarion.ClaGroupOffset(0)]
    public System.TimeSpan timespan = default(System.TimeSpan);
public static System.Collections.Hashtable __CLA____FldExtNamesID = new System.Collections.Hashtable();
public __CLA_QGrp_TimerQ(string pre)
: base(pre)
{
__CLA___ClaInit();
}
public __CLA_QGrp_TimerQ(string pre, ref uint offset, int sz)
: base(pre, ref offset, sz)
{
__CLA___ClaInit();
}
public __CLA_QGrp_TimerQ()
{
__CLA___ClaInit();
}
/// <summary>
/// Clarion class initialization procedure.
/// </summary>
private void __CLA___ClaInit()
{
timestr = new ClaString(ClaString.EStringKind.Length);
timespan = new System.TimeSpan();
}
public override Clarion.CGroup __CLA____Clone()
{
__CLA_QGrp_TimerQ f = (__CLA_QGrp_TimerQ) base.__CLA____Clone();
// Only timestr is replaced after the base clone, so the copy does not share its string buffer with
// the queue's record; timespan is a value type and needs no extra copy.
f.timestr = (ClaString) timestr.Clone();
return f ;
}
/// <summary>
/// CGroup Copy.
/// </summary>
/// <param name="grpFrom"> - a CGroup object to copy from
/// </param>
public override void ___CLA_CopyFrom(object grpFrom)
{
__CLA_QGrp_TimerQ f = (__CLA_QGrp_TimerQ) grpFrom;
base.___CLA_CopyFrom(grpFrom);
// AssignString copies the text into the existing timestr object rather than swapping references,
// so any binding already holding timestr keeps seeing the new value.
timestr.AssignString((ClaString) f.timestr);
timespan = f.timespan;
}
/// <summary>
/// Compare function used for sorts
/// </summary>
/// <param name="grp">the group to compare against
/// </param>
/// <param name="idx">index of the field to compare
/// </param>
/// <returns>0 if equal, 1 if greater, -1 if less than
/// </returns>
public int __CLA___Compare(IQRecord grp, int idx)
{
__CLA_QGrp_TimerQ f = (__CLA_QGrp_TimerQ) grp;
switch (idx)
{
case 0:
// Sorting on key 0 compares the text form of timestr with ordinal-insensitive .NET string rules,
// so "10" sorts before "9"; callers wanting elapsed order must sort by another field.
return ((System.IComparable) (object) ((ClaString) timestr).ToString()).CompareTo(((ClaString) f.timestr).ToString());
case 1:
// timespan (index 1) has no compare branch, so asking to sort a TimerQ by it throws instead of
// ordering the entries.
default:
throw new System.ArgumentOutOfRangeException();
}
}
private int __CLA___AuxKey = 0;
/// <summary>
/// For table-driven sorts.
/// </summary>
/// <param name="auxKey">
/// </param>
public void __CLA___SetAuxKey(int auxKey)
{
__CLA___AuxKey = (int) auxKey;
}
/// <summary>
/// Get aux key.
/// </summary>
public int __CLA___GetAuxKey()
{
return (int) __CLA___AuxKey;
}
/// <summary>
/// IQUeueRecord Clone(clone of CGroup).
/// </summary>
public IQRecord __CLA___Clone()
{
return (IQRecord) __CLA____Clone();
}
/// <summary>
/// IQueueRecord Copy(var CGroup).
/// </summary>
/// <param name="grp"> - a object to copy from
/// </param>
public void __CLA___CopyFrom(IQRecord grp)
{
__CLA_CopyFrom((CGroup) grp);
}
/// <summary>
/// Interface implementation of IClaClass
/// </summary>
void IClaClass.__CLA_CopyFrom(object f)
{
__CLA_CopyFrom(f);
}
}

}

/// <summary>
/// Entities data structure.
/// </summary>
[Clarion.ClassType(EClassType.Queue),
Clarion.NotTypeOnly]
public class TimeCumQ : CQueue, System.Collections.Generic.IEnumerable<TimeCumQ.__CLA_QGrp_TimeCumQ>
{
public static string[] __CLA____FldNames = new string[] {
};
public static System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();
public TimeCumQ()
{
__CLA___ClaInit();
}
/// <summary>
/// Record implicit reference.
/// </summary>
public __CLA_QGrp_TimeCumQ __CLA_RECORD {
get { return (__CLA_QGrp_TimeCumQ) m_rec; } }
/// <summary>
/// Clarion class initialization procedure.
/// </summary>
private void __CLA___ClaInit()
{
// The working record is made once per queue; entries added later are copies of it, so it must
// exist before the first add.
m_rec = new __CLA_QGrp_TimeCumQ(null);
}
/// <summary>
/// CQueue Copy.
/// </summary>
/// <param name="grpFrom"> - a CGroup object to copy from
/// </param>
public override void __CLA_CopyFrom(object grpFrom)
{
TimeCumQ f = (TimeCumQ) grpFrom;
base.__CLA_CopyFrom(grpFrom);
((IClaClass) (object) m_rec).__CLA_CopyFrom(f.m_rec);
}
/// <summary>
/// Property descriptor collection for this object's type.
/// </summary>
public override System.ComponentModel.PropertyDescriptorCollection __CLA___GetTypeProperties(System.Type tp){
return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
}
/// <summary>
/// typed enumerator
/// </summary>
public virtual System.Collections.Generic.IEnumerator<__CLA_QGrp_TimeCumQ> GetEnumerator() {
// Same typed wrapper as TimerQ, giving TimeCumQ records directly to foreach.
return RTLSupport.GetTypedEnumerator<__CLA_QGrp_TimeCumQ>(base.GetEnumerator());
}
[Clarion.ClassType()]
public class __CLA_QGrp_TimeCumQ : Clarion.CGroup, IClaClass, IQRecord
{
public static string[] __CLA____FldNames = new string[]
{"timestr", "timespan", "StartTime", "totsec"};
public static System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();
[Clarion.ClaOffset(1),
Clarion.ClaType(Clarion.EClaType.String),
Clarion.ClaGroupOffset(0),
Clarion.FieldValueType(Clarion.EFieldValueType.String)]
    public ClaString timestr = default(ClaString);
[Clarion.ClaOffset(2),
Clarion.ClaGroupOffset(0)]
    public System.TimeSpan timespan = default(System.TimeSpan);
[Clarion.ClaOffset(3),
Clarion.ClaGroupOffset(0)]
    public System.DateTime StartTime = default(System.DateTime);
[Clarion.ClaOffset(4),
Clarion.ClaGroupOffset(0)]
    public int totsec = 0;
public static System.Collections.Hashtable __CLA____FldExtNamesID = new System.Collections.Hashtable();
public __CLA_QGrp_TimeCumQ(string pre)
: base(pre)
{
__CLA___ClaInit();
}
public __CLA_QGrp_TimeCumQ(string pre, ref uint offset, int sz)
: base(pre, ref offset, sz)
{
__CLA___ClaInit();
}
public __CLA_QGrp_TimeCumQ()
{
__CLA___ClaInit();
}
/// <summary>
/// Clarion class initialization procedure.
/// </summary>
private void __CLA___ClaInit()
{
timestr = new ClaString(ClaString.EStringKind.Length);
timespan = new System.TimeSpan();
// totsec is reset to 0 here even though its declaration already sets 0, so every constructor path
// starts the cumulative count at zero; StartTime is left at DateTime.MinValue.
totsec = 0;
}
public override Clarion.CGroup __CLA____Clone()
{
__CLA_QGrp_TimeCumQ f = (__CLA_QGrp_TimeCumQ) base.__CLA____Clone();
// timestr gets its own buffer so later edits to the queue record do not change the clone; the
// other three fields are value types and copy with the base clone.
f.timestr = (ClaString) timestr.Clone();
return f ;
}
/// <summary>
/// CGroup Copy.
/// </summary>
/// <param name="grpFrom"> - a CGroup object to copy from
/// </param>
public override void ___CLA_CopyFrom(object grpFrom)
{
__CLA_QGrp_TimeCumQ f = (__CLA_QGrp_TimeCumQ) grpFrom;
base.___CLA_CopyFrom(grpFrom);
// Text is copied into the existing buffer, so the record's timestr object stays the same instance
// across copies.
timestr.AssignString((ClaString) f.timestr);
timespan = f.timespan;
StartTime = f.StartTime;
totsec = f.totsec;
}
/// <summary>
/// Compare function used for sorts
/// </summary>
/// <param name="grp">the group to compare against
/// </param>
/// <param name="idx">index of the field to compare
/// </param>
/// <returns>0 if equal, 1 if greater, -1 if less than
/// </returns>
public int __CLA___Compare(IQRecord grp, int idx)
{
__CLA_QGrp_TimeCumQ f = (__CLA_QGrp_TimeCumQ) grp;
switch (idx)
{
case 0:
return ((System.IComparable) (object) ((ClaString) timestr).ToString()).CompareTo(((ClaString) f.timestr).ToString());
case 2:
// StartTime is a DateTime, so this orders by tick count; records whose StartTime was never set
// hold DateTime.MinValue and sort first.
return ((System.IComparable) (object) StartTime).CompareTo((object) f.StartTime);
case 3:
// totsec compares as a plain int, so cumulative seconds order numerically, e.g. 9 before 10,
// unlike the timestr text key.
return ((System.IComparable) (object) totsec).CompareTo((object) f.totsec);
// Index 1 (timespan) is not sortable here; only timestr, StartTime and totsec can drive a TimeCumQ
// sort, and any other index throws ArgumentOutOfRangeException.
case 1:
default:
throw new System.ArgumentOutOfRangeException();
}
}
private int __CLA___AuxKey = 0;
/// <summary>
/// For table-driven sorts.
/// </summary>
/// <param name="auxKey">
/// </param>
public void __CLA___SetAuxKey(int auxKey)
{
__CLA___AuxKey = (int) auxKey;
}
/// <summary>
/// Get aux key.
/// </summary>
public int __CLA___GetAuxKey()
{
return (int) __CLA___AuxKey;
}
/// <summary>
/// IQUeueRecord Clone(clone of CGroup).
/// </summary>
public IQRecord __CLA___Clone()
{
return (IQRecord) __CLA____Clone();
}
/// <summary>
/// IQueueRecord Copy(var CGroup).
/// </summary>
/// <param name="grp"> - a object to copy from
/// </param>
public void __CLA___CopyFrom(IQRecord grp)
{
__CLA_CopyFrom((CGroup) grp);
}
/// <summary>
/// Interface implementation of IClaClass
/// </summary>
void IClaClass.__CLA_CopyFrom(object f)
{
__CLA_CopyFrom(f);
}
}

}
}

[Clarion.GlobalClass()]
public class GlobalInv_FileCl
{
static GlobalInv_FileCl()
{
// Both handlers are registered once per process in the static constructor, so every runtime thread
// start and finish calls them; they do nothing now.
Clarion.RTL.CThreadSupport.AddOnStartHandler(new System.EventHandler(__OnStartThread));
Clarion.RTL.CThreadSupport.AddOnFinishHandler(new System.EventHandler(__OnFinishThread));
// A single Inv_File instance is shared by all threads, since the thread handlers do not make
// per-thread copies.
__CLA_CVar_Inv_File = new Inv_File();
}
private static void  __OnStartThread(object sender, EventArgs args)
{
}
private static void  __OnFinishThread(object sender, EventArgs args)
{
}
public static void __InitThreadSupport()
{
}
[Clarion.FieldValueType(Clarion.EFieldValueType.String),
Clarion.ClaOffset(0)]
internal static Inv_File __CLA_CVar_Inv_File;
}
}
