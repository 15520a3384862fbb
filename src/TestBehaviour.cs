/*
 * Copies a new GeneratorBehaviour's Hardness and Indexes curves into inspector fields every frame
 * so they can be viewed.
 */
using UnityEngine;

public class TestBehaviour : MonoBehaviour
{
    public AnimationCurve curve;
    public AnimationCurve indexes;
    private GeneratorBehaviour _behaviour;

    private void Awake()
    {
        _behaviour = new GeneratorBehaviour();
    }

    // Update is called once per frame
    void Update()
    {
        curve = _behaviour.Hardness;
        indexes = _behaviour.Indexes;
    }
}
