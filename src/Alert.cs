/*
 * Shows a one-button message: Show activates the panel, sets both texts and keeps the callback. A
 * click on the button wired in Awake hides the panel and runs that callback once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Alert : MonoBehaviour
{
    public Text messageText;

    public Text confirmButtonText;

    public Button confirmButton;

    private Action onConfirm;

    public void Awake()
    {
        confirmButton.onClick.AddListener(OnConfirmButtonClick);
    }

    public void Show(string message, Action onConfirm, string confirmText)
    {
        gameObject.SetActive(true);
        messageText.text = message;
        confirmButtonText.text = confirmText;
        this.onConfirm = onConfirm;
    }

    public void OnConfirmButtonClick()
    {
        gameObject.SetActive(false);
        // The callback is cleared before the call, so a callback that calls Show again keeps its
        // new callback.
        Action callback = onConfirm;
        onConfirm = null;
        if (null != callback)
        {
            callback();
        }
    }
}
