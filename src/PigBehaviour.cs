/*
 * Setup starts a loop that sets PigTransform's local rotation each frame from three curves
 * evaluated at elapsed time. Stop hides the Dirt object and halts the loop, and OnDestroy calls
 * Stop.
 */
using System.Collections;
using UnityEngine;

public class PigBehaviour : MonoBehaviour, IMovedObstacle
{
    private Coroutine _coroutine;

    public AnimationCurve X_Rotation;
    public AnimationCurve Y_Rotation;
    public AnimationCurve Z_Rotation;
    public Transform PigTransform;
    public GameObject Dirt;

    public void Setup()
    {
        _coroutine = StartCoroutine(MoveObject());
    }

    private IEnumerator MoveObject()
    {
        var time = 0f;
        while (true)
        {
            
            var x = X_Rotation.Evaluate(time);
            var y = Y_Rotation.Evaluate(time);
            var z = Z_Rotation.Evaluate(time);
            // Time keeps growing, so the curves' wrap modes decide what happens after their last
            // key.
            time += Time.deltaTime;
            PigTransform.localEulerAngles = new Vector3(x, y, z);
            yield return null;
        }
    }

    public void Stop()
    {
        Dirt.SetActive(false);
        StopCoroutine(_coroutine);
    }

    private void OnDestroy()
    {
        Stop();
    }
}
