/*
 * Plays one video through a VideoPlayer into a temporary RenderTexture shown on a RawImage, with
 * optional play, pause, replay, loading and progress controls. StartPlay resolves a local or http
 * path, stores a completion callback and prepares the player. Once prepared, the texture is shown
 * and the clip plays or pauses. The end of the clip, an error or Stop hands the callback out once.
 * After a non-looping local clip ends it is played again and paused near its first frame, so it
 * rests on the opening image. Update keeps playback going, drives that pause and fills the
 * progress bar, while focus loss pauses and focus return resumes.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using UnityEngine.Video;
using UnityEngine.UI;
using System;
using UnityEngine.Networking;

public class UIVideoPlayer_Slim : MonoBehaviour
{
    //以下为供外部设置或获取的部分

    public RawImage image;
    public Slider progressBar;
    public GameObject loading;
    public GameObject pausing;

    [Header("找不到视频时的提示")]
    public GameObject NoURLHint;
    

    public Button centerPlayBtn;

    public Button playBtn;
    public Button pauseBtn;
    public Button replayBtn;

    [Header("是否将视频尺寸设为当前RectTransform尺寸")]
    public bool FitRectTransformSize; //由于视频的特殊性，不能简单地使用RectTransform的锚点系统设置，所以用此值控制
    [Header("是否视频准备好之后立即播放")]
    public bool PlayWhenVideoReady = true;
    [Header("播放结束后是否跳回开头")]
    public bool JumpToBeginWhenFinish = true;
    /// <summary>
    /// Frame at which Update pauses a clip restarted by FinishPlay. -1 means no pending pause, and
    /// every Play call resets it to -1.
    /// </summary>
    int JumpToBeginFrame = -1;
    int BeginFrame = 1;
    bool JumpToBeginWhenFinishForSound = true;

    //以下为内部数据

    private AudioSource source;
    private bool mute;
    private Action finishCallback; //视频结束后的回调

    private VideoPlayer vPlayer;
    private RenderTexture tempTexture;

    private bool isLoading; //加载中
    public bool IsLoading
    {
        get
        {
            return isLoading;
        }
    }
    #region pause
    private bool m_isPause; //暂停状态
    /// <summary>
    /// Records on focus loss whether the clip was playing, so focus return resumes only what focus
    /// loss paused.
    /// </summary>
    private bool pausedOnFocusLost; //失去焦点时正在播放
    /// <summary>
    /// The setter toggles the pause, play, centre play and pausing objects, which show only when a
    /// URL is set. It therefore needs vPlayer from Awake.
    /// </summary>
    private bool isPause
    {
        get
        {
            return m_isPause;
        }

        set
        {
            m_isPause = value;
            bool hasURL = !string.IsNullOrEmpty(vPlayer.url);
            if (pauseBtn != null)
                pauseBtn.gameObject.SetActive(!value && hasURL);
            if (playBtn != null)
                playBtn.gameObject.SetActive(value && hasURL);
            if(centerPlayBtn != null)
                centerPlayBtn.gameObject.SetActive(value && hasURL);
            if (pausing != null)
                pausing.SetActive(value && hasURL);
        }

    }
    #endregion
    string shortName = string.Empty;
    private int mainCamCullingMask;
    private void Awake()
    {
        vPlayer = GetComponent<VideoPlayer>();
        source = GetComponent<AudioSource>();
        if (loading != null)
            loading.SetActive(false);
        if (pauseBtn != null)
        {
            pauseBtn.onClick.AddListener(() => { Pause(); });
            pauseBtn.gameObject.SetActive(false);
        }
        if (playBtn != null)
        {
            playBtn.onClick.AddListener(() => { Play(); });
            playBtn.gameObject.SetActive(true);
        }
        if (centerPlayBtn != null)
        {
            centerPlayBtn.onClick.AddListener(() => { Play(); });
            centerPlayBtn.gameObject.SetActive(true);
        }
        if (replayBtn != null)
        {
            replayBtn.onClick.AddListener(() => { Play(); replayBtn.gameObject.SetActive(false); });
            replayBtn.gameObject.SetActive(false);        
        }
        if (progressBar != null)
        {
            progressBar.value = 0;
        }

        // The texture matches the screen unless FitRectTransformSize is on and the rect's
        // sizeDelta is positive on both axes; otherwise it falls back to the screen size.
        int texWidth = Screen.width;
        int texHeight = Screen.height;
        if (FitRectTransformSize)
        {
            RectTransform sizeTrans = GetComponent<RectTransform>();
            int width = (int)sizeTrans.sizeDelta.x;
            int height = (int)sizeTrans.sizeDelta.y;
            if (width > 0 && height > 0)
            {
                texWidth = width;
                texHeight = height;
            }
        }

        // Taken from Unity's temporary pool and given back in OnDestroy with ReleaseTemporary.
        tempTexture = RenderTexture.GetTemporary(texWidth, texHeight, 0, RenderTextureFormat.ARGB32);
        vPlayer.targetTexture = tempTexture;
        Init();
    }

    void Start()
    {
    }

    void Init()
    {
        vPlayer.renderMode = VideoRenderMode.RenderTexture;

        vPlayer.source = VideoSource.Url;
        
        vPlayer.audioOutputMode = VideoAudioOutputMode.AudioSource;

        // These handlers carry the playback flow: preparing ends in OnPrepareFinished, and both an
        // error and the end of the clip hand out the stored callback.
        vPlayer.prepareCompleted += OnPrepareFinished;
        vPlayer.errorReceived += OnErrorReceived;
        vPlayer.loopPointReached += OnLoopPointReached;

        mainCamCullingMask = 0;

    }

    public bool NeedAdjustRatio { get; set; }

    public void StartPlay(string path, string sound, Action callback)
    {
        shortName = path;
        if (shortName.EndsWith(".mp4"))
        {
            shortName = shortName.Substring(0, shortName.Length - ".mp4".Length);
        }
        string PullURL = GetFileUrl(path);
        // With no playable file the hint is shown, every play control is hidden and the callback
        // runs at once, because no player event will follow.
        if (string.IsNullOrEmpty(PullURL))
        {
            if (NoURLHint != null)
            {
                NoURLHint.SetActive(true);
            }
            if (playBtn != null)
            {
                playBtn.gameObject.SetActive(false);
            }
            if (centerPlayBtn != null)
            {
                centerPlayBtn.gameObject.SetActive(false);
            }
            if (replayBtn != null)
            {
                replayBtn.gameObject.SetActive(false);
            }
            if (callback != null)
            {
                callback();
            }
            return;
        }

        if (NoURLHint != null)
        {
            NoURLHint.SetActive(false);
        }
        vPlayer.url = PullURL;
        // Kept until FinishPlay or OnErrorReceived takes it.
        finishCallback = callback;
        if (replayBtn != null && replayBtn.gameObject.activeSelf)
        {
            replayBtn.gameObject.SetActive(false);
        }
        Prepare();
    }

    IEnumerator GetFileSize(string url, Action<long> callback)
    {
        UnityWebRequest uwr = UnityWebRequest.Head(url);
        yield return uwr.Send();

        string size = uwr.GetResponseHeader("Content-Length");

        if (uwr.isError)
        {
            Debug.LogFormat("Error While Getting Length: {0}", uwr.error);
            if (callback != null)
            {
                callback(-1);
            }
        }
        else
        {
            if (callback != null)
            {
                callback(Convert.ToInt64(size));
            }
        }
    }

    void Prepare()
    {
        vPlayer.Prepare();
        isLoading = true;
        if (loading != null)
        {
            loading.SetActive(true);
            isPause = false;
        }
    }
    public static string GetFileUrl(string path)
    {
        string fileUrl = null;
        string local = null;
        // Anything starting with http, https included, is streamed as given. Other paths get .mp4
        // appended and are looked up under persistentDataPath, in AssetBundles first and then
        // AssetBundles2; null means neither folder holds the file.
        if (!path.StartsWith("http"))
        {
            if (!path.EndsWith(".mp4"))
                path += ".mp4";

            local = Application.persistentDataPath + "/AssetBundles/artdata/Movie/" + path;
            if (File.Exists(local))
                fileUrl = local;

            if (fileUrl == null)
            {
                local = Application.persistentDataPath + "/AssetBundles2/artdata/Movie/" + path;
                if (File.Exists(local))
                    fileUrl = local;
            }
        }
        else
        {
            fileUrl = path;
        }
        return fileUrl;
    }

    public static string PathForPuffer(string path)
    {
        // Example: intro and intro.mp4 both give ArtData/Movie/intro.mp4.
        return path.EndsWith(".mp4") ? string.Format("ArtData/Movie/{0}", path) : string.Format("ArtData/Movie/{0}.mp4", path);
    }

    public void Stop()
    {
        vPlayer.Stop();
        // Stop also finishes the clip, so a pending callback runs and the controls switch to
        // paused.
        FinishPlay(true);
    }

    public void Pause()
    {
        vPlayer.Pause();
        isPause = true;
    }

    public void Play()
    {
        Debug.LogErrorFormat("[NOT ERROR] {0} Play frame:{1} JumpToBeginFrame:{2} ",Time.frameCount, vPlayer.frame, JumpToBeginFrame);
        vPlayer.Play();
        isPause = false;
        // Clearing the pending frame stops Update from pausing a manual play after a restart.
        JumpToBeginFrame = -1;
    }

    public void SetAspectRatio(VideoAspectRatio ar)
    {
        vPlayer.aspectRatio = ar;
    }



    void OnPrepareFinished(VideoPlayer player)
    {
        // White keeps the RawImage from tinting the video.
        image.color = Color.white;
        image.texture = player.targetTexture;
        isLoading = false;
        if (loading != null)
            loading.SetActive(false);

        if (PlayWhenVideoReady)
        {
            Play();
        }
        else
        {
            Pause();
        }
    }

    void OnErrorReceived(VideoPlayer player, string msg)
    {
        isLoading = false;
        if (loading != null)
            loading.SetActive(false);

        // The callback is cleared before it runs, so it fires once even if it starts another clip
        // or a later event arrives.
        Action cacheCallback = finishCallback;
        finishCallback = null;
        if (cacheCallback != null)
            cacheCallback();
    }

    void OnLoopPointReached(VideoPlayer player)
    {
        FinishPlay(false);
    }

    private void FinishPlay(bool isStopBG)
    {
        // Looping clips skip the replay button and the restart.
        if (vPlayer.isLooping == false)
        {
            if (replayBtn != null)
                replayBtn.gameObject.SetActive(true);
            if (JumpToBeginWhenFinish)
            {
                //回头
                if (!vPlayer.url.StartsWith("http"))
                {
                    vPlayer.Play();
                    JumpToBeginFrame = BeginFrame;
                }
            }
        }
        Action cacheCallback = finishCallback;
        finishCallback = null;
        if (cacheCallback != null)
            cacheCallback();

        // Set last, so the controls show as paused after the callback has run.
        isPause = true;
    }

    void Update()
    {
        // frameCount is zero until a clip is prepared, so nothing below runs before that.
        if (vPlayer == null || vPlayer.frameCount == 0)
            return;
        // Resumes a prepared clip that stopped without being paused, as long as PlayWhenVideoReady
        // is on.
        if (vPlayer.isPrepared && !isPause && !vPlayer.isPlaying && PlayWhenVideoReady)
        {
            vPlayer.Play();
        }

        if (JumpToBeginFrame > 0 && vPlayer.frame >= JumpToBeginFrame)
        {
            // The pause applies when the clip is long (half of it over 18000 frames) or the
            // current frame lies in its first half, meaning the restart really went back. Example:
            // 3000 frames give mid 1500. Frame 1 is below that, so the clip pauses; a frame still
            // reading 2999 does not.
            long mid = (long)vPlayer.frameCount / 2;
            if (mid > 18000/*10min*/ || vPlayer.frame < mid)
            {
                Debug.LogErrorFormat("[NOT ERROR] {0} AutoPause cur:{1} mid:{2} total:{3} JumpToBeginFrame:{4} ", Time.frameCount, vPlayer.frame, mid, vPlayer.frameCount, JumpToBeginFrame);
                Pause();
                JumpToBeginFrame = -1;
            }
            else
            {
                Debug.LogErrorFormat("[NOT ERROR] {0} DontPause cur:{1} mid:{2} total:{3} JumpToBeginFrame:{4} ", Time.frameCount, vPlayer.frame, mid, vPlayer.frameCount, JumpToBeginFrame);
            }
        }

        if (progressBar!=null)
        {        
            ulong framecount= vPlayer.frameCount;
            float progress = 0;
            if (framecount==0)
            {
                progress = 0;
            }
            else
            {
                // Example: frame 750 of 3000 gives 0.25; the result is clamped to 0..1.
                progress = (float)vPlayer.frame / framecount;
            }
            progress = Mathf.Clamp01(progress);
            progressBar.value = progress;
        }

        //播放进度
        float curSecond = vPlayer.frame / vPlayer.frameRate;//videoplayer.time,frame不准，会跳过,第一帧0.008(0.0083)
        float endSecond = vPlayer.frameCount / vPlayer.frameRate;
        float leftSecond = endSecond - curSecond;
    }

    string timeToString(int time)
    {
        int min = time / 60;
        int sec = time % 60;
        return string.Format("{0:00}:{1:00}", min, sec);
    }

    void OnDestroy()
    {
        // Stopping first fires any pending callback before the texture is released.
        Stop();
        RenderTexture.ReleaseTemporary(tempTexture);
        vPlayer.prepareCompleted -= OnPrepareFinished;
        mainCamCullingMask = 0;
    }

    void OnApplicationFocus(bool focus)
    {
        // Focus handling applies only when clips start playing on their own.
        if (!PlayWhenVideoReady)
            return;

        if (focus)
        {
            if (pausedOnFocusLost)
                Play();
        }
        else
        {
            pausedOnFocusLost = !isPause;
            Pause();
        }
    }
}
