using System;
using System.Runtime.InteropServices;

namespace TalriNix.SDK.Tools
{
    public static class Utils
    {
        public class IntPtrReader
        {
            private IntPtr m_ptr;
            private int m_offset;

            public IntPtrReader() { }

            public IntPtrReader(IntPtr ptr) { set_ptr(ptr); }

            public void set_ptr(IntPtr ptr)
            {
                m_ptr = ptr;
                m_offset = 0;
            }

            public string readString()
            {
                if (m_ptr == IntPtr.Zero)
                    return null;
                int length = 0;
                while (Marshal.ReadByte(m_ptr, m_offset + length) != 0)
                    length++;
                string result = Marshal.PtrToStringAnsi(IntPtr.Add(m_ptr, m_offset), length);
                m_offset += length + 1;
                return result;
            }

            public int[] readInt32ArrayWithSize(out int width, out int height)
            {
                width = Marshal.ReadInt32(m_ptr, m_offset);
                height = Marshal.ReadInt32(m_ptr, m_offset + 4);
                m_offset += 8;
                int[] result = new int[width * height];
                Marshal.Copy(IntPtr.Add(m_ptr, m_offset), result, 0, result.Length);
                m_offset += result.Length * 4;
                return result;
            }
        }

        public class IntPtrWriter
        {
            private IntPtr m_ptr;
            private int m_offset;

            public void allocate(int size)
            {
                release();
                m_ptr = Marshal.AllocHGlobal(size);
                m_offset = 0;
            }

            public void allocateString(string value)
            {
                release();
                m_ptr = Marshal.StringToHGlobalAnsi(value);
            }

            public void writeInt8(byte value)
            {
                Marshal.WriteByte(m_ptr, m_offset++, value);
            }

            public IntPtr ptr() { return m_ptr; }

            public void release()
            {
                if (m_ptr != IntPtr.Zero)
                    Marshal.FreeHGlobal(m_ptr);
                m_ptr = IntPtr.Zero;
            }
        }
    }
}
