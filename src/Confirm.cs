/*
 * Shows a two-button question: Show sets the title, message and both button texts, activates the
 * panel and keeps one callback per button. The listeners are wired in Awake, which Unity runs when
 * the object first becomes active. Either click reads its callback, closes the panel (which drops
 * both callbacks) and only then runs it, so a callback may open the panel again with new ones.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Confirm : MonoBehaviour
{
    public Text titleText;

    public Text messageText;

    public Text confirmButtonText;

    public Text cancelButtonText;

    public Button confirmButton;

    public Button cancelButton;

    private Action onConfirm;

    private Action onCancel;

    public void Awake()
    {
        confirmButton.onClick.AddListener(OnConfirmButtonClick);
        cancelButton.onClick.AddListener(OnCancelButtonClick);
    }

    public void Show(string title, string message, Action onConfirm, Action onCancel, string confirmText, string cancelText)
    {
        gameObject.SetActive(true);
        titleText.text = title;
        messageText.text = message;
        confirmButtonText.text = confirmText;
        cancelButtonText.text = cancelText;
        this.onConfirm = onConfirm;
        this.onCancel = onCancel;
    }

    public void OnConfirmButtonClick()
    {
        Action callback = onConfirm;
        Close();
        if (null != callback)
        {
            callback();
        }
    }

    public void OnCancelButtonClick()
    {
        Action callback = onCancel;
        Close();
        if (null != callback)
        {
            callback();
        }
    }

    /// <summary>
    /// Calling Close directly hides the panel and runs neither callback.
    /// </summary>
    public void Close()
    {
        gameObject.SetActive(false);
        onConfirm = null;
        onCancel = null;
    }
}
