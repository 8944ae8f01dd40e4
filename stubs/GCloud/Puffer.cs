/*
 * Stand-in for the GCloud SDK's Puffer downloader, not the SDK's code. Its server is a folder:
 * pufferServerUrl (absolute, or relative to the working folder) holds one sub-folder per
 * pufferProductId with that pack's files laid out as they should stand under resDir. Files are
 * compared by MD5 and copied on worker threads, as the SDK works on threads of its own, and every
 * result comes back through IPufferCallBack from those threads. A file's id is its index in the
 * pack's sorted file list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Threading;

namespace GCloud.Puffer
{
    public class PufferConfig
    {
        public string resDir;
        public uint pufferProductId;
        public string pufferServerUrl;
        public bool needFileRestore;
        public uint maxDownTask;
        public uint maxDownloadsPerTask;
        public ulong maxDownloadSpeed;
        public ShowCurrentFileListType showFileList;
        public ulong pufferGameId;
        public int connectorType;
    }

    public class PufferFactory
    {
        static readonly PufferFactory instance = new PufferFactory();
        IPufferMgrInterface pufferMgr;

        public static PufferFactory GetInstance()
        {
            return instance;
        }

        public void CreatePufferMgr()
        {
            if (pufferMgr == null)
            {
                pufferMgr = new PufferMgr();
            }
        }

        public IPufferMgrInterface GetPufferMgr()
        {
            return pufferMgr;
        }

        public void ReleasePufferMgr()
        {
            pufferMgr = null;
        }
    }

    public class PufferMgr : IPufferMgrInterface
    {
        public const uint ErrorPackUnreadable = 1;
        public const uint ErrorFileFailed = 2;

        PufferConfig config;
        IPufferCallBack callback;
        string packDir;
        List<string> files = new List<string>();
        long lastTaskId;
        readonly HashSet<ulong> removedTasks = new HashSet<ulong>();
        volatile bool closed;
        readonly Stopwatch speedClock = new Stopwatch();
        long speedBytes;

        public bool InitResManager(PufferConfig config, IPufferCallBack cb)
        {
            if (config == null || cb == null || string.IsNullOrEmpty(config.resDir) || string.IsNullOrEmpty(config.pufferServerUrl))
            {
                return false;
            }
            this.config = config;
            callback = cb;
            closed = false;
            packDir = Path.Combine(Path.GetFullPath(config.pufferServerUrl), config.pufferProductId.ToString());
            Run(() =>
            {
                callback.OnInitProgress(PufferInitStage.PIS_Start, 0, 1);
                List<string> packFiles;
                try
                {
                    packFiles = ListFiles(packDir);
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError("Puffer pack unreadable: " + e.Message);
                    callback.OnInitReturn(false, ErrorPackUnreadable);
                    return;
                }
                callback.OnInitProgress(PufferInitStage.PIS_DownResSnapshot, 1, 1);
                files = packFiles;
                for (int i = 0; i < files.Count; i++)
                {
                    PufferFileListStatus status = !File.Exists(LocalPath(files[i])) ? PufferFileListStatus.Puffer_FileListStatus_Add
                        : SameFile(files[i]) ? PufferFileListStatus.Puffer_FileListStatus_Normal : PufferFileListStatus.Puffer_FileListStatus_Update;
                    ReportFileListItem(files[i], status);
                    callback.OnInitProgress(PufferInitStage.PIS_UpdateFileList, (ulong)i + 1, (ulong)files.Count);
                }
                if (Directory.Exists(config.resDir))
                {
                    foreach (string local in ListFiles(config.resDir))
                    {
                        if (!files.Contains(local)) ReportFileListItem(local, PufferFileListStatus.Puffer_FileListStatus_Delete);
                    }
                }
                callback.OnInitProgress(PufferInitStage.PIS_GETFILELIST, 1, 1);
                callback.OnInitReturn(true, 0);
            });
            return true;
        }

        public void UnInitResManager()
        {
            closed = true;
        }

        public void Update()
        {
        }

        public ulong GetFileId(string filePath)
        {
            int index = files.IndexOf(filePath.Replace('\\', '/'));
            return index < 0 ? ulong.MaxValue : (ulong)index;
        }

        public ulong StartRestoreFiles(uint priority)
        {
            ulong count = (ulong)files.Count;
            callback.OnRestoreProgress(PufferRestoreStage.PIS_StartRestore, 0, count);
            List<string> damaged = new List<string>();
            for (int i = 0; i < files.Count; i++)
            {
                if (!SameFile(files[i])) damaged.Add(files[i]);
                callback.OnRestoreProgress(PufferRestoreStage.PIS_CheckFilelistMd5, (ulong)i + 1, count);
            }
            callback.OnRestoreProgress(PufferRestoreStage.PIS_RestoreEnd, count, count);
            callback.OnRestoreReturn(true, 0);
            return damaged.Count == 0 ? ulong.MaxValue : StartBatch(damaged);
        }

        public bool RemoveTask(ulong taskId)
        {
            lock (removedTasks) return removedTasks.Add(taskId);
        }

        public double GetCurrentSpeed()
        {
            double seconds = speedClock.Elapsed.TotalSeconds;
            return seconds > 0 ? Interlocked.Read(ref speedBytes) / seconds : 0;
        }

        public ulong DownloadBatchDir(string dir, bool blSubDir, bool forceSync, uint priority)
        {
            string prefix = dir.Trim('/') + "/";
            return StartBatch(files.FindAll(file => file.StartsWith(prefix, StringComparison.Ordinal) && (blSubDir || file.IndexOf('/', prefix.Length) < 0)));
        }

        public ulong DownloadBatchList(List<string> lst, bool forceSync, uint priority)
        {
            return StartBatch(lst);
        }

        public ulong DownloadBatchList(List<ulong> lst, bool forceSync, uint priority)
        {
            return StartBatch(lst.ConvertAll(fileId => files[(int)fileId]));
        }

        // Copies the files of a batch that are missing or differ, reporting each failed file and
        // last the whole batch.
        ulong StartBatch(List<string> batch)
        {
            ulong taskId = (ulong)Interlocked.Increment(ref lastTaskId);
            Run(() =>
            {
                List<ulong> sizes = batch.ConvertAll(file => FileSize(Path.Combine(packDir, file)));
                ulong total = 0, done = 0;
                foreach (ulong size in sizes) total += size;
                uint errorCode = 0;
                string reason = string.Empty;
                Interlocked.Exchange(ref speedBytes, 0);
                speedClock.Restart();
                for (int i = 0; i < batch.Count; i++)
                {
                    lock (removedTasks)
                    {
                        if (closed || removedTasks.Contains(taskId)) return;
                    }
                    string file = batch[i];
                    ulong size = sizes[i];
                    try
                    {
                        if (!SameFile(file))
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(LocalPath(file)));
                            File.Copy(Path.Combine(packDir, file), LocalPath(file), true);
                            Interlocked.Add(ref speedBytes, (long)size);
                        }
                    }
                    catch (Exception e)
                    {
                        errorCode = ErrorFileFailed;
                        reason = e.Message;
                        callback.OnDownloadBatchReturn(taskId, GetFileId(file), false, errorCode, PufferBatchDownloadType.PBT_FileTask, reason);
                    }
                    done += size;
                    callback.OnDownloadBatchProgress(taskId, done, total);
                }
                speedClock.Stop();
                callback.OnDownloadBatchReturn(taskId, ulong.MaxValue, errorCode == 0, errorCode, PufferBatchDownloadType.PBT_BatchTask, reason);
            });
            return taskId;
        }

        void ReportFileListItem(string file, PufferFileListStatus status)
        {
            if (config.showFileList == ShowCurrentFileListType.Puffer_ShowCurrentFileList_ALL
                || (config.showFileList == ShowCurrentFileListType.Puffer_ShowCurrentFileList_DEL && status == PufferFileListStatus.Puffer_FileListStatus_Delete))
            {
                callback.OnPufferFileListItem(file, status);
            }
        }

        string LocalPath(string file)
        {
            return Path.Combine(config.resDir, file);
        }

        bool SameFile(string file)
        {
            return File.Exists(LocalPath(file)) && Md5(LocalPath(file)) == Md5(Path.Combine(packDir, file));
        }

        static string Md5(string path)
        {
            using (MD5 md5 = MD5.Create())
            using (FileStream stream = File.OpenRead(path))
            {
                return BitConverter.ToString(md5.ComputeHash(stream));
            }
        }

        static ulong FileSize(string path)
        {
            return File.Exists(path) ? (ulong)new FileInfo(path).Length : 0;
        }

        // The pack's files under a folder, relative to it with '/' between names, in ordinal order.
        static List<string> ListFiles(string dir)
        {
            string root = Path.GetFullPath(dir).TrimEnd('/') + "/";
            List<string> found = new List<string>(Directory.GetFiles(root, "*", SearchOption.AllDirectories));
            found = found.ConvertAll(path => path.Substring(root.Length).Replace('\\', '/'));
            found.Sort(StringComparer.Ordinal);
            return found;
        }

        static void Run(Action work)
        {
            new Thread(() =>
            {
                try
                {
                    work();
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError("Puffer worker failed: " + e);
                }
            }) { IsBackground = true }.Start();
        }

        public bool IsFileReady(ulong fileId) => throw new NotSupportedException();
        public ulong GetFileSizeCompressed(ulong fileId) => throw new NotSupportedException();
        public ulong GetFileSizeDownloaded(ulong fileId) => throw new NotSupportedException();
        public ulong DownloadFile(ulong fileId, bool forceDownload, uint priority) => throw new NotSupportedException();
        public bool SetDLMaxSpeed(ulong maxSpeed) => throw new NotSupportedException();
        public bool SetDLMaxTask(uint maxTask) => throw new NotSupportedException();
        public bool SetDLMaxDownloadsPerTask(uint maxDownloadsPerTask) => throw new NotSupportedException();
        public bool SetDLPollingTime(uint pollingTime) => throw new NotSupportedException();
        public bool SetDLGapSize(uint gapSize) => throw new NotSupportedException();
        public bool SetTaskPriority(ulong taskId, uint priority) => throw new NotSupportedException();
        public bool GetBatchDirFileCount(string dir, bool blSubDir, ref uint nTotal) => throw new NotSupportedException();
        public bool PauseTask(ulong taskId) => throw new NotSupportedException();
        public bool ResumeTask(ulong taskId) => throw new NotSupportedException();
        public void SetIOSBGDownloadPufferSettings(bool bEnableCellularAccess, bool bEnableResumeData, uint nSessionTimeout, uint nRetry, uint nMinFileSize, uint nMaxTasks) => throw new NotSupportedException();
        public ulong GetBatchDirSizeCompressed(string dir, bool blSubDir) => throw new NotSupportedException();
        public ulong GetBatchDirSizeDownloaded(string dir, bool blSubDir) => throw new NotSupportedException();
        public bool IsBatchDirReady(string dir, bool blSubDir, ref uint nTotal, ref uint nReady, ref uint nNotReady) => throw new NotSupportedException();
        public string GetFileMd5(ulong fileId) => throw new NotSupportedException();
        public bool RemoveFile(ulong fileId) => throw new NotSupportedException();
    }
}
