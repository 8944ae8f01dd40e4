/*
 * Keeps the app running while it is unfocused and keeps this object across scene loads. It also
 * starts a window-resize listener in Awake, which is told to shut down in OnDisable.
 */
using UnityEngine;

public class RunInBackground : MonoBehaviour
{
    public WindowReSizeMessageListenner reSizeMessageListenner;
	public bool isRunInBackground = true;
	// Use this for initialization
	void Awake () {
        reSizeMessageListenner = new WindowReSizeMessageListenner();
        reSizeMessageListenner.StartListen();
	}

    void OnDisable()
    {
        if (null != reSizeMessageListenner)
        {
            reSizeMessageListenner.OnDisable();
        }
    }

    void Start()
    {
        Application.runInBackground = isRunInBackground;
        DontDestroyOnLoad(gameObject);
    }

	// Update is called once per frame
	void Update () {
	
	}
}
