/*
 * Copies between byte arrays and structs through unmanaged memory using Marshal, so the struct's
 * marshalled layout decides which bytes map to which fields.
 */
using System;
using System.Runtime.InteropServices;

namespace BoxPconn.Tools
{
    public static class StructHelper
    {
        public static T ByteToStuct<T>(this byte[] DataBuff_) where T : struct
        {
            Type type = typeof(T);

            int size = Marshal.SizeOf(type);

            // A buffer shorter than the struct yields default(T) rather than an error, and any
            // bytes past the struct size are ignored.
            if (size > DataBuff_.Length)
            {
                return default(T);
            }

            IntPtr buffer = Marshal.AllocHGlobal(size);

            Marshal.Copy(DataBuff_, 0, buffer, size);

            object obj = Marshal.PtrToStructure(buffer, type);

            Marshal.FreeHGlobal(buffer);

            return (T)obj;
        }

        public static int GetStructSize(Type t)
        {
            return Marshal.SizeOf(t);
        }

        public static byte[] StuctToByte(object objstuct)
        {
            // The output length is the marshalled size, not the managed size.
            int len = Marshal.SizeOf(objstuct);
            byte[] buf = new byte[len];
            IntPtr ptr = Marshal.AllocHGlobal(len);
            Marshal.StructureToPtr(objstuct, ptr, false);
            Marshal.Copy(ptr, buf, 0, len);
            Marshal.FreeHGlobal(ptr);
            return buf;
        }

    }
}
