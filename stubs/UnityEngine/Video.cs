/*
 * Stand-in for the Unity engine, not Unity's code: a video player that decodes nothing. A prepared
 * clip (a URL, or a local file that exists) plays a fixed two seconds, a frame each frame; a local
 * file that doesn't exist raises errorReceived.
 */
using System.IO;

namespace UnityEngine.Video
{
    public enum VideoSource
    {
        VideoClip = 0,
        Url = 1,
    }

    public enum VideoRenderMode
    {
        CameraFarPlane = 0,
        CameraNearPlane = 1,
        RenderTexture = 2,
        MaterialOverride = 3,
        APIOnly = 4,
    }

    public enum VideoAudioOutputMode
    {
        None = 0,
        AudioSource = 1,
        Direct = 2,
        APIOnly = 3,
    }

    public enum VideoAspectRatio
    {
        NoScaling = 0,
        FitVertically = 1,
        FitHorizontally = 2,
        FitInside = 3,
        FitOutside = 4,
        Stretch = 5,
    }

    public sealed class VideoPlayer : Behaviour
    {
        const ulong ClipFrames = 120;
        bool preparing;

        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        public event EventHandler prepareCompleted;
        public event EventHandler loopPointReached;
        public event ErrorEventHandler errorReceived;

        public string url { get; set; }
        public VideoSource source { get; set; }
        public VideoRenderMode renderMode { get; set; }
        public VideoAudioOutputMode audioOutputMode { get; set; }
        public VideoAspectRatio aspectRatio { get; set; }
        public RenderTexture targetTexture { get; set; }
        public bool isLooping { get; set; }
        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }
        public long frame { get; set; }
        public ulong frameCount { get; private set; }
        public float frameRate { get; private set; }

        /// <summary>
        /// Nothing happens here, unlike Unity, which turns the track's audio on or off.
        /// </summary>
        public void EnableAudioTrack(ushort trackIndex, bool enabled)
        {
        }

        public void Prepare()
        {
            // Only url counts here: with no url nothing prepares or plays, whatever source says,
            // unlike Unity, which plays the assigned clip when source is VideoClip.
            preparing = !string.IsNullOrEmpty(url);
        }

        public void Play()
        {
            if (!isPrepared) Prepare();
            if (frame >= (long)frameCount) frame = 0;
            isPlaying = !string.IsNullOrEmpty(url);
        }

        public void Pause()
        {
            isPlaying = false;
        }

        public void Stop()
        {
            isPlaying = isPrepared = preparing = false;
            frame = 0;
        }

        /// <summary>
        /// Preparation always ends in the first Update after Prepare here, unlike Unity, where it
        /// takes as long as opening the video takes.
        /// </summary>
        void Update()
        {
            if (preparing)
            {
                preparing = false;
                if (!url.Contains("://") && !File.Exists(url))
                {
                    isPlaying = false;
                    if (errorReceived != null) errorReceived(this, "Cannot read file " + url);
                    return;
                }
                isPrepared = true;
                frameCount = ClipFrames;
                frameRate = 60;
                if (prepareCompleted != null) prepareCompleted(this);
            }
            else if (isPrepared && isPlaying && ++frame >= (long)frameCount)
            {
                if (isLooping) frame = 0; else isPlaying = false;
                if (loopPointReached != null) loopPointReached(this);
            }
        }
    }
}
