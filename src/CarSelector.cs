/*
 * Spawns the car whose saved state is Selected as a child of this object, with zero local position
 * and rotation. It also publishes that index in PlayerController.SelectedCarIndex, where the
 * player collider and the airplane power-up read it.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.Car;
using Utilities.Profile;

public class CarSelector : MonoBehaviour
{
    public Garage Garage;

    private void Awake()
    {
        int index = GetCarIndex();
        PlayerController.SelectedCarIndex = index;

        GameObject car = Instantiate(Garage.Cars[index], Vector3.zero, Quaternion.Euler(Vector3.zero), transform);

        car.transform.localEulerAngles = Vector3.zero;
        car.transform.localPosition = Vector3.zero;
    }


    private int GetCarIndex()
    {
        List<int> carStates = PlayerProfile.Player.Cars;
        for(int i = 0; i < carStates.Count; i++)
        {
            if(carStates[i] == (int)SkinState.Selected)
            {
                return i;
            }
        }
        // When no car is marked Selected, the first car is used.
        return 0;
    }
}
