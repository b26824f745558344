// Stands in for the Clarion.NET runtime: CGroup (a GROUP / queue record), its byte buffer
// CGroupBuffer and the IClaClass / IQRecord interfaces the generated classes implement.
using System;
using System.ComponentModel;

namespace Clarion
{
    /// <summary>
    /// CGroup offers virtual copy, size, store and retrieve hooks that do nothing here or return 0,
    /// and its clone is a memberwise copy with no PropertyChanged listeners. CGroupBuffer holds
    /// bytes, and each Set method grows the array to fit before it writes at its offset. Get
    /// methods read without growing the array. Strings go in as Latin-1 bytes cut to the buffer
    /// size, and they come back up to the first zero byte.
    /// </summary>
    public interface IClaClass
    {
        void __CLA_CopyFrom(object grpFrom);
    }

    public interface IQRecord
    {
        void __CLA___SetAuxKey(int auxKey);
        int __CLA___GetAuxKey();
        IQRecord __CLA___Clone();
        void __CLA___CopyFrom(IQRecord grp);
        int __CLA___Compare(IQRecord grp, int idx);
    }

    public class CGroup : IClaClass, INotifyPropertyChanged
    {
        protected uint m_offset;

        public CGroup() { }
        public CGroup(string pre) { }
        public CGroup(string pre, ref uint offset, int sz)
        {
            m_offset = offset;
            offset += (uint)sz;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Tells listeners that the fields were reloaded.</summary>
        protected void OnPropertyChanged() { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null)); }

        /// <summary>A copy of the group; the generated overrides clone the strings it holds.</summary>
        public virtual CGroup __CLA____Clone()
        {
            CGroup g = (CGroup)MemberwiseClone();
            g.PropertyChanged = null;
            return g;
        }

        /// <summary>The generated overrides copy their fields from grpFrom.</summary>
        public virtual void ___CLA_CopyFrom(object grpFrom) { }

        public virtual void __CLA_CopyFrom(object grpFrom) { ___CLA_CopyFrom(grpFrom); }

        public virtual int __CLA___GetSize() { return 0; }
        public virtual void __CLA___Store(CGroupBuffer buf) { }
        public virtual void __CLA___Retrieve(CGroupBuffer buf) { }
    }

    /// <summary>The bytes of a group, written and read field by field at given offsets.</summary>
    public class CGroupBuffer
    {
        private byte[] data;

        public CGroupBuffer(int size) { data = new byte[size]; }

        private void Need(int end) { if (end > data.Length) Array.Resize(ref data, end); }

        public void SetSystem_Byte(byte v, int offset) { Need(offset + 1); data[offset] = v; }
        public void GetSystem_Byte(ref byte v, int offset) { v = data[offset]; }
        public void SetSystem_Int32(int v, int offset) { Need(offset + 4); BitConverter.GetBytes(v).CopyTo(data, offset); }
        public void GetSystem_Int32(ref int v, int offset) { v = BitConverter.ToInt32(data, offset); }
        public void SetSystem_Double(double v, int offset) { Need(offset + 8); BitConverter.GetBytes(v).CopyTo(data, offset); }
        public void GetSystem_Double(ref double v, int offset) { v = BitConverter.ToDouble(data, offset); }
        public void SetSystem_Int16(short v, int offset) { Need(offset + 2); BitConverter.GetBytes(v).CopyTo(data, offset); }
        public void GetSystem_Int16(ref short v, int offset) { v = BitConverter.ToInt16(data, offset); }
        public void SetSystem_Int64(long v, int offset) { Need(offset + 8); BitConverter.GetBytes(v).CopyTo(data, offset); }
        public void GetSystem_Int64(ref long v, int offset) { v = BitConverter.ToInt64(data, offset); }
        public void SetSystem_Boolean(bool v, int offset) { Need(offset + 1); data[offset] = (byte)(v ? 1 : 0); }
        public void GetSystem_Boolean(ref bool v, int offset) { v = data[offset] != 0; }

        /// <summary>The string's characters (one byte each), zero-filled to its buffer size.</summary>
        public void SetClarion_ClaString(ClaString s, int offset)
        {
            int n = s.GetBufferSize();
            Need(offset + n);
            Array.Clear(data, offset, n);
            byte[] b = Latin1.GetBytes(s.ToString());
            Array.Copy(b, 0, data, offset, Math.Min(b.Length, n));
        }

        public void GetClarion_ClaString(ClaString s, int offset)
        {
            int n = Math.Min(s.GetBufferSize(), data.Length - offset);
            int end = Array.IndexOf(data, (byte)0, offset, n);
            s.AssignString(Latin1.GetString(data, offset, (end < 0 ? offset + n : end) - offset));
        }

        private static readonly System.Text.Encoding Latin1 = System.Text.Encoding.GetEncoding(28591);
    }
}
