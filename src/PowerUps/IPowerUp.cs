using UnityEngine;

namespace PowerUps
{
    /// <summary>
    /// Runtime state of one timed power-up.
    /// </summary>
    public interface IPowerUp
    {
        PowerUpId Id { get; }
        string Name { get; }
        string Description { get; }
        Sprite Icon { get; }
        int Step { get; }
        int Price { get; }

        void Add();
        void Activate();
        void Finish();
    }
}
