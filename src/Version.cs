/*
 * Holds a five-part numeric version, reads it from a dotted string or a fixed-size binary file,
 * and orders versions by their first four parts. The parts live in an int array inside an
 * explicitly laid-out struct. Marshal copies that struct to and from a pinned byte buffer for file
 * I/O. The fifth part is stored, parsed and copied, but CompareTo and ToString ignore it.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;

public class Version : IComparable<Version>
{
    // Use this struct to avoid allocating string
    [StructLayout(LayoutKind.Explicit, Pack = 1, Size = 16)]
    private struct VersionValue
    {
        [FieldOffset(0), MarshalAs(UnmanagedType.ByValArray, SizeConst = 5, ArraySubType = UnmanagedType.I4)]
        public int[] parts;
    }

    /// <summary>
    /// Computed once from the marshalled layout rather than from the managed array. It is the exact
    /// byte count that both file methods read and write.
    /// </summary>
    private static readonly int SizeOfVersionValue = Marshal.SizeOf(typeof(VersionValue));
    private VersionValue mValue;

    public Version()
    {
        mValue = new VersionValue();
        mValue.parts = new int[5];
    }

    /// <summary>
    /// Indices outside 0 to 4 are silently ignored, and GetValue returns 0 for them.
    /// </summary>
    public void SetValue(int index, int value)
    {
        if (index >= 0 && index < 5)
        {
            mValue.parts[index] = value;
        }
    }

    public int GetValue(int index)
    {
        if (index >= 0 && index < 5)
        {
            return mValue.parts[index];
        }
        return 0;
    }

    public bool ReadFromFile(string filePath)
    {
        try
        {
            using (var fs = File.OpenRead(filePath))
            {
                var buffer = new byte[SizeOfVersionValue];
                var handle = default(GCHandle);
                try
                {
                    handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
                    var ptr = handle.AddrOfPinnedObject();
                    // A file shorter than the buffer is rejected and leaves the current value
                    // unchanged. Any bytes beyond the buffer length are ignored.
                    if (fs.Read(buffer, 0, buffer.Length) < buffer.Length)
                    {
                        return false;
                    }
                    mValue = (VersionValue)Marshal.PtrToStructure(ptr, typeof(VersionValue));
                }
                finally
                {
                    if (handle.IsAllocated)
                    {
                        handle.Free();
                    }
                }
            }
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public bool WriteToFile(string filePath)
    {
        try
        {
            var directory = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }
            using (var fs = File.OpenWrite(filePath))
            {
                var buffer = new byte[SizeOfVersionValue];
                var handle = default(GCHandle);
                try
                {
                    handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
                    var ptr = handle.AddrOfPinnedObject();
                    Marshal.StructureToPtr(mValue, ptr, true);
                    fs.Write(buffer, 0, buffer.Length);
                }
                finally
                {
                    if (handle.IsAllocated)
                    {
                        handle.Free();
                    }
                }
            }
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public bool ReadFromString(string versionString)
    {
        if (string.IsNullOrEmpty(versionString))
        {
            for (int i = 0; i < mValue.parts.Length; i++)
            {
                mValue.parts[i] = 0;
            }
            return true;
        }
        // Missing parts become 0: "1.2.3" gives 1, 2, 3, 0, 0, and anything past the fifth part is
        // ignored. A non-numeric part throws inside the loop and returns false, after the earlier
        // parts have already been overwritten.
        var strs = versionString.Split('.');
        try
        {
            for (int i = 0; i < mValue.parts.Length; i++)
            {
                mValue.parts[i] = i < strs.Length ? Convert.ToInt32(strs[i]) : 0;
            }
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public int CompareTo(Version other)
    {
        // Only indices 0 to 3 take part, so 1.2.3.4.5 and 1.2.3.4.9 compare equal. The first
        // differing part decides, and parts compare as integers, so 1.10 is greater than 1.9. A
        // null other throws.
        for (int i = 0; i < 4 && i < mValue.parts.Length && i < other.mValue.parts.Length; i++)
        {
            int compare = mValue.parts[i].CompareTo(other.mValue.parts[i]);
            if (compare != 0)
            {
                return compare;
            }
        }
        return 0;
    }

    public void Set(Version other)
    {
        for (int i = 0; i < mValue.parts.Length; i++)
        {
            mValue.parts[i] = other.mValue.parts[i];
        }
    }

    public override string ToString()
    {
        if (mValue.parts[0] == 0 && mValue.parts[1] == 0 && mValue.parts[2] == 0 && mValue.parts[3] == 0)
        {
            return " ";
        }
        return string.Format("{0}.{1}.{2}.{3}", mValue.parts[0], mValue.parts[1], mValue.parts[2], mValue.parts[3]);
    }
}
