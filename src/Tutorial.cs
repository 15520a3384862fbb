/*
 * Steps the player through a three-step lane tutorial. Start puts the session in tutorial mode and
 * blocks all movement. Each UpdateStep call advances one step, shows a hint and opens one
 * direction. OnDangerZone forces the move the current step teaches if the player has not made it.
 * Finish frees movement, sets speed 12, leaves tutorial mode and stores the completion key in
 * PlayerPrefs.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Analytics;

public class Tutorial : MonoBehaviour
{
    private int _currentStep;
    private PlayerController _controller;

    private TutorialUI _tutorialUI;

    private void Start()
    {
        _tutorialUI = FindObjectOfType<TutorialUI>();
        _controller = FindObjectOfType<PlayerController>();
        AnalyticsEvent.TutorialStart("Start Tutorial");
        Session.isTutorial = true;
        _controller.Constrains = PlayerController.MoveConstrains.BlockEverything;
    }

    /// <summary>
    /// Step 1 moves the player left unless already at -1. Step 2 moves right only from -1. Other
    /// steps do nothing.
    /// </summary>
    public void OnDangerZone()
    {
        if (_currentStep == 1)
        {
            if(_controller.Position != -1)
                _controller.CallMoveLeft();
        }
        if (_currentStep == 2)
        {
            if(_controller.Position == -1)
                _controller.CallMoveRight();
        }
    }

    public void DoneThisStep()
    {
        _tutorialUI.ResetState();
    }

    public void UpdateStep()
    {
        // The step starts at 0, so the first call enters step 1. Calls after step 3 only send the
        // analytics step.
        _currentStep++;
        AnalyticsEvent.TutorialStep(_currentStep, "Start Tutorial");
        if (_currentStep == 1)
            FirstStep();
        if (_currentStep == 2)
            SecondStep();
        if (_currentStep == 3)
            Finish();
    }

    private void FirstStep()
    {
        _tutorialUI.ShowLeft();

        // Step 1 allows only left moves, and step 2 only right moves.
        _controller.Constrains = PlayerController.MoveConstrains.BlockRight;
    }

    private void SecondStep()
    {
        _tutorialUI.ShowRight();

        _controller.Constrains = PlayerController.MoveConstrains.BlockLeft;
    }

    private void Finish()
    {
        _controller.Constrains = PlayerController.MoveConstrains.Allow;
        AnalyticsEvent.TutorialComplete("Start Tutorial");
        // Sets full speed in one assignment, at the moment the tutorial ends.
        GameMovement.Speed = 12f;
        Session.isTutorial = false;
        PlayerPrefs.SetInt("FinishTutorial", 1);
    }

    private IEnumerator SpeedUp()
    {
        float timer = 0;
        while (timer <= 1)
        {
            GameMovement.Speed = Mathf.Lerp(3, 12, timer);
            timer += Time.deltaTime * 2;
            yield return null;
        }
    }
}
