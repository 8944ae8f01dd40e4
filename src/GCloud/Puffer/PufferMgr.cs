/*
 * Defines the contract of an on-demand resource downloader. A manager is initialised with a
 * PufferConfig and an IPufferCallBack, exposes Update for periodic driving, and maps file paths to
 * ulong ids. It starts single-file, directory or list downloads that return ulong task ids.
 * Completion and progress for initialisation, downloads and restores come back through the
 * callback. Enums name the init and restore stages, batch report kinds, and file list changes.
 */
using System.Collections.Generic;
namespace GCloud.Puffer {
    /// <summary>
    /// Each Return method pairs a success flag with a uint error code, and each Progress method
    /// reports nowSize against totalSize as ulong. Batch results also carry the file id, a
    /// PufferBatchDownloadType and a result string. OnPufferFileListItem reports one file name with
    /// its PufferFileListStatus.
    /// </summary>
    public interface IPufferCallBack {
        void OnInitReturn(bool isSuccess, uint errorCode);
        void OnInitProgress(PufferInitStage stage, ulong nowSize, ulong totalSize);
        void OnDownloadReturn(ulong taskId, ulong fileid, bool isSuccess, uint errorCode);
        void OnDownloadProgress(ulong taskId, ulong nowSize, ulong totalSize);
        void OnRestoreReturn(bool isSuccess, uint errorCode);
        void OnRestoreProgress(PufferRestoreStage stage, ulong nowSize, ulong totalSize);
        void OnDownloadBatchReturn(ulong batchTaskId, ulong fileid, bool isSuccess, uint errorCode, PufferBatchDownloadType batchType, string strRet);
        void OnDownloadBatchProgress(ulong batchTaskId, ulong nowSize, ulong totalSize);
        void OnPufferFileListItem(string fileName, PufferFileListStatus st);
    }
    public interface IPufferMgrInterface {

        /// <summary>
        /// The callback object passed here is what the manager reports through, so it has to exist
        /// before initialisation.
        /// </summary>
        bool InitResManager(PufferConfig config, IPufferCallBack cb);
        void UnInitResManager();
        void Update();
        /// <summary>
        /// The returned id is the handle the other file methods take, such as IsFileReady, the size
        /// getters, DownloadFile, GetFileMd5 and RemoveFile.
        /// </summary>
        ulong GetFileId(string filePath);
        bool IsFileReady(ulong fileId);
        ulong GetFileSizeCompressed(ulong fileId);
        ulong GetFileSizeDownloaded(ulong fileId);

        /// <summary>
        /// Returns a ulong task id, which RemoveTask, PauseTask, ResumeTask and SetTaskPriority
        /// accept.
        /// </summary>
        ulong DownloadFile(ulong fileId, bool forceDownload, uint priority);
        ulong StartRestoreFiles(uint priority);
        bool RemoveTask(ulong taskId);
        bool SetDLMaxSpeed(ulong maxSpeed);
        bool SetDLMaxTask(uint maxTask);
        bool SetDLMaxDownloadsPerTask(uint maxDownloadsPerTask);
        bool SetDLPollingTime(uint pollingTime);
        bool SetDLGapSize(uint gapSize);
        bool SetTaskPriority(ulong taskId, uint priority);
        double GetCurrentSpeed();
        /// <summary>
        /// nTotal is filled through ref, and the bool result tells whether the count is valid.
        /// </summary>
        bool GetBatchDirFileCount(string dir, bool blSubDir, ref uint nTotal);
        ulong DownloadBatchDir(string dir, bool blSubDir, bool forceSync, uint priority);
        /// <summary>
        /// Two overloads take either path strings or ulong ids from GetFileId. Both return a batch
        /// task id.
        /// </summary>
        ulong DownloadBatchList(List<string> lst, bool forceSync, uint priority);
        ulong DownloadBatchList(List<ulong> lst, bool forceSync, uint priority);
        bool PauseTask(ulong taskId);
        bool ResumeTask(ulong taskId);
        void SetIOSBGDownloadPufferSettings(bool bEnableCellularAccess,
           bool bEnableResumeData,
           uint nSessionTimeout,
           uint nRetry,
           uint nMinFileSize,
           uint nMaxTasks);

        ulong GetBatchDirSizeCompressed(string dir, bool blSubDir);
        ulong GetBatchDirSizeDownloaded(string dir, bool blSubDir);

        /// <summary>
        /// The three counts come back through ref parameters.
        /// </summary>
        bool IsBatchDirReady(string dir, bool blSubDir, ref uint nTotal, ref uint nReady, ref uint nNotReady);

        string GetFileMd5(ulong fileId);
        bool RemoveFile(ulong fileId);
    }
    public enum PufferBatchDownloadType {
        PBT_BatchTask = 0,
        PBT_FileTask = 1,
        PBT_FileTask_Retry = 2,
    }
    /// <summary>
    /// These values match DolphinDownloadEngineType (1, 3, 4 with no 2).
    /// </summary>
    public enum PufferDownloadEngineType {
        NormalCurl = 1,
        PCDN = 3,
        CrosCurl = 4,
    }
    public enum PufferFileListStatus : int {
        Puffer_FileListStatus_Normal = 0,
        Puffer_FileListStatus_Update = 1,
        Puffer_FileListStatus_Delete = 2,
        Puffer_FileListStatus_Add = 3,
    }
    public enum PufferImpType {
        NormalPuffer = 0,
        CustomizePuffer_QTCVFS = 1,
    }
    /// <summary>
    /// Values 0 to 6 are reported through OnInitProgress with nowSize and totalSize for the current
    /// stage.
    /// </summary>
    public enum PufferInitStage {
        PIS_Start = 0,
        PIS_DownResSnapshot = 1,
        PIS_UpdateFileList = 2,
        PIS_GetResURL = 3,
        PIS_GETFILELIST = 4,
        PIS_DownloadQTCVFSDB = 5,
        PIS_UpdateQTCVFSDB = 6,
    }
    /// <summary>
    /// These values share the PIS_ prefix with PufferInitStage but form a separate enum reported
    /// through OnRestoreProgress. The numbers 0 to 3 overlap with init stages and must not be mixed
    /// with them.
    /// </summary>
    public enum PufferRestoreStage {
        PIS_StartRestore = 0,
        PIS_LoadLocalFilelist = 1,
        PIS_CheckFilelistMd5 = 2,
        PIS_RestoreEnd = 3,
    }
    public enum PufferUpdateInitType {
        Puffer_UpdateInitType_SeparateRes = 0,
        Puffer_UpdateInitType_Res4DolphinApp = 1,
        Puffer_UpdateInitType_Res4DolphinRes = 2,
    }
    /// <summary>
    /// Explicit ints 0 to 2, where NORMAL is 0, the default of a zero-initialised field.
    /// </summary>
    public enum PufferVersionType : int {
        PufferVersionType_NORMAL = 0,
        PufferVersionType_GRAY = 1,
        PufferVersionType_SPECIAL = 2,
    }
    public enum ShowCurrentFileListType : int {
        Puffer_ShowCurrentFileList_None = 0,
        Puffer_ShowCurrentFileList_DEL = 1,
        Puffer_ShowCurrentFileList_ALL = 2,
    }
}
