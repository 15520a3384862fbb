namespace CoreInput
{
    /// <summary>
    /// Maker of fake touches; InputHelper only keeps a field of it.
    /// </summary>
    public class TouchCreator
    {
    }
}
