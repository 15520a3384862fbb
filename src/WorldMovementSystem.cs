/*
 * Each frame while play is on, moves every entity with a Transform backward along its own forward
 * by the run speed. It adds AirplaneBoost during Boost, then pins x and y to zero.
 */
using Unity.Entities;
using UnityEngine;

class WorldMovementSystem : ComponentSystem
{
    struct Components
    {
        public Transform transform;
    }
    protected override void OnUpdate()
    {
        foreach(var wall in GetEntities<Components>())
        {
            if(PlayerController.IsPlaying)
            {
                // For example, Speed 10 with Boost at 60 fps moves each entity (10 + 10) / 60 ≈
                // 0.33 units per frame.
                wall.transform.localPosition -= GameMovement.Boost ? wall.transform.forward * (GameMovement.Speed + GameMovement.AirplaneBoost) * Time.deltaTime : 
                    wall.transform.forward * GameMovement.Speed * Time.deltaTime;
                wall.transform.localPosition = new Vector3(0, 0, wall.transform.localPosition.z);
                wall.transform.localPosition = new Vector3(0, 0, wall.transform.localPosition.z);
            }
        }
    }
}
