/*
 * Starts the session and disables this object's Animator.
 */
using UnityEngine;

public class StartTrigger : MonoBehaviour
{
    public void StartGame()
    {
        FindObjectOfType<Session>().StartGameNow();
        GetComponent<Animator>().enabled = false;
    }
}
