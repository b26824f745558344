using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;

using PRIVARA.Constants;


namespace PRIVARA.PHD.EcoEngine
{
    /// <summary>
    /// Builds and parses one framed message over a socket. Bytes 0-3 hold the command code and
    /// bytes 4-7 the total message length, header included. Typed fields follow from offset 8, each
    /// a 2-byte type descriptor, a 2-byte length and the payload. BitConverter uses host byte
    /// order, so both ends must share it.
    /// </summary>
    public class EcoMessage
    {
        public Socket m_sock { get; private set; }
        private const int BufSize = 65536;
        private int m_bufSize = BufSize;
        /// <summary>
        /// Read/write cursor into m_data. Add* and Get* both advance it, and Send transmits exactly
        /// m_index bytes.
        /// </summary>
        private int m_index;
        private byte[] m_data;


        /// <summary>
        /// For a message that will be filled by Receive. The header stays zero until data arrives,
        /// and the cursor starts past the header.
        /// </summary>
        public EcoMessage(Socket sock)
        {
            m_sock = sock;
            m_bufSize = BufSize;
            m_data = new byte[m_bufSize];
            m_index = 8;
        }

        /// <summary>
        /// Setting Cmd also writes a size of 8 and places the cursor after the header, so fields
        /// can be appended at once.
        /// </summary>
        public EcoMessage(Socket sock, int CmdType)
        {
            m_sock = sock;
            m_bufSize = BufSize;
            m_data = new byte[m_bufSize];
            Cmd = CmdType;
        }

        /// <summary>
        /// Reading or writing Cmd rewinds the cursor to offset 8. Reading it between Add* calls and
        /// Send makes Send transmit only the header.
        /// </summary>
        public int Cmd
        {
            get
            {
                m_index = 8;
                return BitConverter.ToInt32(m_data, 0);
            }
            set
            {
                // Setting the command discards any fields already added: the stored size and the
                // cursor both go back to 8.
                m_index = 8;
                for (int by = 0; by < 4; by++)
                {
                    m_data[by] = BitConverter.GetBytes(value)[by];
                }
                for (int by = 0; by < 4; by++)
                {
                    m_data[by + 4] = BitConverter.GetBytes(m_index)[by];
                }
            }
        }

        /// <summary>
        /// Total length from the header, including the 8 header bytes.
        /// </summary>
        public int GetSize()
        {
            return BitConverter.ToInt32(m_data, 4);
        }

        /// <summary>
        /// Writes the header length. Every Add* calls this with the new cursor so the header always
        /// matches the bytes written.
        /// </summary>
        public void UpdateSize(int size)
        {
            for (int by = 0; by < 4; by++)
            {
                m_data[4 + by] = BitConverter.GetBytes(size)[by];
            }
        }

        /// <summary>
        /// Grows by one 65536-byte step and keeps the existing contents, header included.
        /// </summary>
        public void IncreaseBufferSize()
        {
            m_bufSize += BufSize;
            byte[] tmp = new byte[m_bufSize];

            m_data.CopyTo(tmp, 0);
            m_data = tmp;
        }

        /// <summary>
        /// Reads one full message into this object's buffer. Returns false on a closed socket or a
        /// short read. A connection aborted or reset (Winsock 10053/10054) is rethrown so the
        /// caller can tell the server went away.
        /// </summary>
        public bool Receive()
        {
            int iSize, bytes, read;

            if (m_sock == null)
                return false;

            // Locks on the socket so two messages sharing it cannot interleave their reads and
            // writes.
            lock (m_sock)
            {
                try
                {
                    // read for size;
                    bytes = m_sock.Receive(m_data, 8, System.Net.Sockets.SocketFlags.None);
                    if (bytes <= 0)
                        return false;

                    // get size
                    iSize = BitConverter.ToInt32(m_data, 4);

                    // increase buffers
                    // OnRead overruns or .. OR .. we don't have space for the data
                    if (iSize > m_bufSize)
                    {
                        // The buffer is grown to exactly the announced length. The 8 header bytes
                        // already read are copied across.
                        m_bufSize = iSize;
                        byte[] tmp = new byte[m_bufSize];

                        m_data.CopyTo(tmp, 0);
                        m_data = tmp;
                    }

                    // now read the actual data
                    while (bytes < iSize)
                    {
                        // The count includes the header, so reading continues at offset 'bytes'
                        // until iSize bytes in all. For example, iSize 20 leaves 12 bytes to read
                        // after the header.
                        read = m_sock.Receive(m_data, bytes, iSize - bytes,
                            System.Net.Sockets.SocketFlags.None);
                        if (read <= 0)
                            return false;
                        bytes += read;
                    }

                    // The cursor now sits on the first field, ready for the Get* calls.
                    m_index = 8;
                    return true;
                }
                catch (System.Net.Sockets.SocketException se)
                {
                    // thrown if server went away.  We re-throw this so
                    // the calling function knows there's been an error
                    if ((se.ErrorCode == 10053) ||
                        (se.ErrorCode == 10054))
                        throw se;

                    // Any other socket error is reported only through the false return.
                    return false;
                }
            }
        }


