/*
 * Once the object comes within a trigger distance, moves it from a road side toward the center
 * while it bounces along a curve. Setup places it 3.5 units to the side opposite its world X (a
 * random side when X is exactly 0), turns it to face inward and starts the coroutine. Stop and
 * OnDestroy halt that coroutine.
 */
using System.Collections;
using UnityEngine;

public class CowBehaviour : MonoBehaviour, IMovedObstacle
{
    private int _triggerZPos = 25;

    private Coroutine _coroutine;
    private Vector3 startPos;

    private void Awake()
    {
        Setup();
    }

    public void Setup()
    {
        // Mirrors the side: a positive world X starts at local -3.5 facing +90.
        if (transform.position.x > 0f)
        {
            transform.localPosition = new Vector3(-3.5f, 0f, 0f);
            transform.localEulerAngles = new Vector3(-90, 0, 90);
        }
        else if (transform.position.x < 0f)
        {
            transform.localPosition = new Vector3(3.5f, 0f, 0f);
            transform.localEulerAngles = new Vector3(-90, 0, -90);
        }
        else
        {
            var random = Random.value;
            transform.localEulerAngles = random >= 0.5f ? new Vector3(-90, 0, 90) : new Vector3(-90, 0, -90);
            transform.localPosition = random >= 0.5f ? new Vector3(-3.5f, 0, 0) : new Vector3(3.5f, 0, 0);
        }
        startPos = transform.localPosition;
        _coroutine = StartCoroutine(MoveObject());
    }

    public void Stop()
    {
        StopCoroutine(_coroutine);
    }

    private IEnumerator MoveObject()
    {
        bool wait = true;
        while (wait)
        {
            // Waits until world Z has dropped to 25 or below.
            if (transform.position.z <= _triggerZPos)
                wait = false;
            yield return null;
        }

        AnimationCurve curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.2f, 0.2f), new Keyframe(0.4f, 0), new Keyframe(0.6f, 0.2f), new Keyframe(0.8f, 0), new Keyframe(0.9f, 0.1f), new Keyframe(1f, 0f));
      
        float t = 0;
        while (t < 1)
        {
            // Progress comes from distance, not time. At Z 25, t is 0; at Z 12.5, it is 0.5; at Z
            // 0, it is 1, which ends the loop.
            t = (_triggerZPos - transform.position.z) / (_triggerZPos);
            // Lerps horizontally from the start toward the local origin. Y is then overwritten by
            // the curve, which gives two hops and a smaller third one.
            transform.localPosition = Vector3.Lerp(startPos, new Vector3(0, 0, 0), t);
            transform.localPosition = new Vector3(transform.localPosition.x, curve.Evaluate(t), transform.localPosition.z);
            yield return null;
        }
    }

    private void OnDestroy()
    {
        StopCoroutine(_coroutine);
    }
}
