/*
 * Makes the object hop up and down in local Y while spinning around its forward axis, with a spin
 * direction picked at random on Awake. The hop loop runs as a coroutine that Setup starts and Stop
 * halts, and OnDestroy calls Stop.
 */
using System.Collections;
using UnityEngine;

public class BirdBehaviour : MonoBehaviour, IMovedObstacle
{
    private float upPos = 0.5f;

    private float _direction = 1;

    private Coroutine _coroutine;

    private void Awake()
    {
        // A coin flip gives a spin sign of +1 or -1, so delta is 25 or -25 degrees per second.
        _direction = Random.value >= 0.5f ? 1 : -1;
        delta = _direction * 25;
        Setup();
    }

    private void OnDestroy()
    {
        Stop();
    }

    public void Setup()
    {
        _coroutine = StartCoroutine(BirdJump());
    }

    private IEnumerator BirdJump()
    {
        // The curve rises from 0.07 to upPos at half a second and falls back, so each hop lasts
        // about one second.
        AnimationCurve curve = new AnimationCurve(new Keyframe(0f, 0.07f), new Keyframe(0.5f, upPos), new Keyframe(1f, 0.07f));
        while (true)
        {
            // Pauses a random 0.1 to 0.4 seconds between hops.
            yield return new WaitForSeconds(Random.Range(0.1f, 0.4f));
            float timer = 0f;

            while (timer <= 1f)
            {
                transform.localPosition = new Vector3(transform.localPosition.x, curve.Evaluate(timer), transform.localPosition.z);
                transform.Rotate(Vector3.forward, delta * Time.deltaTime);
                timer += Time.deltaTime;
                yield return null;
            }
        }
    }

    public void Stop()
    {
        StopCoroutine(_coroutine);
    }

    private Vector3 _currentRotation;

    private float delta;
}
