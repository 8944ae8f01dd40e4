/*
 * Plays an MP4 from StreamingAssets through the attached VideoPlayer into a screen-sized temporary
 * RenderTexture shown by a RawImage. It calls a one-shot callback when playback ends or is
 * stopped. StartPlay sets the URL and starts asynchronous preparation, and OnPrepareFinished
 * attaches the texture and starts playback. Update then restarts playback whenever the player is
 * prepared, not paused and not playing. Pause and Play toggle isPause, which is what keeps Update
 * from resuming a paused video.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// VideoPlayer组件外置组件，播放视频
/// </summary>
public class VideoPlayerExternal : MonoBehaviour
{
    public RawImage image;    
    AudioSource source;

    bool mute;

    Action finishCallback;

    string soundEvent;
    uint soundId;

	public VideoPlayer vPlayer;
    RenderTexture tempTexture;


    bool isPause;

    int mainCamCullingMask;

    string videoName;
    private bool isTitleMovie;

    void Awake()
    {
        vPlayer = GetComponent<VideoPlayer>();
        source = GetComponent<AudioSource>();

        // Sized to the screen at Awake time and released in OnDestroy; a later change of
        // resolution does not resize it.
        tempTexture = RenderTexture.GetTemporary(Screen.width, Screen.height, 0, RenderTextureFormat.ARGB32);
        vPlayer.targetTexture = tempTexture;
        Init();
    }


    void Init()
    {
        vPlayer.renderMode = VideoRenderMode.RenderTexture;
        vPlayer.source = VideoSource.Url;
        vPlayer.audioOutputMode = VideoAudioOutputMode.AudioSource;
        this.vPlayer.prepareCompleted += this.OnPrepareFinished;
        this.vPlayer.loopPointReached += this.OnLoopPointReached;

        mainCamCullingMask = 0;
    }

    public void StartPlay(string path, string sound, Action callback, bool isTitleMovie = false)
    {
        soundEvent = sound;
        soundId = 0;

        videoName = path;

        // Example: the path "intro" becomes "<streamingAssetsPath>/intro.mp4", so callers pass the
        // name without its extension.
        vPlayer.url = string.Format("{0}/{1}.mp4", Application.streamingAssetsPath, path);
        // When a separate sound event accompanies the video, the video's first embedded audio
        // track is disabled. Otherwise it is enabled.
        if (!String.IsNullOrEmpty(soundEvent))
        {
            vPlayer.EnableAudioTrack(0, false);
        }
        else
        {
            vPlayer.EnableAudioTrack(0, true);
        }

        Debug.LogFormat("[VideoPlayer Debug] video: {0} action: {1}", videoName, "Prepare");
        vPlayer.Prepare();
        this.isTitleMovie = isTitleMovie;

        finishCallback = callback;
    }

    public void Stop()
    {
        Debug.LogFormat("[VideoPlayer Debug] video: {0} action: {1}", videoName, "Stop");

        vPlayer.Stop();

        FinishPlay();
    }

    public void Pause()
    {
        Debug.LogFormat("[VideoPlayer Debug] video: {0} action: {1}", videoName, "Pause");
        vPlayer.Pause();
        isPause = true;
    }

    public void Play()
    {
        Debug.LogFormat("[VideoPlayer Debug] video: {0} action: {1}", videoName, "Play");
        vPlayer.Play();
        isPause = false;
    }

    public void Seek(long pos)
    {
        Debug.LogFormat("[VideoPlayer Debug] video: {0} action: {1} pos: {2}", videoName, "Seek", pos);
        vPlayer.frame = pos;
    }

    public void SeekRandom()
    {
        float random = UnityEngine.Random.value;
        // Picks a frame in proportion to a random fraction: 0.5 with 300 frames seeks to frame
        // 150.
        long frame = (long)(random * vPlayer.frameCount);
        Seek(frame);
    }


    void OnPrepareFinished(VideoPlayer player)
    {
        image.color = Color.white;
        image.texture = player.targetTexture;

        if(vPlayer == null)
        {
            return;
        }

        source.mute = false;

        Debug.LogFormat("[VideoPlayer Debug] video: {0} action: {1}", videoName, "Play");
        player.Play();
    }

    void OnLoopPointReached(VideoPlayer player)
    {
        // A looping player never finishes here, so its callback fires only through Stop.
        if (!player.isLooping)
        {
            FinishPlay();
        }
    }

    void FinishPlay()
    {
        if (!string.IsNullOrEmpty(soundEvent))
        {
            //解析声音中是否要播放停止事件
            string stopSoundEvent = soundEvent.Replace("Play", "Stop");
            if (stopSoundEvent.EndsWith("_m") || stopSoundEvent.EndsWith("_f"))
            {
                stopSoundEvent = stopSoundEvent.Substring(0, stopSoundEvent.Length - 2);
            }
            soundEvent = null;
        }

        // The callback is cleared before it runs, so it fires at most once even if it calls Stop
        // again. A Stop with no pending callback only clears soundEvent.
        var fCallback = finishCallback;
        finishCallback = null;
        if(fCallback != null)
        {
            fCallback();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Resumes playback in every frame where the player is prepared but not playing, unless
        // Pause has set isPause.
        if(vPlayer != null && vPlayer.isPrepared && !isPause && !vPlayer.isPlaying)
        {
            Debug.LogFormat("[VideoPlayer Debug] video: {0} action: {1}", videoName, "Play");
            vPlayer.Play();
        }
    }

    void OnDestroy()
    {
        RenderTexture.ReleaseTemporary(tempTexture);
        this.vPlayer.prepareCompleted -= this.OnPrepareFinished;
        mainCamCullingMask = 0;
    }

}
