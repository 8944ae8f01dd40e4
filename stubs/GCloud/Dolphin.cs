/*
 * Stand-in for the GCloud SDK's Dolphin archive reader, not the SDK's code: it reads the files of a
 * zip archive through SharpZipLib. A file's id is its entry's index in the archive.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace GCloud.Dolphin
{
    public interface DolphinDateInterface
    {
    }

    public class DolphinIFSDataImp : IDolphinIFSDataInterface
    {
        public const uint ErrorNotOpen = 1;
        public const uint ErrorNoSuchFile = 2;
        public const uint ErrorReadFailed = 3;
        const uint InvalidFileId = uint.MaxValue;

        ZipFile zip;
        string archivePath;
        uint lastError;

        public bool Init(DataIFSInitInfo initinfo)
        {
            Uninit();
            archivePath = Path.Combine(initinfo.ifspath ?? string.Empty, initinfo.ifsname ?? string.Empty);
            try
            {
                zip = new ZipFile(archivePath);
                if (initinfo.isHasPwd)
                {
                    zip.Password = initinfo.password;
                }
                return true;
            }
            catch (Exception)
            {
                lastError = ErrorNotOpen;
                return false;
            }
        }

        public bool Uninit()
        {
            if (zip != null)
            {
                zip.Close();
                zip = null;
            }
            return true;
        }

        public bool IsFileNewestInIFS(string fileName)
        {
            return GetFileId(fileName) != InvalidFileId;
        }

        public uint GetLastError()
        {
            return lastError;
        }

        public string GetIFSPath(bool bIfsInAPK)
        {
            return archivePath;
        }

        public string GetFileName(uint fileId)
        {
            ZipEntry entry = Entry(fileId);
            return entry == null ? null : entry.Name;
        }

        public uint GetFileId(string fileName)
        {
            long index = zip == null ? -1 : zip.FindEntry(fileName, true);
            if (index < 0)
            {
                lastError = zip == null ? ErrorNotOpen : ErrorNoSuchFile;
                return InvalidFileId;
            }
            return (uint)index;
        }

        public uint GetFileSize(uint fileId)
        {
            ZipEntry entry = Entry(fileId);
            return entry == null ? 0 : (uint)entry.Size;
        }

        public bool IsDirectory(uint fileId)
        {
            ZipEntry entry = Entry(fileId);
            return entry != null && entry.IsDirectory;
        }

        public bool Read(uint fileId, ulong offsetInFile, byte[] buff, ref uint readlength)
        {
            ZipEntry entry = Entry(fileId);
            if (entry == null)
            {
                return false;
            }
            try
            {
                using (Stream stream = zip.GetInputStream(entry))
                {
                    byte[] skipped = new byte[4096];
                    for (ulong left = offsetInFile; left > 0; )
                    {
                        int n = stream.Read(skipped, 0, (int)Math.Min(left, (ulong)skipped.Length));
                        if (n <= 0) throw new EndOfStreamException();
                        left -= (ulong)n;
                    }
                    uint total = 0;
                    int read;
                    while (total < readlength && (read = stream.Read(buff, (int)total, (int)(readlength - total))) > 0)
                    {
                        total += (uint)read;
                    }
                    readlength = total;
                }
                return true;
            }
            catch (Exception)
            {
                lastError = ErrorReadFailed;
                return false;
            }
        }

        ZipEntry Entry(uint fileId)
        {
            if (zip == null || fileId >= zip.Count)
            {
                lastError = zip == null ? ErrorNotOpen : ErrorNoSuchFile;
                return null;
            }
            return zip[(int)fileId];
        }
    }
}