        /// <summary>
        /// Sends the first m_index bytes. When doRecv is true it then waits on the same socket,
        /// under the same lock, for a reply. The reply replaces the request in this buffer. With
        /// doRecv false, a complete send returns true.
        /// </summary>
        public bool Send(bool doRecv = true)
        {
            if (m_sock == null)
                return false;
            int bytes;

            lock (m_sock)
            {
                try
                {
                    // send our request
                    bytes = m_sock.Send(m_data, m_index, SocketFlags.None);
                    // A partial send is logged and treated as failure. The remaining bytes are not
                    // retried.
                    if (bytes != m_index)
                    {
                        LogCl.Instance.LogMsg(LogSubsysEnum.EcoInterface, LogLevelEnum.Error, 0, 0, "EcoMessage.Send", 55,
                            "Attempted " + m_index.ToString() + " bytes, but only sent " + bytes.ToString() + " bytes.");
                        return false;
                    }
                }
                catch (System.Net.Sockets.SocketException se)
                {
                    // errors other than the server going away are logged
                    if ((se.ErrorCode != 10053) &&
                        (se.ErrorCode != 10054))
                        LogCl.Instance.LogMsg(LogSubsysEnum.EcoInterface, LogLevelEnum.Error, 0, 0, "EcoMessage.Send", 62, se);
                    // Aborted or reset connections return false here without logging. Unlike
                    // Receive, they are not rethrown.
                    return false;
                }

                // wait for our reply
                if (doRecv)
                {
                    try
                    {
                        // read for size;
                        m_index = 4;

                        int iSize, read;
                        // The reply is read over the request. The request cannot be resent from
                        // this object after this point.
                        bytes = m_sock.Receive(m_data, 8, System.Net.Sockets.SocketFlags.None);
                        if (bytes <= 0)
                            return false;

                        // get size
                        iSize = BitConverter.ToInt32(m_data, 4);

                        // increase buffers
                        // OnRead overruns or .. OR .. we don't have space for the data
                        if (iSize > m_bufSize)
                        {
                            m_bufSize = iSize;
                            byte[] tmp = new byte[m_bufSize];

                            m_data.CopyTo(tmp, 0);
                            m_data = tmp;
                        }

                        // now read the actual data
                        while (bytes < iSize)
                        {
                            read = m_sock.Receive(m_data, bytes, iSize - bytes,
                                System.Net.Sockets.SocketFlags.None);
                            if (read <= 0)
                                return false;
                            bytes += read;
                        }

                        // The cursor is positioned at the reply's first field for the Get* calls.
                        m_index = 8;
                    }
                    catch (System.Net.Sockets.SocketException)
                    {
                        return false;
                    }
                    catch (System.Exception)
                    {
                        return false;
                    }
                }
            }
            // Reached after a full send, and after a full reply when one was requested.
            return true;
        }


        ///////////////////////////////////////////////////////////////////////////////
        // function:    GetDesc
        // Description: Retrieves the descriptor value from the starting position.
        // Inputs:      desc - descriptor ID to match.
        // Outputs:     TRUE - if the descriptor ID match; otherwise, FALSE.
        // Note:        Upon successful return, the starting position is offset by 2.
        ///////////////////////////////////////////////////////////////////////////////
        bool GetDesc(UInt16 desc)
        {
            // On a mismatch the cursor is not moved.
            if (BitConverter.ToUInt16(m_data, m_index) != desc)
            {
                // discrepency between expected and actual descriptor
                return false;
            }
            m_index += 2;
            return true;
        }

        ///////////////////////////////////////////////////////////////////////////////
        // function:    SetDesc
        // Description: Places the descriptor field in the byte array.
        // Inputs:      desc - descriptor field to place in the byte array.
        // Outputs:     None.
        ///////////////////////////////////////////////////////////////////////////////
        void SetDesc(UInt16 desc)
        {
            for (int by = 0; by < 2; by++)
            {
                m_data[by + m_index] = BitConverter.GetBytes(desc)[by];
            }
            m_index += 2;
        }

