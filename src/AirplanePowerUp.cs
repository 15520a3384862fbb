/*
 * Plays the airplane power-up. Activate shows the plane and starts a coroutine that runs for about
 * a third of a second. Over that time it widens the background and clouds, grows the wings to the
 * selected car's scale, lifts this object, widens the camera's view and lowers the camera. After
 * that it sets GameMovement.Boost and plays the effects. Deactivate runs the same steps in
 * reverse: it stops the effects first, then clears Boost and hides the plane only at the end. Both
 * directions use PlayerController.SelectedCarIndex to pick the scale from Mapping, and Boost is
 * the static flag the world movement reads to add speed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AirplanePowerUp : MonoBehaviour, PowerUps.IPowerUpElement
{
    [HideInInspector]
    public Camera Cam;

    public AirplaneWingsScaleMapping Mapping;

    public GameObject Airplane;

    /// <summary>
    /// Stays true during the whole reverse animation, because the plane is hidden only after that
    /// animation ends.
    /// </summary>
    public bool IsActive => Airplane.activeInHierarchy;

    public ParticleSystem[] Effects;

    [HideInInspector]
    public Transform Background;

    private CloudsController _clouds;

    public AnimationCurve FallYPosition;

    public AnimationCurve FallXRotation;
    public AnimationCurve FallZRotation;

    /// <summary>
    /// Looks up the camera, the object tagged Background and the clouds controller, which both
    /// coroutines change every frame.
    /// </summary>
    private void Awake()
    {
        Cam = Camera.main;
        Background = GameObject.FindGameObjectWithTag("Background").transform;
        _clouds = FindObjectOfType<CloudsController>();
    }

    public void Activate()
    {
        Airplane.SetActive(true);
        StartCoroutine(StartAirplane());
    }

    private IEnumerator StartAirplane()
    {
        // Wing scale for the car chosen by CarSelector; the index must lie inside Mapping.Scales.
        Vector3 target = Mapping.Scales[PlayerController.SelectedCarIndex];

        float timer = 0;

        // The last pass, at 1 or past it, sets the end values.
        while (true)
        {
            Vector2 backgroundScale = Vector2.Lerp(new Vector2(5, 4.25f), new Vector2(9, 7.25f), timer);
            Background.localScale = new Vector3(backgroundScale.x, backgroundScale.y, 1);

            _clouds.Clouds.localScale = Vector3.Lerp(Vector3.one, new Vector3(1.8f, 1.8f, 1f), timer);

            Airplane.transform.localScale = Vector3.Lerp(new Vector3(0, 1, 1), target, timer);

            transform.localPosition = Vector3.Lerp(new Vector3(transform.localPosition.x, 0.25f, transform.localPosition.z), new Vector3(transform.localPosition.x, 2.5f, transform.localPosition.z), timer);

            Cam.fieldOfView = Mathf.Lerp(60, 90, timer);

            // The start point is the camera's current position each frame, so the camera eases
            // toward -7.5 and lands on it exactly when timer reaches 1.
            Cam.transform.localPosition = Vector3.Lerp(Cam.transform.localPosition, new Vector3(Cam.transform.localPosition.x, -7.5f, Cam.transform.localPosition.z), timer);
            if (timer >= 1) break;

            // Runs at three times real time, so the ramp takes about 1/3 s; at 60 fps each frame
            // adds 0.05, about 20 frames in all.
            timer += Time.deltaTime * 3;
            yield return null;
        }

        // Boost is set only after the ramp ends, so the extra speed starts once the view is fully
        // widened.
        GameMovement.Boost = true;

        foreach (ParticleSystem particle in Effects)
            particle.Play();
    }


    private IEnumerator StopAirplane()
    {
        Vector3 start = Mapping.Scales[PlayerController.SelectedCarIndex];

        // Effects stop before the shrink starts, the reverse of their order in StartAirplane.
        foreach (ParticleSystem particle in Effects)
            particle.Stop();

        float timer = 0;

        while (true)
        {
            Vector2 backgroundScale = Vector2.Lerp(new Vector2(9, 7.25f), new Vector2(5, 4.25f), timer);
            Background.localScale = new Vector3(backgroundScale.x, backgroundScale.y, 1);

            Airplane.transform.localScale = Vector3.Lerp(start, new Vector3(0, 1, 1), timer);

            _clouds.Clouds.localScale = Vector3.Lerp(new Vector3(1.8f, 1.8f, 1f), Vector3.one, timer);

            transform.localPosition = Vector3.Lerp(new Vector3(transform.localPosition.x, 2.5f, transform.localPosition.z), new Vector3(transform.localPosition.x, 0.25f, transform.localPosition.z), timer);

            Cam.fieldOfView = Mathf.Lerp(90, 60, timer);

            Cam.transform.localPosition = Vector3.Lerp(Cam.transform.localPosition, new Vector3(Cam.transform.localPosition.x, -9.1f, Cam.transform.localPosition.z), timer);
            if (timer >= 1) break;

            timer += Time.deltaTime * 3;

            yield return null;
        }


        // Boost drops only once the view and plane are fully back.
        GameMovement.Boost = false;
        Airplane.SetActive(false);

    }

    /// <summary>
    /// Starts the reverse animation; the plane stays active until that animation finishes.
    /// </summary>
    public void Deactivate()
    {
        StartCoroutine(StopAirplane());
    }
}
