/*
 * Manages in-game popups on a stack. The game is paused while any popup is open and resumes when
 * the stack empties, and opening a second popup hides the one below it. The save popup keeps time
 * running for a 5 s countdown; unless the player acts, it then ends the session and shows the
 * score popup. A rewarded ad or OnSaveScreenAction revives the player instead.
 */
using System.Collections;
using System.Collections.Generic;
using BraroRix.Ads;
using UnityEngine;
using UnityEngine.UI;

public class PopupInGameManager : MonoBehaviour
{
    public Session ThisSession;
    public GameObject Background;
    public GameObject SavePopup;
    public GameObject ScorePopup;
    public bool IsWaitForAction;

    private int _activationSaveTimes;

    private Stack<GameObject> _stack;

    private void Awake()
    {
        _stack = new Stack<GameObject>(2);
        AdsManager.Instance.OnRewarded += OnRevive;
    }

    private void OnDestroy()
    {
        Time.timeScale = 1;
        AdsManager.Instance.OnRewarded -= OnRevive;
    }

    public void OnRevive(object sender, System.EventArgs e)
    {
        Time.timeScale = 1;
        OnSaveScreenAction();
    }

    public void Show(GameObject popup)
    {
        // After 10 revive offers the save popup is replaced by the score popup, and the session ends.
        if (_activationSaveTimes == 10 && popup.name == "SavePopUp")
        {
            ThisSession.EndSession();
            Show(ScorePopup);
            return;
        }

        // Counts a save offer only when the save popup is not already on the stack, so reopening
        // it does not add toward the limit of 10.
        if (popup.name == "SavePopUp" && !_stack.Contains(popup))
        {
            _activationSaveTimes++;
        }
        
        PlayerController.IsPlaying = false;
        Time.timeScale = 0;
        Background.SetActive(true);

        if (_stack.Contains(popup))
        {
            Hide();
            return;
        }

        if (_stack.Count == 1)
        {
            _stack.Peek().SetActive(false);
        }
        
        _stack.Push(popup);
        popup.SetActive(true);

        if (popup.name == "SavePopUp")
        {
            // Lets time run again for the save popup so that the WaitAndHide countdown, which uses
            // Time.deltaTime, advances.
            Time.timeScale = 1;
            IsWaitForAction = true;
            StartCoroutine(WaitAndHide());
        }
    }

    private IEnumerator WaitAndHide()
    {
        float timer = 5;
        while (timer > 0)
        {
            // Publishes the remaining seconds to UI.SavePopup each frame. Clearing IsWaitForAction
            // stops the countdown before it can end the session.
            UI.SavePopup.Time = timer;
            if (!IsWaitForAction) yield break;
            
            timer -= Time.deltaTime;
            yield return null;
        }

        if (_stack.Count != 0)
        {
            Hide();
        }
        ThisSession.EndSession();
        Background.GetComponent<Button>().interactable = false;
        Show(ScorePopup);
        _stack.Clear();
    }

    public void OnSaveScreenAction()
    {
        IsWaitForAction = false;
        if (_stack.Count != 0)
        {
            Hide();
        }
        Background.SetActive(false);
        Time.timeScale = 1;
        FindObjectOfType<PlayerController>().Revive();
    }

    public void HideViaBg()
    {
        // A background tap is ignored when only one popup is open, so it only steps back from a
        // second popup.
        if (_stack.Count == 1) return;
        Hide();
    }

    public void Hide()
    {
        // Removing the last popup unpauses play; otherwise the popup below is shown again.
        _stack.Pop().SetActive(false);
        if (_stack.Count == 0)
        {
            Background.SetActive(false);
            PlayerController.IsPlaying = true;
            Time.timeScale = 1;
        }
        else
        {
            _stack.Peek().SetActive(true);
        }
    }
}
