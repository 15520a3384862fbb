/*
 * Fires named triggers on the helper Animator to show the left or right hint, or to go back.
 */
using UnityEngine;

public class TutorialUI : MonoBehaviour
{
    public Animator Helper;

    public void ShowLeft()
    {
        Helper.SetTrigger("Left");
    }

    public void ShowRight()
    {
        Helper.SetTrigger("Right");
    }

    public void ResetState()
    {
        Helper.SetTrigger("Back");
    }
}
