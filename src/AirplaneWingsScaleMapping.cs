/*
 * Asset holding one wing scale per car, indexed by the selected car.
 */
using UnityEngine;
[CreateAssetMenu(fileName = "Airplane Scales")]
public class AirplaneWingsScaleMapping : ScriptableObject
{
    public Vector3[] Scales;
}
