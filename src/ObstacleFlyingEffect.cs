/*
 * Knocks an obstacle away. Its rigidbody stays kinematic until FlyAway runs. FlyAway stops any
 * obstacle movement and pushes the obstacle up, forward and away from the centre. It then shrinks
 * the obstacle and disables it over about one second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class ObstacleFlyingEffect : MonoBehaviour
{
    private Rigidbody _myRigidbody;
    private Vector3 ForceDirection;

    private void Awake()
    {
        _myRigidbody = GetComponent<Rigidbody>();
        _myRigidbody.isKinematic = true;
    }

    public void FlyAway()
    {
        GetComponent<IMovedObstacle>()?.Stop();

        // An obstacle right of centre goes right, one left of centre goes left, and one exactly at
        // zero picks a side at random.
        if (transform.localPosition.x > 0f)
            ForceDirection = new Vector3(0.5f, 2, 1);
        else if (transform.localPosition.x < 0f)
            ForceDirection = new Vector3(-0.5f, 2, 1);
        else
            ForceDirection = new Vector3(Random.value > 0.5f ? -0.5f : 0.5f , 2, 1);
        
        if(transform.childCount > 0)
            transform.GetChild(0).gameObject.SetActive(false);

        _myRigidbody.isKinematic = false;
        // Impulse size is the direction (length about 2.29) times a value from 10 to 15; e.g. 12
        // gives about 27.5.
        _myRigidbody.AddForce(ForceDirection * Random.Range(10f, 15f), ForceMode.Impulse);
        StartCoroutine(ScaleDown());
    }

    private IEnumerator ScaleDown()
    {
        float timer = 0;
        while(timer < 1)
        {
            // Lerps from unit scale rather than the current scale, and the object is switched off
            // before the scale reaches exactly zero.
            transform.localScale = Vector3.Lerp(Vector3.one, Vector3.zero , timer);
            timer += Time.deltaTime;
            yield return null;
        }
        gameObject.SetActive(false);
    }
}
