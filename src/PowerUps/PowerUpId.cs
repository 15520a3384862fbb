/*
 * Power-up ids; PowerUpSave stores these int values as its Id.
 */
namespace PowerUps
{
    public enum PowerUpId
    {
        None = 0,
        Hulk = 1,
        Magnet = 2,
        Airplane = 3
    }
}
