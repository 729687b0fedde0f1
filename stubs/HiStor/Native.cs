// Stand-in for the native HiStor library (not here): its string types, their conversions, its
// error details and the raw records that cross from the library to its callers.
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Draviria.HiStor
{
    /// <summary>
    /// A null-terminated UTF-16 string in native memory; a pointer to it points at its first char.
    /// </summary>
    public struct hwstring
    {
        public char first;
    }

    /// <summary>
    /// A null-terminated multibyte (UTF-8) string in native memory.
    /// </summary>
    public struct hmbstring
    {
        public byte first;
    }

    /// <summary>
    /// The failure of the last call on a device: a code and its text.
    /// </summary>
    public unsafe struct IHiStorErrorDetails
    {
        public int code;
        public hmbstring* message;
    }

    public static unsafe class NativeConvert
    {
        // Each conversion returns this thread's buffer, valid until the thread's next conversion
        // in the same direction, as the native library does.
        [ThreadStatic] static IntPtr wideBuffer;
        [ThreadStatic] static IntPtr narrowBuffer;

        public static sbyte* Convert16To8(hwstring* text)
        {
            string value = new string((char*)text);
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            narrowBuffer = Reallocate(narrowBuffer, bytes.Length + 1);
            Marshal.Copy(bytes, 0, narrowBuffer, bytes.Length);
            ((byte*)narrowBuffer)[bytes.Length] = 0;
            return (sbyte*)narrowBuffer;
        }

        public static char* Convert8To16(hmbstring* text)
        {
            byte* start = (byte*)text;
            int length = 0;
            while (start[length] != 0)
            {
                length++;
            }
            string value = Encoding.UTF8.GetString(start, length);
            wideBuffer = Reallocate(wideBuffer, (value.Length + 1) * sizeof(char));
            char* target = (char*)wideBuffer;
            for (int i = 0; i < value.Length; i++)
            {
                target[i] = value[i];
            }
            target[value.Length] = '\0';
            return target;
        }

        static IntPtr Reallocate(IntPtr buffer, int size)
        {
            return buffer == IntPtr.Zero ? Marshal.AllocHGlobal(size) : Marshal.ReAllocHGlobal(buffer, (IntPtr)size);
        }
    }
}

namespace Draviria.HiStor.Block
{
    /// <summary>
    /// A block storage device of the library; no storage device is served here.
    /// </summary>
    public struct IStorageDevice
    {
        public int handle;
    }
}

namespace Draviria.HiStor.Interop.Message
{
    /// <summary>
    /// One named value of a raw record.
    /// </summary>
    public unsafe struct HISTOR_FIELD
    {
        public hmbstring* name;
        public hmbstring* value;
    }

    /// <summary>
    /// A raw record read from a BMC: its named values, as text.
    /// </summary>
    public unsafe struct HISTOR_RECORD
    {
        public int fieldCount;
        public HISTOR_FIELD* fields;
    }

    /// <summary>
    /// The kinds of record a BMC answers.
    /// </summary>
    public enum RECORD_KIND
    {
        SYSTEM,
        NETWORK,
        NIC,
        MEMORY,
        CPU,
        BLADE,
        CHASSIS,
        FRU,
        SENSOR,
        EVENT
    }
}
