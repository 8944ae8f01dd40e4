/*
 * The launcher's example host: it does Unity's part and no more. It lays out the launcher's scene
 * objects inactive, activates them (which awakes them, as loading a scene does), then runs frames
 * at about 60 a second until Application.Quit is called. Each line typed on standard input is
 * "click <path of a button>" or "resize <width> <height>". Each change of what is on screen is
 * printed with its path below the scene's root: "shown <path>", "hidden <path>", or
 * "text <path>: <content>" (a line break in the content printed as \n).
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// Plays the engine's part for the launcher scene: it builds the object tree, feeds typed commands
/// in between frames, and prints what changed after each frame.
/// </summary>
static class Program
{
    /// <summary>
    /// Holds the last state noted for each key, so Note prints only changes. A visibility key is
    /// the object's path and a text key is that path plus ':', so one object can hold both, for
    /// example "VersionPanel/UpdateInfo" and "VersionPanel/UpdateInfo:".
    /// </summary>
    static readonly Dictionary<string, string> onScreen = new Dictionary<string, string>();

    static void Main()
    {
        // Sets UTF-8 output with the byte-order-mark flag off, so text in any script prints as
        // UTF-8 with no mark written ahead of it.
        Console.OutputEncoding = new UTF8Encoding(false);
        GameObject root = new GameObject("Launcher");
        // The root stays inactive while LayOut adds components and assigns their fields. No Awake
        // can run before every object exists and every field set in LayOut is in place.
        root.SetActive(false);
        LayOut(root);
        // This silent first look records the laid-out state, so the first printed lines are only
        // what changed once the launcher runs.
        Look(root.transform, string.Empty, false);

        ConcurrentQueue<string> typed = new ConcurrentQueue<string>();
        // Console.ReadLine blocks, so input is read on its own thread and handed over through the
        // concurrent queue. As a background thread it does not keep the process alive after the
        // frame loop ends. At end of input ReadLine gives null and the thread stops while frames
        // go on.
        new Thread(() =>
        {
            for (string line; (line = Console.ReadLine()) != null; ) typed.Enqueue(line);
        }) { IsBackground = true }.Start();

        root.SetActive(true);
        Stopwatch clock = Stopwatch.StartNew();
        for (long frame = 1; !Host.QuitCalled; frame++)
        {
            // Every command typed since the last frame runs before it, so whatever a click changes
            // shows up in this frame's look.
            for (string line; typed.TryDequeue(out line); ) Command(root, line);
            Host.RunFrame();
            Look(root.transform, string.Empty, true);
            // Frames are paced against the start, not the last frame. Frame 3 is due at 3 * 1000 /
            // 60 = 50 ms, so at 42 ms elapsed the loop sleeps 8. A late frame gets no sleep and
            // the next ones catch up, so delays do not add up.
            long wait = frame * 1000 / 60 - clock.ElapsedMilliseconds;
            if (wait > 0) Thread.Sleep((int)wait);
        }
    }

    static void LayOut(GameObject root)
    {
        for (int i = 1; i <= 3; i++) Add(root, "BgMain0" + i, typeof(Image), typeof(UIBackground));
        GameObject panel = Add(root, "VersionPanel", typeof(VersionPanel));
        Add(panel, "UpdateInfo", typeof(Text));
        Add(panel, "VersionInfo", typeof(Text));
        Add(panel, "Loading", typeof(Image));
        Add(panel, "RetryBtn", typeof(Button));
        Add(panel, "RecoverBtn", typeof(Button));
        Add(panel, "LoadingScreen");
        GameObject preview = Add(panel, "PreviewVideoPanel");
        GameObject player = Add(preview, "videoPlayerPrv", typeof(VideoPlayer), typeof(AudioSource), typeof(RawImage));
        player.AddComponent<UIVideoPlayer_Slim>().image = player.GetComponent<RawImage>();
        Add(preview, "skipBtnPrv", typeof(Button));
        GameObject videos = Add(panel, "PreVideo");
        for (int i = 1; i <= 4; i++) Add(videos, "playVideoBtn" + i, typeof(Button));

        // Each panel is wired by hand: its component's fields point at the Text and Button
        // children added here. Their fixed names are also the paths that click uses, e.g.
        // "VersionPanel/AlertPanel/ConfirmBtn".
        Alert alert = Panel<Alert>(panel, "AlertPanel");
        alert.messageText = Add<Text>(alert.gameObject, "Message");
        alert.confirmButton = Add<Button>(alert.gameObject, "ConfirmBtn");
        alert.confirmButtonText = Add<Text>(alert.confirmButton.gameObject, "Text");
        // Lays out three Confirm panels with the same children, told apart only by the panel's
        // name.
        foreach (string name in new[] { "ConfirmPanel", "UpdatePanel", "SelfUpdatePanel" })
        {
            Confirm confirm = Panel<Confirm>(panel, name);
            confirm.titleText = Add<Text>(confirm.gameObject, "Title");
            confirm.messageText = Add<Text>(confirm.gameObject, "Message");
            confirm.confirmButton = Add<Button>(confirm.gameObject, "ConfirmBtn");
            confirm.confirmButtonText = Add<Text>(confirm.confirmButton.gameObject, "Text");
            confirm.cancelButton = Add<Button>(confirm.gameObject, "CancelBtn");
            confirm.cancelButtonText = Add<Text>(confirm.cancelButton.gameObject, "Text");
        }
        SelectPanel select = Panel<SelectPanel>(panel, "XVersionQSGamePanel");
        select.diffDescTest = Add<Text>(select.gameObject, "DiffDesc");
        select.choiceLeftButton = Add<Button>(select.gameObject, "LeftBtn");
        select.choiceLeftDescText = Add<Text>(select.choiceLeftButton.gameObject, "Text");
        select.choiceRightButton = Add<Button>(select.gameObject, "RightBtn");
        select.choiceRightDescText = Add<Text>(select.choiceRightButton.gameObject, "Text");

        Add(root, "RunInBackground", typeof(RunInBackground));
    }

    /// <summary>
    /// The new object is parented before any component is added, so every component is added under
    /// the still inactive root.
    /// </summary>
    static GameObject Add(GameObject parent, string name, params Type[] components)
    {
        GameObject gameObject = new GameObject(name);
        gameObject.transform.SetParent(parent.transform);
        foreach (Type component in components) gameObject.AddComponent(component);
        return gameObject;
    }

    static T Add<T>(GameObject parent, string name) where T : Component
    {
        return Add(parent, name, typeof(T)).GetComponent<T>();
    }

    // A panel is laid out hidden until the launcher shows it.
    static T Panel<T>(GameObject parent, string name) where T : Component
    {
        GameObject panel = Add(parent, name);
        panel.SetActive(false);
        return panel.AddComponent<T>();
    }

    static void Command(GameObject root, string line)
    {
        // Splitting drops repeated spaces, so a button's path can hold no space. A click needs
        // exactly two words; a resize needs exactly three, with both numbers parsing.
        string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        int width, height;
        // Find takes a path below the root, such as "VersionPanel/RetryBtn", and gives null when
        // nothing matches.
        Transform target = words.Length == 2 && words[0] == "click" ? root.transform.Find(words[1]) : null;
        // A button under a hidden panel counts as not on screen, because activeInHierarchy looks
        // at every ancestor.
        Button button = target != null && target.gameObject.activeInHierarchy ? target.GetComponent<Button>() : null;
        if (button != null)
        {
            try
            {
                button.onClick.Invoke();
            }
            catch (Exception e)
            {
                // A listener that throws is logged, and the frame loop goes on.
                UnityEngine.Debug.LogError(e.ToString());
            }
        }
        else if (words.Length == 3 && words[0] == "resize" && int.TryParse(words[1], out width) && int.TryParse(words[2], out height))
        {
            // Only the size changes; the current full-screen flag is passed back unchanged.
            Screen.SetResolution(width, height, Screen.fullScreen);
        }
        else
        {
            Console.Error.WriteLine("Not a command, or no such button on screen: " + line);
        }
    }

    // Prints what changed on screen since the last look: an object shown or hidden, a text's content.
    static void Look(Transform parent, string prefix, bool print)
    {
        // Walks depth first in child order: an object's own lines are noted before its children's.
        foreach (Transform child in parent)
        {
            string path = prefix + child.gameObject.name;
            // Uses activeSelf, not activeInHierarchy, so hiding a panel prints one line for the
            // panel and none for each child below it.
            Note(path, (child.gameObject.activeSelf ? "shown " : "hidden ") + path, print);
            Text text = child.GetComponent<Text>();
            // Line breaks are escaped so each state stays on one output line.
            if (text != null) Note(path + ":", "text " + path + ": " + text.text.Replace("\n", "\\n"), print);
            Look(child, path + "/", print);
        }
    }

    static void Note(string key, string state, bool print)
    {
        string last;
        // A key never seen before also counts as a change, so objects created after start print on
        // their first look.
        if (onScreen.TryGetValue(key, out last) && last == state) return;
        onScreen[key] = state;
        if (print) Console.WriteLine(state);
    }
}
