/*
 * Holds the static run speed and boost flag shared by the player, the power-ups and the world
 * movement system.
 */
using System.Collections;
using UnityEngine;

public class GameMovement : MonoBehaviour
{
    public static float Speed = 0;

    public static bool Boost = false;

    public static float AirplaneBoost = 10f;

    /// <summary>
    /// Raises Speed by 2 over 2 seconds from its value at the start, e.g. 20 to 22. The 22 cap is
    /// checked only once, so a start of 21 still ends near 23. Must be run through StartCoroutine.
    /// </summary>
    public static IEnumerator UpdateSpeed()
    {
        if (Speed >= 22f)
            yield break;

        float start = Speed;
        float timer = 0;

        while(timer <= 2f)
        {
            Speed = Mathf.Lerp(start, start + 2f, timer/2f);
            timer += Time.deltaTime;
            yield return null;
            Debug.Log("Speed: " + Speed);
        }
    }
}
