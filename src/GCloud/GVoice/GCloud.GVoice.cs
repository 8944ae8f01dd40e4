/*
 * Defines the numeric codes and small interop types the voice chat layer exchanges. CompleteCode
 * values report how an asynchronous operation ended, and ErrorNo values are returned by calls.
 * Both enums group their values in blocks of 4096, with each family starting at a multiple of 4096
 * plus one. The remaining enums select device, language, role and translation modes. RoomMembers
 * is a fixed-layout record whose shape must match the native side byte for byte.
 */
namespace GCloud.GVoice {
    /// <summary>
    /// Families start at k×4096+1. For example, 8193 is 2×4096+1 and opens the room join results,
    /// 12289 is 3×4096+1 and opens the message key results, and 49153 is 12×4096+1 and opens the
    /// real-time translation results. Integer division by 4096 therefore yields the family number.
    /// </summary>
    public enum CompleteCode : int {
        NetErr = 4097,
        Unknown = 4098,
        JoinRoomSucc = 8193,
        JoinRoomTimeout = 8194,
        JoinRoomSVRErr = 8195,
        JoinRoomUnknown = 8196,
        JoinRoomRetryFail = 8197,
        QuitRoomSucc = 8198,
        RoomOffline = 8199,
        RoleSucc = 8200,
        RoleTimeout = 8201,
        RoleMaxAnchor = 8208,
        RoleNoChange = 8209,
        RoleSvrErr = 8210,
        MessageKeyAppliedSucc = 12289,
        MessageKeyAppliedTimeout = 12290,
        MessageKeyAppliedSVRErr = 12291,
        MessageKeyAppliedUnknown = 12292,
        UploadRecordDone = 12293,
        UploadRecordError = 12294,
        DownloadRecordDone = 12295,
        DownloadRecordError = 12296,
        PlayFileDone = 12297,
        STTSucc = 16385,
        STTTimeout = 16386,
        STTAPIErr = 16387,
        RSTTSucc = 20481,
        RSTTTimeout = 20482,
        RSTTAPIErr = 20483,
        RSTTRetry = 20484,
        ReportSucc = 24577,
        DataError = 24578,
        Punished = 24579,
        NotPunished = 24580,
        KeyDeleted = 24581,
        SaveDataSucc = 28673,
        RoomMemberInRoom = 32769,
        RoomMemberOutRoom = 32770,
        UploadReportInfoErr = 36865,
        UploadReportInfoTimeout = 36866,
        StSucc = 40961,
        StHttpErr = 40962,
        StServerErr = 40963,
        StInvalidJson = 40964,
        RtTranslateSucc = 49153,
        RtTranslateServerErr = 49154,
    }

    /// <summary>
    /// Values are implicit (0, 1, 2) and follow declaration order, so inserting a member in the
    /// middle changes the number that every later member carries.
    /// </summary>
    public enum DeviceState {
        Unconnected,
        WriteHeadsetConnected,
        BluetoothConnected,
    }

    /// <summary>
    /// Succ is the only zero value. The other codes use the same 4096 blocks as CompleteCode, so
    /// the two enums overlap numerically: 4097 is both ParamNULL here and NetErr there. A raw int
    /// must be read against the right enum.
    /// </summary>
    public enum ErrorNo : int {
        Succ = 0,
        ParamNULL = 4097,
        NeedSetAppInfo = 4098,
        InitErr = 4099,
        RecordingErr = 4100,
        PollBuffErr = 4101,
        ModeStateErr = 4102,
        ParamInvalid = 4103,
        OpenFileErr = 4104,
        NeedInit = 4105,
        EngineErr = 4106,
        PollMsgParseErr = 4107,
        PollMsgNo = 4108,
        RealtimeStateErr = 8193,
        JoinErr = 8194,
        QuitRoomNameErr = 8195,
        OpenMicNotAnchorErr = 8196,
        CreateRoomErr = 8197,
        NoRoom = 8198,
        QuitRoomErr = 8199,
        AlreadyInTheRoom = 8200,
        AuthKeyErr = 12289,
        PathAccessErr = 12290,
        PermissionMicErr = 12291,
        NeedAuthKey = 12292,
        UploadErr = 12293,
        HttpBusy = 12294,
        DownloadErr = 12295,
        SpeakerErr = 12296,
        TVEPlaySoundErr = 12297,
        Authing = 12298,
        Limit = 12299,
        NothingToReport = 12300,
        InternalTVEErr = 20481,
        InternalVisitErr = 20482,
        InternalUsed = 20483,
        BadServer = 24577,
        STTing = 28673,
        ChangeRole = 32769,
        ChangingRole = 32770,
        NotInRoom = 32771,
        Coordinate = 36865,
        SmallRoomName = 36866,
        CoordinateRoomNameErr = 36867,
        SaveDataDownloading = 40961,
        SaveDataIndexNotFound = 40962,
    }

    public enum Language : int {
        China = 0,
        Korean = 1,
        English = 2,
        Japanese = 3,
    }

    /// <summary>
    /// Values start at 1, so a zero-initialised MemberRole matches neither Anchor nor Audience.
    /// </summary>
    public enum MemberRole : int {
        Anchor = 1,
        Audience = 2,
    }

    /// <summary>
    /// Sequential layout with Pack = 1 leaves no padding. The 4-byte memberid is followed directly
    /// by the inline string buffer, so field order and sizes must match the native record exactly.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    public struct RoomMembers {
        public int memberid;
        /// <summary>
        /// ByValTStr with SizeConst = 128 marshals openid as a fixed 128-character inline buffer.
        /// Marshaling truncates longer strings to fit, keeping room for the terminator.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 128)]
        public string openid;
    }
    
    /// <summary>
    /// The numeric values 0 to 2 are what cross the boundary, so the member order must stay as it
    /// is.
    /// </summary>
    public enum SpeechTranslateType {
        SPEECH_TRANSLATE_STST = 0,
        SPEECH_TRANSLATE_STTT = 1,
        SPEECH_TRANSLATE_STTS = 2,
    }
}
