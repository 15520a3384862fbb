/*
 * Holds a mutable static car count that starts at three.
 */
namespace Services
{
    public static class GameSettings
    {
        public static int CarAmount = 3;
    }
}
