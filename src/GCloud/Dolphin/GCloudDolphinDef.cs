/*
 * Defines the settings, flags and callback contracts of an app and resource updater. A callback
 * interface receives version info, progress, message boxes, install and extraction notices. The
 * enums choose how file lists are checked, first extraction is done, resources are merged, and
 * files are fetched. Data interfaces read packed archive files by id and turn stages and errors
 * into display text. NewVersionInfo carries the result of a version check into
 * OnNoticeNewVersionInfo.
 */
namespace GCloud.Dolphin {
    /// <summary>
    /// OnNoticeSourceExtract and OnNoticeNextAction return a byte rather than void, so the
    /// handler's return value goes back to the caller as its answer. All the other members are
    /// one-way notices.
    /// </summary>
    public interface DolphinCallBackInterface {
        void OnNoticeNewVersionInfo(NewVersionInfo newVersionInfo);
        /// <summary>
        /// Sizes are ulong, so archives above 4 GB fit. isDownloading is reported separately from
        /// the stage, so the same stage value can arrive both while downloading and while not.
        /// </summary>
        void OnUpdateProgressInfo(IIPSMobile.IIPSMobileVersionCallBack.VERSIONSTAGE curVersionStage, string msg, ulong nowSize, ulong totalSize, bool isDownloading);
        void OnUpdateMessageBoxInfo(string msg, MessageBoxType msgBoxType, bool isError, uint errorCode);
        void OnNoticeInstallApk(string apkPath);
        void OnNoticeUpdateSuccess();
        void OnNoticeChangeSourceVersion(string newVersionStr);
        void OnNoticeFirstExtractSuccess();
        void OnNoticeServerCfgInfo(string config);
        byte OnNoticeSourceExtract();
        byte OnNoticeNextAction(IIPSMobile.IIPSMobileVersionCallBack.NOTICEACTIONTYPE type);
        void OnActionMsgArrive(string msg);
    }

    /// <summary>
    /// Values 1, 3 and 4 skip 2, and they are the same numbers used by PufferDownloadEngineType.
    /// Conversions between the two enums must go by value, not by position.
    /// </summary>
    public enum DolphinDownloadEngineType
    {
        NormalCurl = 1,
        PCDN = 3,
        CrosCurl = 4,
    }

    public enum DolphinImpType
    {
        NormalDolphin = 0,
        CustomizeDolphin_QTCVFS = 1,
    }

    /// <summary>
    /// Values start at 1, so a zero-initialised field holds none of the named check types.
    /// </summary>
    public enum Filelist_Check_Type : int
    {
        Filelist_Check_Type_Normal = 1,
        Filelist_Check_Type_Part = 2,
        Filelist_Check_Type_Full = 3,
        Filelist_Check_Type_Scatter = 4,
    }

    public enum First_Extract_type : int
    {
        m_type_extract_all = 1,
        m_type_extract_part_resource = 2,
        m_type_extract_fixToAll = 3,
    }

    /// <summary>
    /// Adds four path getters on top of the base data interface. They cover the patch extraction
    /// directory, the diff extraction directory, the JSON list of files to fix, and the
    /// pre-download location.
    /// </summary>
    public interface QtsDolphinDateInterface : DolphinDateInterface
    {
        //获取热更源Patch解压目录
        string GetQtsUpdateSourcePatchExtractPath();

        //获取祼包Diff解压目录
        string GetQtsUpdateSourceDiffExtractPath();

        //获取需要修复的文件列表
        string GetQtsFixSourceFileJsonPath();

        //预下载
        string GetQtsPreDownloadPath();
    }

    public enum MergeFilelistType
    {
        NormalNotMergeRes = 1,
        MergeAppResIntoSDCARDRes = 2,
        ModifyResInSDCARDRes = 3,
    }

    public enum MessageBoxType
    {
        MessageBoxType_Normal = 1,
        MessageBoxType_Retry = 2,
    }

    public enum StringInitType : int
    {
        Chinese = 1,
        English = 2,
    }

    public enum SystemParameterKey : int
    {
        HttpCurlSigleDownloadTimeout = 1,
        HttpCurlRecvBufferSize = 2,
        MaxDownloadSpeed = 3,
    }


