/*
 * Slowly turns this object about Z; the airplane power-up scales Clouds.
 */
using UnityEngine;

public class CloudsController : MonoBehaviour
{
    public Transform Clouds;
    
    private void Update()
    {
        transform.Rotate(Vector3.forward, -1.8f * Time.deltaTime);        
    }
}
