using System;

namespace PowerUps
{
    /// <summary>
    /// A power-up's upgrade step as kept in the player's profile; Id is a PowerUpId value.
    /// </summary>
    [Serializable]
    public struct PowerUpSave
    {
        public int Id;
        public int Step;
    }
}
