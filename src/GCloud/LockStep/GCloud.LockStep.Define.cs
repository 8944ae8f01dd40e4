/*
 * Declares the flags, codes, states and event delegates of a lockstep frame-sync client. Broadcast
 * and input flags are bit sets combined with bitwise OR. Error codes report login and session
 * outcomes, and LockStepStatus follows the login lifecycle while LockStepState follows the
 * in-match connection. The delegates deliver received frames, frame counts and results.
 */
using System;

namespace GCloud.LockStep {
    public delegate void BroadcastEventHandler(FrameCollection frames);

    /// <summary>
    /// The bits used are 0, 1, 4, 5 and 6 (values 1, 2, 16, 32, 64), leaving bits 2 and 3 free. For
    /// example, Subscribe | DuplicateUpstream is 1 + 16 = 17, and a test like (flags &amp;
    /// DownstreamReliable) != 0 checks bit 6.
    /// </summary>
    [Flags]
    public enum LockStepBroadcastFlag {
        None = 0,
        Subscribe = 1 << 0,
        GameServerOnly = 1 << 1,
        /// <summary>接收上行转发结果</summary>
        DuplicateUpstream = 1 << 4,
        /// <summary>接收转发结果</summary>
        DuplicateDownstream = 1 << 5,
        /// <summary>可靠下行数据</summary>
        DownstreamReliable = 1 << 6,
    }

    /// <summary>
    /// Success is the only zero value, and values 1 to 14 are fixed.
    /// </summary>
    public enum LockStepErrorCode {
        Success = 0,
        /// <summary>无法连接服务器</summary>
        ConnectFailed = 1,
        /// <summary>网络异常</summary>
        NetowrkException = 2,
        /// <summary>超时</summary>
        Timeout = 3,
        /// <summary>未知错误</summary>
        Unknown = 4,
        /// <summary>会话结束</summary>
        SessionStop = 5,
        /// <summary>服务器满人</summary>
        ServerFull = 6,
        /// <summary>需要排队</summary>
        StayInQueue = 7,
        /// <summary>房间不存在</summary>
        RoomNotFound = 8,
        /// <summary>用户不存在</summary>
        UserNotFound = 9,
        /// <summary>认证失败</summary>
        AuthFailed = 10,
        /// <summary>上次退出未成功</summary>
        LogoutNotFinished = 11,
        /// <summary>lock step未初始化</summary>
        Uninitialized = 12,
        /// <summary>上次登录未成功</summary>
        LastLoginNotFinished = 13,
        /// <summary>已经登录过</summary>
        AlreadyLogged = 14,

        /// <summary>业务错误大于这个数</summary>
        BusinessError = 100,
    }

    /// <summary>
    /// Subscribe (1) and DuplicateUpstream (16) use the same bit values as in
    /// LockStepBroadcastFlag, so these two bits keep their numbers between the two enums.
    /// </summary>
    [Flags]
    public enum LockStepInputFlag {
        None = 0,
        /// <summary>是则接收广播消息，否则只发不收</summary>
        Subscribe = 1 << 0,

        /// <summary>接收自己消息转发的返回结果</summary>
        DuplicateUpstream = 1 << 4,
    }

    /// <summary>
    /// UpdateAll is 1 | 2 = 3. Testing (option &amp; UpdateLoop) != 0 is therefore true for both
    /// UpdateLoop and UpdateAll.
    /// </summary>
    [Flags]
    public enum LockStepManualUpdateOption {
        NotSet          = 0,
        UpdateCallback  = 1 << 0,
        UpdateLoop      = 1 << 1,
        UpdateAll       = UpdateCallback | UpdateLoop,
    }

    /// <summary>
    /// Values are implicit 0 to 4 in declaration order, so Fighting is the default of an unset
    /// field.
    /// </summary>
    public enum LockStepState {
        Fighting,
        Reconnecting,
        Reconnected,
        StayInQueue,
        Error,
    }

    public enum LockStepStatus {
        /// <summary>表示没初始化</summary>
        Uninitialized,
        /// <summary>表示闲置，不做任何操作</summary>
        Idle,
        /// <summary>表示正在登录</summary>
        Logining,
        /// <summary>表示已经登录</summary>
        Logined,
        /// <summary>表示正在登出</summary>
        Logouting,
    }

    public delegate void LoginEventHandler(LockStepResult result);

    public delegate void LogoutEventHandler(LockStepResult result);

    public delegate void ReadyEventHandler(LockStepResult result);

    /// <summary>
    /// The handler receives only a count of frames, not the frames themselves, which arrive through
    /// BroadcastEventHandler as a FrameCollection.
    /// </summary>
    public delegate void RecvedFrameEventHandler(int numberOfReceivedFrames);

    /// <summary>
    /// Only bit 0 is defined, so PlayerStatus is 1, and a value of 0 means no relay data flags are
    /// set.
    /// </summary>
    [Flags]
    public enum RelayDataFlag {
        PlayerStatus = 1 << 0,
    }

    public delegate void StateChangedEventHandler(LockStepState state, LockStepResult result);
}