        ///////////////////////////////////////////////////////////////////////////////
        // function:    GetLength
        // Description: Retrieves the length value from the starting position.
        // Inputs:      none.
        // Outputs:     Length value.
        // Note:        This function will increment the starting position by 2.
        ///////////////////////////////////////////////////////////////////////////////
        UInt16 GetLength()
        {
            UInt16 length;

            length = BitConverter.ToUInt16(m_data, m_index);
            m_index += 2;
            return length;
        }

        ///////////////////////////////////////////////////////////////////////////////
        // function:    SetLength
        // Description: Sets the length value in the byte array at the current position.
        // Inputs:      length - length to place in the byte array.
        // Outputs:     none.
        // Note:        This function will increment the starting position by 2.
        ///////////////////////////////////////////////////////////////////////////////
        void SetLength(UInt16 length)
        {
            for (int by = 0; by < 2; by++)
            {
                m_data[by + m_index] = BitConverter.GetBytes(length)[by];
            }
            m_index += 2;
        }

        public Int16 GetShort()
        {
            // Scalar fields carry a length of 1, a count of values, not bytes. A type mismatch
            // returns 0, which cannot be told apart from a stored 0.
            if (!GetDesc(ValType.Short) || GetLength() != 1)
                return 0;

            Int16 val = BitConverter.ToInt16(m_data, m_index);
            m_index += 2;
            return val;
        }

        public int GetInt()
        {
            if (!GetDesc(ValType.Int) || GetLength() != 1)
                return 0;

            int val;
            val = BitConverter.ToInt32(m_data, m_index);
            m_index += 4;
            return val;
        }

        public long GetInt64()
        {
            if (!GetDesc(ValType.Int64) || GetLength() != 1)
                return 0;

            long val;
            val = BitConverter.ToInt64(m_data, m_index);
            m_index += 8;
            return val;
        }

        public double GetDouble()
        {
            if (!GetDesc(ValType.Double) || GetLength() != 1)
                return 0;

            double val;
            val = BitConverter.ToDouble(m_data, m_index);
            m_index += 8;
            return val;
        }

        public DateTime GetDate()
        {
            // 1799-12-31 00:00:00 is the fallback for a missing or unexpected field.
            if (!GetDesc(ValType.Date) || GetLength() != 1)
                return new DateTime(1799, 12, 31, 0, 0, 0);

            int year;
            Int16 month, day, hour, minute;
            int second;

            // The payload is 16 bytes: year Int32, month, day, hour and minute as Int16, then
            // seconds as Int32. Milliseconds are not carried.
            year = BitConverter.ToInt32(m_data, m_index);
            m_index += 4;

            month = BitConverter.ToInt16(m_data, m_index);
            m_index += 2;

            day = BitConverter.ToInt16(m_data, m_index);
            m_index += 2;

            hour = BitConverter.ToInt16(m_data, m_index);
            m_index += 2;

            minute = BitConverter.ToInt16(m_data, m_index);
            m_index += 2;

            second = BitConverter.ToInt32(m_data, m_index);
            m_index += 4;

            try
            {
                return new DateTime(year, month, day, hour, minute, second);
            }
            catch
            {
                // Components that do not form a valid DateTime give the same fallback. The cursor
                // has already moved past the field.
                return new DateTime(1799, 12, 31, 0, 0, 0);
            }

        }

        /// <summary>
        /// The length is a count of UTF-16 chars, each 2 bytes. For "AB" the payload is 4 bytes, 8
        /// with descriptor and length. A zero length returns "" after the cursor has passed the
        /// descriptor and length.
        /// </summary>
        public string GetString()
        {
            if (!GetDesc(ValType.String))
                return "";

            int iLength;
            iLength = GetLength();

            if (iLength <= 0)
                return "";

            // convert from byte array to string
            StringBuilder temp = new StringBuilder(iLength);
            for (int pos = 0; pos < iLength; pos++)
            {
                Char c = BitConverter.ToChar(m_data, (pos * 2) + m_index);
                temp.Append(c);
            }

            m_index += iLength * 2;
            return temp.ToString();
        }

        public byte[] GetByteArray()
        {
            if (!GetDesc(ValType.ByteArray))
                return null;

            int iLength;
            iLength = GetLength();
            // A zero-length field, which AddByteArray writes for an empty array, comes back as
            // null, not as an empty array.
            if (iLength <= 0)
                return null;

            byte[] temp = new byte[iLength];
            for (int x = 0; x < iLength; x++)
            {
                temp[x] = m_data[m_index + x];
            }

            m_index += iLength;
            return temp;
        }


