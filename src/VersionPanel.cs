/*
 * Drives the updater screen. On Awake it wires child UI found by fixed names, registers itself
 * with the UpdateManager singleton and starts the update. Each frame it then copies progress text,
 * version text and fill amount from UpdateGlobalVariables into its widgets. The update work
 * communicates with this panel only through those shared static fields, including needRestart,
 * which the panel turns into a visible retry button. It also picks a time-of-day background when
 * loading ends and plays preview videos in an overlay panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class VersionPanel : MonoBehaviour
{
    public const string FIRST_EXTRACT_VERSION = "first_extract_version";
    public const string RES_VERSION = "res_version";
    private const string LOGTAG = "[Update]";

    public string sceneNameOnFinish = "Scenes/UIFrontEnd";

    public Alert alertPanel;
    public Confirm confirmPanel;
    public Confirm updatePanel;
    public Confirm selfUpdatePanel;
    public SelectPanel xversionQSGamePanel;

    public Text progressLabel;
    private Image progressImage;

    private Text statusLabel, versionLabel;
    private Image progressSlider;

    private GameObject loadingScreen;
    private GameObject PreviewVideoPanel;
    private UIVideoPlayer_Slim videoPlayerPrv;

    public Button skipBtnPrv;
    public Button playVideoBtn1;
    public Button playVideoBtn2;
    public Button playVideoBtn3;
    public Button playVideoBtn4;

    private Button retryBtn;

    private bool isFirstTime;

    private static int delayTimes = 0;

    private bool hasVideoInit;

    private void Awake()
    {
        LogUtils.LogNormalEvent("[VersionPanel] awake : " + Time.realtimeSinceStartup);
        // transform.Find returns null for a missing child, so these lookups throw if the hierarchy
        // lacks one of these names. The dialog panels further down are optional and are checked
        // before use.
        statusLabel = transform.Find("UpdateInfo").GetComponent<Text>();
        versionLabel = transform.Find("VersionInfo").GetComponent<Text>();
        progressSlider = transform.Find("Loading").GetComponent<Image>();

        retryBtn = transform.Find("RetryBtn").GetComponent<Button>();
        Singleton<UpdateManager>.Instance.VersionPanel = this;
        retryBtn.onClick.AddListener(() =>
        {
            LogUtils.LogNormalEvent("Update Retry");
            // Clears the cancel flag and hides the button before the update starts again, so a
            // later needRestart can show the button anew.
            UpdateGlobalVariables.isCancelled = false;
            retryBtn.gameObject.SetActive(false);
            Singleton<UpdateManager>.Instance.StartUpdate();
        });
        retryBtn.gameObject.SetActive(false);
        Button recoverBtn = transform.Find("RecoverBtn").GetComponent<Button>();
        recoverBtn.onClick.AddListener(() =>
        {
            // Only confirmation acts: it saves the restore tag and quits, leaving the repair to
            // the next launch. Cancelling passes no action.
            confirmPanel.Show("Sửa chữa client", "Xác nhận sửa chữa? Xác nhận xong sẽ thoát khỏi trò chơi và thực hiện quy trình sửa chữa khi bạn mở lại", () =>
            {
                UpdateManager.SaveRestoreTag(true);
                Application.Quit();
            }, null, "Xác nhận", "Hủy bỏ");
        });
        recoverBtn.gameObject.SetActive(true);

        loadingScreen = transform.Find("LoadingScreen").gameObject;
        PreviewVideoPanel = transform.Find("PreviewVideoPanel").gameObject;
        videoPlayerPrv = transform.Find("PreviewVideoPanel/videoPlayerPrv").GetComponent<UIVideoPlayer_Slim>();
        // skipBtnPrv is overwritten from the hierarchy here, so an Inspector assignment has no
        // effect. Start hooks the button's click after this assignment has run.
        skipBtnPrv = transform.Find("PreviewVideoPanel/skipBtnPrv").GetComponent<Button>();
        PreviewVideoPanel.SetActive(false);

        playVideoBtn1 = transform.Find("PreVideo/playVideoBtn1").GetComponent<Button>();
        playVideoBtn1.onClick.AddListener(() =>
        {
            StartPlayVideo(1);
        });
        playVideoBtn2 = transform.Find("PreVideo/playVideoBtn2").GetComponent<Button>();
        playVideoBtn2.onClick.AddListener(() =>
        {
            StartPlayVideo(2);
        });
        playVideoBtn3 = transform.Find("PreVideo/playVideoBtn3").GetComponent<Button>();
        playVideoBtn3.onClick.AddListener(() =>
        {
            StartPlayVideo(3);
        });

        playVideoBtn4 = transform.Find("PreVideo/playVideoBtn4").GetComponent<Button>();
        playVideoBtn4.onClick.AddListener(() =>
        {
            StartPlayVideo(4);
        });
        

        var panel = transform.Find("AlertPanel");
        if (panel)
            alertPanel = panel.GetComponent<Alert>();
        panel = transform.Find("ConfirmPanel");
        if (panel)
            confirmPanel = panel.GetComponent<Confirm>();
        panel = transform.Find("UpdatePanel");
        if (panel)
            updatePanel = panel.GetComponent<Confirm>();
        panel = transform.Find("SelfUpdatePanel");
        if (panel)
            selfUpdatePanel = panel.GetComponent<Confirm>();
        panel = transform.Find("XVersionQSGamePanel");
        if (panel)
            xversionQSGamePanel = panel.GetComponent<SelectPanel>();
        statusLabel.enabled = true;
        versionLabel.enabled = true;
        progressSlider.enabled = true;

        // Static fields outlive the instance, so this counter is reset each time a panel wakes.
        delayTimes = 0;
        StartUpdate();
    }

    /// <summary>
    /// hasVideoInit makes the background selection run only on the first call that finds
    /// loadingScreen. Later calls only hide the loading screen again.
    /// </summary>
    public void HideLoading()
    {
        if (loadingScreen)
        {
            loadingScreen.SetActive(false);

            if (!hasVideoInit)
            {
                hasVideoInit = true;

                int chapterIdx = 1;
                // The local hour picks the background: hours 7 to 15 give 1, 16 to 19 give 2, and
                // all other hours give 3. For example, 18:30 gives 2 and 02:00 gives 3.
                int hourNow = System.DateTime.Now.Hour;
                if (hourNow >= 7 && hourNow < 16)
                {
                    chapterIdx = 1;
                }
                else if (hourNow >= 16 && hourNow < 20)
                {
                    chapterIdx = 2;
                }
                else
                {
                    chapterIdx = 3;
                }

                for (int i = 1; i <= 3; i++)
                {
                    // Expects siblings BgMain01 to BgMain03 under the parent; exactly one of them
                    // is left active.
                    Transform trans = transform.parent.Find("BgMain0" + i);
                    trans.gameObject.SetActive(i == chapterIdx);
                }
            }
        }
    }

    public void UpdateVersionTexts()
    {
    }

    public void UpdateProgress()
    {
        statusLabel.text = UpdateGlobalVariables.text;
        versionLabel.text = UpdateGlobalVariables.versionText;
        progressSlider.fillAmount = UpdateGlobalVariables.amount;
    }

    public void UpdateBG()
    {
    }

    public static void StartUpdate()
    {
        Singleton<UpdateManager>.Instance.StartUpdate();
    }

    private void Update()
    {
        UpdateVersionTexts();
        // needRestart is consumed once. The text and fill are reset before UpdateProgress copies
        // them, so the cleared values show in the same frame as the retry button.
        if (UpdateGlobalVariables.needRestart)
        {
            retryBtn.gameObject.SetActive(true);
            UpdateGlobalVariables.needRestart = false;
            UpdateGlobalVariables.text = string.Empty;
            UpdateGlobalVariables.amount = 0;
        }
        UpdateProgress();

        // The timer system is ticked once per frame from this panel's Update.
        QSTimerSystem.Instance.Update();
    }

    private void OnDestroy()
    {
        retryBtn.onClick.RemoveAllListeners();
        skipBtnPrv.onClick.RemoveAllListeners();
    }

    void Start()
    {
        // Stops the player first, then hides the overlay through the same handler that the
        // completion callback uses.
        skipBtnPrv.onClick.AddListener(() =>
        {
            videoPlayerPrv.Stop();
            onSkipBtnClicked();
        });
    }

    /// <summary>
    /// Indices 1 to 4 pick the matching chapter source, and any other value falls back to the
    /// first. The overlay is shown before playback starts, and the completion callback hides it
    /// again.
    /// </summary>
    void StartPlayVideo(int idx)
    {
        PreviewVideoPanel.SetActive(true);

        var url = string.Empty;
        if (idx == 1)
        {
            url = "https://video.example/startvideo/Chapter1.mp4";
        }
        else if (idx == 2)
        {
            url = "https://video.example/startvideo/Chapter2.mp4";
        }
        else if (idx == 3)
        {
            url = "https://video.example/startvideo/Chapter3.mp4";
        }
        else if (idx == 4)
        {
            url = "https://video.example/startvideo/Chapter4.mp4";
        }
        else
        {
            url = "https://video.example/startvideo/Chapter1.mp4";
        }

        UnityEngine.Debug.LogErrorFormat("[VerInfoPanel] StartPlay, url : {0}", url);
        videoPlayerPrv.StartPlay(url, null, () =>
        {
            onSkipBtnClicked();
        });
    }

    void onSkipBtnClicked()
    {
        PreviewVideoPanel.SetActive(false);
    }
}
