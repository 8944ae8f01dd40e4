/*
 * A two-choice dialog. Show activates the panel, fills three labels and stores one callback per
 * button. A click hides the panel, clears both stored callbacks and then runs the chosen one, so
 * each Show yields at most one callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SelectPanel : MonoBehaviour
{
    public Text diffDescTest;

    public Text choiceLeftDescText;

    public Text choiceRightDescText;

    public Button choiceLeftButton;

    public Button choiceRightButton;

    private Action onSelectLeft;

    private Action onSelectRight;

    public void Awake()
    {
        choiceLeftButton.onClick.AddListener(OnChoiceLeftButtonClick);
        choiceRightButton.onClick.AddListener(OnChoiceRightButtonClick);
    }


    public void Show(string diffDesc, string choiceLeftText, string choiceRightText, Action onSelectLeft, Action onSelectRight)
    {
        gameObject.SetActive(true);
        diffDescTest.text = diffDesc;
        choiceLeftDescText.text = choiceLeftText;
        choiceRightDescText.text = choiceRightText;
        this.onSelectLeft = onSelectLeft;
        this.onSelectRight = onSelectRight;
    }

    public void OnChoiceLeftButtonClick()
    {
        gameObject.SetActive(false);
        // The callback is copied before Reset nulls the fields, so it still runs. If it calls Show
        // again, its new callbacks are not wiped. Show must have stored a callback before any
        // click.
        Action onSelect = onSelectLeft;
        Reset();
        onSelect();
    }

    public void OnChoiceRightButtonClick()
    {
        gameObject.SetActive(false);
        Action onSelect = onSelectRight;
        Reset();
        onSelect();
    }

    public void Close()
    {
        gameObject.SetActive(false);
        Reset();
    }

    private void Reset()
    {
        if (null != onSelectLeft)
        {
            onSelectLeft = null;
        }
        if (null != onSelectRight)
        {
            onSelectRight = null;
        }
    }
}
