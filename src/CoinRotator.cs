/*
 * Spins this object 90 degrees per second about local Z, also in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CoinRotator : MonoBehaviour
{
    private void Update()
    {
        transform.Rotate(Vector3.forward, 90f * Time.deltaTime, Space.Self);        
    }
}