        public void AddInt(int val)
        {
            // 4 bytes of descriptor and length plus 4 payload bytes. The check grows the buffer
            // only once, by one 65536-byte step.
            if (m_index + 4 + 4 >= m_bufSize)
                IncreaseBufferSize();

            SetDesc(ValType.Int);
            SetLength(1);

            for (int count = 0; count < 4; count++)
            {
                m_data[count + m_index] = BitConverter.GetBytes(val)[count];
            }
            m_index += 4;
            // Keeps the header length equal to the bytes written so far.
            UpdateSize(m_index);
        }

        public void AddString(String val)
        {
            // Null or empty strings add no field at all, so the reader sees the next field or the
            // end.
            if (val == null || val.Length == 0)
                return;

            if (m_index + val.Length * 2 + 4 >= m_bufSize)
                IncreaseBufferSize();

            SetDesc(ValType.String);
            // The length field is 16 bits. It holds the char count, not the byte count.
            SetLength((UInt16)val.Length);

            for (int current = 0; current < val.Length; current++)
            {
                for (int count = 0; count < 2; count++)
                {
                    m_data[(current * 2) + count + m_index] = BitConverter.GetBytes(val[current])[count];
                }
            }
            m_index += val.Length * 2;
            UpdateSize(m_index);
        }

        public void AddDate(DateTime d)
        {
            // 4 bytes of descriptor and length plus the 16-byte date payload.
            if (m_index + 16 + 4 >= m_bufSize)
                IncreaseBufferSize();

            SetDesc(ValType.Date);
            SetLength(1);

            int count;
            for (count = 0; count < 4; count++)
            {
                m_data[count + m_index] = BitConverter.GetBytes(d.Year)[count];
            }
            m_index += 4;

            for (count = 0; count < 2; count++)
            {
                m_data[count + m_index] = BitConverter.GetBytes(Convert.ToInt16(d.Month))[count];
            }
            m_index += 2;

            for (count = 0; count < 2; count++)
            {
                m_data[count + m_index] = BitConverter.GetBytes(Convert.ToInt16(d.Day))[count];
            }
            m_index += 2;

            for (count = 0; count < 2; count++)
            {
                m_data[count + m_index] = BitConverter.GetBytes(Convert.ToInt16(d.Hour))[count];
            }
            m_index += 2;

            for (count = 0; count < 2; count++)
            {
                m_data[count + m_index] = BitConverter.GetBytes(Convert.ToInt16(d.Minute))[count];
            }
            m_index += 2;

            for (count = 0; count < 4; count++)
            {
                m_data[count + m_index] = BitConverter.GetBytes(Convert.ToInt32(d.Second))[count];
            }
            m_index += 4;
            UpdateSize(m_index);
        }

        public void AddByteArray(byte[] bArray)
        {
            // Null adds nothing. An empty array still adds a descriptor and a zero length.
            if (bArray == null)
                return;

            if (m_index + bArray.Length + 4 >= m_bufSize)
                IncreaseBufferSize();

            SetDesc(ValType.ByteArray);
            SetLength((UInt16)bArray.Length);
            if (bArray.Length > 0)
            {
                for (int x = 0; x < bArray.Length; x++)
                {
                    m_data[m_index + x] = bArray[x];
                }
            }
            m_index += bArray.Length;
            UpdateSize(m_index);
        }
        /// <summary>
        /// An 8-byte payload with a count of 1, checked as 12 bytes against the buffer.
        /// </summary>
        public void AddInt64(Int64 val)
        {
            if (m_index + 8 + 4 >= m_bufSize)
                IncreaseBufferSize();

            SetDesc(ValType.Int64);
            SetLength(1);

            for (int count = 0; count < 8; count++)
            {
                m_data[count + m_index] = BitConverter.GetBytes(val)[count];
            }
            m_index += 8;
            UpdateSize(m_index);
        }
        /// <summary>
        /// Same layout as AddInt64, with the double's 8 bytes in host byte order.
        /// </summary>
        public void AddDouble(double val)
        {
            if (m_index + 8 + 4 >= m_bufSize)
                IncreaseBufferSize();

            SetDesc(ValType.Double);
            SetLength(1);

            for (int count = 0; count < 8; count++)
            {
                m_data[count + m_index] = BitConverter.GetBytes(val)[count];
            }
            m_index += 8;
            UpdateSize(m_index);
        }
    }   // end of class EcoMessage
}   // end of namespace PRIVARA.PHD.EcoEngine
