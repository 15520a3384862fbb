/*
 * A power-up element that turns on the magnet trigger and slides the magnet model into the
 * position mapped for the selected car. Deactivate later slides it back and turns the trigger off.
 * IsActive follows the trigger object, so the power-up counts as active until Hide finishes.
 */
using System.Collections;
using UnityEngine;

public class MagnetPowerUp : MonoBehaviour, PowerUps.IPowerUpElement
{
    public bool IsActive => _magnetTrigger.activeInHierarchy;

    [SerializeField]
    public GameObject _magnetTrigger;
    public MagnetPositionMapping Maping;
    [SerializeField]
    private GameObject _magnetObject;

    public void Activate()
    {
        _magnetTrigger.SetActive(true);
        StartCoroutine(Show());
    }

    private IEnumerator Show()
    {
        //Move to player
        Vector3 startPos = new Vector3(0, 0, Maping.Positions[PlayerController.SelectedCarIndex].z);
        // Over about 0.25 seconds, the model moves from the mapped Z (with X and Y at 0) to the
        // full mapped position. Positions needs an entry for every SelectedCarIndex.
        float timer = 0;
        while (timer < 1)
        {
            _magnetObject.transform.localPosition = Vector3.Lerp(startPos, Maping.Positions[PlayerController.SelectedCarIndex], timer);
            timer += Time.deltaTime * 4;
            yield return null;
        }

        // Snaps to the target, since the last lerp step stops short of 1.
        _magnetObject.transform.localPosition = Maping.Positions[PlayerController.SelectedCarIndex];
    }

    private IEnumerator Hide()
    {
        //Move to start pos
        Vector3 endPos = new Vector3(0, 0, Maping.Positions[PlayerController.SelectedCarIndex].z);
        float timer = 0;
        while (timer < 1)
        {
            _magnetObject.transform.localPosition = Vector3.Lerp(Maping.Positions[PlayerController.SelectedCarIndex], endPos, timer);
            timer += Time.deltaTime * 4;
            yield return null;
        }
        // The trigger stays on until the slide-out ends, then the model resets to the local
        // origin.
        _magnetTrigger.SetActive(false);
        _magnetObject.transform.localPosition = Vector3.zero;

    }

    public void Deactivate()
    {
        StartCoroutine(Hide());
    }
}
