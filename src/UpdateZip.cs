/*
 * Keeps unpacked copies of every .zip archive in a source folder current inside a target folder.
 * An archive is extracted again only when its MD5 differs from the one recorded after its last
 * successful extraction. StartUnzip drives the loop and publishes progress text through
 * UpdateGlobalVariables. UnzipSingleZip wipes and recreates the archive's own folder, then streams
 * each entry to disk through SaveSingleFile, which skips entries that resolve outside that folder.
 * The recorded hash lives inside the extracted folder, so it is erased with the old contents and
 * written again only after extraction returns.
 */
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using System.Security.Cryptography;
using System.Text;

public class UpdateZip
{
    public static void StartUnzip(string sourcesPath, string targetPath)
    {
        // Makes SharpZipLib decode entry names as UTF-8 so that non-ASCII file names unpack
        // correctly. This is a process-wide setting, so later zip work is affected too.
        ZipConstants.DefaultCodePage = Encoding.UTF8.CodePage;
        var dirInfo = new DirectoryInfo(sourcesPath);
        FileInfo[] files = dirInfo.GetFiles();
        int all_num = 0;
        int done_num = 0;
        // This first pass only counts archives, so the progress text can show a running count
        // against the total, such as 2 of 5.
        foreach (FileInfo info in files)
        {
            if (info.Extension == ".zip")
            {
                all_num++;
            }
        }
        foreach (FileInfo info in files)
        {
            if (info.Extension == ".zip")
            {
                done_num++;
                UpdateGlobalVariables.text = string.Format("Đang giải nén dữ liệu ({0}/{1})", done_num, all_num);
                LogUtils.LogNormalEvent("check unzip " + info.Name);
                // Strips the four-character ".zip" extension: "data.zip" becomes "data", which
                // gives the folder targetPath/data/ and the hash file targetPath/data/data.md5.
                // The extension test is case-sensitive, so ".ZIP" files are not processed.
                string dir_name = info.Name.Substring(0, info.Name.Length - 4);

                bool same_md5 = true;
                string md5_path = targetPath + "/" + dir_name + "/" + dir_name + ".md5";
                string current_md5 = GetMD5HashFromFile(sourcesPath + "/" + info.Name);
                // A missing hash file, or one whose first line is absent, counts as changed and
                // forces extraction.
                if (!File.Exists(md5_path))
                {
                    same_md5 = false;
                }
                else
                {
                    using (StreamReader sr = new StreamReader(md5_path))
                    {
                        string line;
                        if ((line = sr.ReadLine()) != null)
                        {
                            if (current_md5 != line)
                            {
                                same_md5 = false;
                            }
                        }
                        else
                        {
                            same_md5 = false;
                        }
                    }
                }

                // 解压
                if (!same_md5)
                {
                    // UnzipSingleZip either returns true or throws. An exception here therefore
                    // ends the whole loop before the hash is written, so the archive still counts
                    // as changed on the next run.
                    if (UnzipSingleZip(sourcesPath + "/" + info.Name, targetPath + "/" + dir_name + "/"))
                    {
                        // 写入md5
                        if (File.Exists(md5_path))
                        {
                            // Clears a read-only flag so that the StreamWriter can overwrite the
                            // file.
                            if (File.GetAttributes(md5_path).ToString().IndexOf("ReadOnly") != -1)
                            {
                                File.SetAttributes(md5_path, FileAttributes.Normal);
                            }
                        }

                        using (StreamWriter outputFile = new StreamWriter(md5_path))
                        {
                            outputFile.WriteLine(current_md5);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Deletes a directory tree depth-first: subfolders, then files, then the folder itself, so
    /// each folder is already empty when it is deleted. The read-only, hidden and archive flags are
    /// cleared first, because a read-only entry cannot be deleted.
    /// </summary>
    public static void DeleteFileByDirectory(DirectoryInfo info)
    {
        // 先扫面目录的文件夹
        foreach (var info_sub in info.GetDirectories())
        {
            DeleteFileByDirectory(info_sub);
        }

        // 扫描文件
        foreach (var info_sub in info.GetFiles())
        {
            info_sub.Attributes = info_sub.Attributes & ~FileAttributes.ReadOnly & ~FileAttributes.Hidden & ~FileAttributes.Archive;
            info_sub.Delete();
        }
        info.Attributes = info.Attributes & ~FileAttributes.ReadOnly & ~FileAttributes.Hidden & ~FileAttributes.Archive;
        info.Delete();
    }

    // zip源文件路径，解压到哪里
    public static bool UnzipSingleZip(string sourcesZipFilePath, string targetPath)
    {
        UnityEngine.Debug.LogFormat("UnzipSingleZip {0},{1} ", sourcesZipFilePath, targetPath);
        // Existing contents are removed first, so files dropped from a newer archive do not
        // remain.
        if (Directory.Exists(targetPath))
        {
            UnityEngine.Debug.LogFormat("begin rm dir {0}", targetPath);
            var info = new DirectoryInfo(targetPath);
            DeleteFileByDirectory(info);
            UnityEngine.Debug.LogFormat("end rm dir {0}", targetPath);
        }
        UnityEngine.Debug.LogFormat("begin create dir {0}", targetPath);
        Directory.CreateDirectory(targetPath);
        UnityEngine.Debug.LogFormat("end create dir {0}", targetPath);

        ZipEntry ent = null;
        // ZipInputStream reads entries in sequence. Each GetNextEntry positions the stream at that
        // entry's data, which SaveSingleFile consumes before the next call.
        ZipInputStream zipInStream = new ZipInputStream(File.OpenRead(sourcesZipFilePath));
        try
        {
            while ((ent = zipInStream.GetNextEntry()) != null)
            {
                SaveSingleFile(ent, zipInStream, targetPath);
            }
        }
        finally
        {
            zipInStream.Close();
        }
        return true;
    }


    /// <summary>
    /// 将压缩包中的单个文件读出并生成到本地文件夹中去
    /// </summary>
    /// <param name="entry">压缩包中的一个文件</param>
    /// <param name="zipInStream">压缩包输入流</param>
    /// <param name="dirPath">要生成的绝对路径</param>
    private static void SaveSingleFile(ZipEntry entry, ZipInputStream zipInStream, string dirPath)
    {
        if (!string.IsNullOrEmpty(entry.Name))
        {
            //在DirPath目录,创建zip压缩包中的文件所在文件夹
            string fileStrPath = dirPath + "/" + entry.Name;

            // Entry names such as "../x" would resolve above the target folder. Such entries are
            // logged and skipped, and extraction of the remaining entries continues.
            if (!IsInsideDirectory(dirPath, fileStrPath))
            {
                UnityEngine.Debug.LogErrorFormat("skip zip entry outside target dir {0}", entry.Name);
                return;
            }

            // An entry counts as a folder only when its name ends with '/'. For a folder, the
            // directory is created and nothing is read from the stream.
            if (IsDirectory(fileStrPath))
            {
                //判断此位置文件夹是否存在,不存在新建
                if (!Directory.Exists(fileStrPath))
                {
                    Directory.CreateDirectory(fileStrPath);
                }
            }
            else
            {

                if (File.Exists(fileStrPath))
                {
                    if (File.GetAttributes(fileStrPath).ToString().IndexOf("ReadOnly") != -1)
                    {
                        File.SetAttributes(fileStrPath, FileAttributes.Normal);
                    }
                    File.Delete(fileStrPath);
                }
                // 执行到此处时都应该保证fileStrPath是文件而非文件夹，若是空文件夹会在sharpziplib中会抛出异常
                // 因此必須要檢查zip打包時本身是否把空文件夾誤填入至Zip檔內。
                UnityEngine.Debug.LogFormat("begin Create {0}", fileStrPath);
                // Parent folders are created here because an archive may list a file before its
                // folder entry, or without any folder entry at all.
                Directory.CreateDirectory(Path.GetDirectoryName(fileStrPath));
                FileStream fileStream = File.Create(fileStrPath);
                UnityEngine.Debug.LogFormat("end Create {0}", fileStrPath);

                // 以循环的方式,读取创建,写入在生成目标文件中
                int currentStreamData = 2048;
                byte[] currentByteArr = new byte[currentStreamData];
                try
                {
                    // ZipInputStream.Read returns 0 at the end of the current entry, not at the
                    // end of the archive, so this loop stops exactly at the entry boundary.
                    while (true)
                    {
                        currentStreamData = zipInStream.Read(currentByteArr, 0, currentByteArr.Length);
                        if (currentStreamData > 0)
                        {
                            //向目标文件写入读取的数据
                            fileStream.Write(currentByteArr, 0, currentStreamData);
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                finally
                {
                    fileStream.Close();
                }
            }
        }
    }

    //判断路径是否位于目标文件夹之内
    private static bool IsInsideDirectory(string dirPath, string filePath)
    {
        // Both paths are normalized and end with one separator, so the prefix test matches whole
        // folder names. With base "C:\t\data\", an entry resolving to "C:\t\data2\x\" is rejected
        // even though "data" is a text prefix of "data2". The comparison is ordinal and therefore
        // case-sensitive.
        string basePath = Path.GetFullPath(dirPath).TrimEnd('/', '\\') + Path.DirectorySeparatorChar;
        string fullPath = Path.GetFullPath(filePath).TrimEnd('/', '\\') + Path.DirectorySeparatorChar;
        return fullPath.StartsWith(basePath, System.StringComparison.Ordinal);
    }

    //判断文件是否是文件夹的方法
    private static bool IsDirectory(string path)
    {
        // The path is never empty here, because the only caller passes dirPath + "/" + entry name.
        if (path[path.Length - 1] == '/') // zip 打包流程未知，情况不一，这里暂定为以路径/结尾的是文件夹
        {
            return true;
        }
        return false;
    }

    //计算一个文件的MD5值
    public static string GetMD5HashFromFile(string fileName)
    {
        // Returns the digest as 32 lowercase hex characters, two per byte via "x2". This is the
        // same form that StartUnzip compares against the first line of the stored hash file.
        byte[] hashBytes;
        using (FileStream file = new FileStream(fileName, System.IO.FileMode.Open, FileAccess.Read))
        using (MD5 md5 = new MD5CryptoServiceProvider())
        {
            hashBytes = md5.ComputeHash(file);
        }

        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < hashBytes.Length; i++)
        {
            sb.Append(hashBytes[i].ToString("x2"));
        }
        return sb.ToString();
    }
}