    /// <summary>
    /// Values 3 to 9 carry matching names in UpdateType, but 1, 2 and Normal do not. Here 1 is
    /// OnlyProgram, while in UpdateType 1 is Source and 2 is Program. Normal is 10 here but 14
    /// there. A plain cast between the two enums is therefore only name-preserving for 3 through 9.
    /// </summary>
    public enum UpdateInitType : int
    {
        UpdateInitType_OnlyProgram = 1,
        UpdateInitType_OnlySource = 2,
        UpdateInitType_SourceCheckAndSync = 3,
        UpdateInitType_SourceCheckAndSync_Optimize_Full = 4,
        UpdateInitType_SourceCheckAndSync_Optimize_Part = 5,
        UpdateInitType_SourceCheckAndSync_Optimize_Full_Scatter = 6,
        UpdateInitType_Only_FirstExtract_All = 7,
        UpdateInitType_Only_FirstExtract_Part = 8,
        UpdateInitType_Only_FirstExtract_Fix = 9,
        UpdateInitType_Normal = 10,
    }

    public enum UpdateType : int
    {
        UpdateType_Source = 1,
        UpdateType_Program = 2,
        UpdateType_SourceCheckAndSync = 3,
        UpdateType_SourceCheckAndSync_Optimize_Full = 4,
        UpdateType_SourceCheckAndSync_Optimize_Part = 5,
        UpdateType_SourceCheckAndSync_Optimize_Full_Scatter = 6,
        UpdateType_Only_FirstExtract_All = 7,
        UpdateType_Only_FirstExtract_Part = 8,
        UpdateType_Only_FirstExtract_Fix = 9,
        UpdateType_First_ResCheckAndSourceUpdate = 10,
        UpdateType_Only_Qts_Subpatch = 11,
        UpdateType_Qts_Source_Check = 12,
        UpdateType_Qts_Pre_Download = 13,
        UpdateType_Normal = 14,
    }

    public enum VersionUpdateMode : int
    {
        UpdateVersionConnectNormal = 1,
        UpdateVersionConnectParallel = 2,
        UpdateVersionConnectMixAuto = 3,
        UpdateVersionGetByCDN = 4,
    }

    public interface IDolphinErrorStringInterface
    {
        string GetUpdateErrorString(IIPSMobile.IIPSMobileErrorCodeCheck.error_type errortype);
    }

    /// <summary>
    /// Files are addressed by the uint id from GetFileId, which GetFileName, GetFileSize,
    /// IsDirectory and Read then accept. Boolean results report success, and GetLastError supplies
    /// the detail code.
    /// </summary>
    public interface IDolphinIFSDataInterface
    {
        bool Init(DataIFSInitInfo initinfo);
        bool Uninit();
        bool IsFileNewestInIFS(string fileName);
        uint GetLastError();
        string GetIFSPath(bool bIfsInAPK);
        string GetFileName(
             uint fileId);
        uint GetFileId(string fileName);
        uint GetFileSize(uint fileId);
        bool IsDirectory(uint fileId);

        /// <summary>
        /// Because readlength is passed by ref, it can carry the requested byte count in and the
        /// count actually read back out. buff must be at least that large.
        /// </summary>
        bool Read(uint fileId, ulong offsetInFile, byte[] buff, ref uint readlength);

    }

    public interface IDolphinInfoStringInterface
    {
        /// <summary>
        /// isDownloading is passed by ref, so the implementation can update the caller's flag while
        /// producing the string for the given stage and update type.
        /// </summary>
        string GetUpdateInfoString(IIPSMobile.IIPSMobileVersionCallBack.VERSIONSTAGE curVersionStage, UpdateType updatetype, ref bool isDownloading);

    }

    /// <summary>
    /// Being a struct, NewVersionInfo is copied by value into OnNoticeNewVersionInfo, and changes
    /// the handler makes to its copy do not flow back. needDownloadSize and totalDownloadSize are
    /// separate, so the bytes still missing can be smaller than the full update.
    /// </summary>
    public struct NewVersionInfo
    {
        public string versionStr;
        public ulong needDownloadSize;
        public ulong totalDownloadSize;
        public bool isForce;
        public UpdateType updateType;
        public string userDefineStr;
        public bool isCurrentNewest;
        public bool isAuditVersion;
        public bool isGrayVersion;
        public bool isNormalVersion;
        public bool canGrayUpdate;
        public bool canPreUpdate;
        public string fileInfoStr;
    }
}
