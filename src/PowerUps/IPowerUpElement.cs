namespace PowerUps
{
    /// <summary>
    /// Scene side of a power-up.
    /// </summary>
    public interface IPowerUpElement
    {
        bool IsActive { get; }

        void Activate();
        void Deactivate();
    }
}
